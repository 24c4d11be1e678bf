/*
 * Lists messages and opens a details popup whenever the view model reports a new non-null selected
 * message. Each selection creates a fresh MessageDetailsView and shows it through the window
 * content presenter. The popup's close request closes the presenter, clears the list selection and
 * reloads the messages. A connecting animation is started and paused as the view model's
 * connection flag changes.
 */
using System;
using System.ComponentModel;
using System.IO;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using TELTALIA.ViewModels;
using TELTALIA.ViewModels.Mobile;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Mobile
{
    public class MessagesView: NoesisUserControl, INavigationAware
    {
        private ScrollViewer _messageScrollViewer;

        private ScrollViewer _checkBoxListScrollViewer;

        private ListBox _messageList;

        private Storyboard _connectingAnimation;

        private MessagesViewModel _viewModel;

        private IWindowContentPresenter _windowContentPresenter;
        /// <summary>
        /// A factory rather than an instance: a new details view is created for each selected
        /// message.
        /// </summary>
        private readonly IView<MessageDetailsView> _messageDetailsView;

        public MessagesView()
        {
                
        }

        [ActivatorUtilitiesConstructor]
        public MessagesView(MessagesViewModel viewModel, 
                            IWindowContentPresenter windowContentPresenter,
                            IView<MessageDetailsView> messageDetailsView)
        {
            _viewModel = viewModel;
            _windowContentPresenter = windowContentPresenter;
            _messageDetailsView = messageDetailsView;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            DataContext = _viewModel;
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/MessagesView.xaml");
        }
        
        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            // A resource lookup rather than a named element. It is driven only by
            // connectingToServer_PropertyChanged.
            _connectingAnimation = FindResource("ConnectingAnimation") as Storyboard;
            
            _messageList = FindName("MessageList") as ListBox;
          
            _viewModel.PropertyChanged += connectingToServer_PropertyChanged;
            _viewModel.PropertyChanged += selectedMessage_PropertyChanged;
            
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // The view model is told to navigate with neither a callback nor parameters. The
            // router and parameters received here are not kept.
            _viewModel.NavigateTo(null, null);
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded?.Invoke();
        }
        
        private void connectingToServer_PropertyChanged(object o, PropertyChangedEventArgs args)
        {
            if (!args.PropertyName.Equals(nameof(MessagesViewModel.ConnectingToServer))) return;
            // The animation is paused rather than stopped when connecting ends.
            if (_viewModel.ConnectingToServer)
            {
                _connectingAnimation.Begin();
            }
            else
            {
                _connectingAnimation.Pause();
            }
        }
        
        private void selectedMessage_PropertyChanged(object o, PropertyChangedEventArgs args)
        {
            // Reacts only to SelectedMessage changes, and a null selection opens nothing.
            if (!args.PropertyName.Equals(nameof(_viewModel.SelectedMessage))) return;
            if (_viewModel.SelectedMessage != null)
            {
                var messageDetailsView = _messageDetailsView.Create();
                _windowContentPresenter.Open(messageDetailsView);
                // The message's file id, as a string, is the popup's only parameter. Only the
                // AnyView name is handled, and any other name is ignored.
                messageDetailsView.NavigateTo((viewName, viewArgs) =>
                {
                    if (viewName.Equals("AnyView"))
                    {
                        _windowContentPresenter.Close();
                        // Clearing the selection lets a later pick of the same message change
                        // SelectedMessage again and reopen the popup.
                        _messageList.UnselectAll();
                        _viewModel.UpdateMessageList();
                    }
                }, _viewModel.SelectedMessage.File.Id.ToString());
            }
        }
    }
}
