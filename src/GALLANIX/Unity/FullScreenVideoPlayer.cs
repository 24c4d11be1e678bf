/*
 * Video player control with a bindable CloseCommand; executing the command raises the OnClose
 * event.
 */
using GALLANIX.MVVM;
using System;
using Noesis;
using System.Windows.Input;

namespace GALLANIX.Unity
{
    public class FullScreenVideoPlayer : global::NoesisExtensions.Controls.VideoPlayer
    {
        public static DependencyProperty CloseCommandProperty =
            DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(FullScreenVideoPlayer));
        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { this.SetValue(CloseCommandProperty, value); }
        }
        public FullScreenVideoPlayer()
        {
            // Set in the constructor so each instance gets its own command. The command can always
            // execute and forwards to OnClose, doing nothing when no one has subscribed. A binding
            // can replace it, since CloseCommand is an ordinary dependency property.
            CloseCommand = new RelayCommand(execute_Close, canExecute_Close);
        }

        public event Action OnClose;

        private void execute_Close(object args)
        {
            if(OnClose != null)
            {
                OnClose();
            }
        }
        
        private bool canExecute_Close(object args)
        {
            return true;
        }
    }
}
