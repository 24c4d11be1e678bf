/*
 * Shows one received message in a pop-up with its view model as data context, and NavigateTo picks
 * an icon geometry to match the message's file type. The close button sends a navigation request
 * through the callback stored by NavigateTo, and NavigateFrom passes its completion callback to
 * the view model. OnUnloaded detaches the click handler and clears the element references, so
 * NavigateTo depends on OnInitialized having run and the window not yet being unloaded.
 */
using GALLANIX.UI.UserControls;
using TELTALIA.ViewModels.Shared;
using TELTALIA.Models;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using System;

namespace TELTALIA.Views.Coach
{
    public class MessageDetailsWindow : NoesisUserControl
    {
        private MessageDetailsViewModel _viewModel;

        private Button _closeButton;

        private Path _iconPath;

        private TextBlock _iconText;

        private Action<string, object[]> _requestNavigation;

        public MessageDetailsWindow()
        { }

        [ActivatorUtilitiesConstructor]
        public MessageDetailsWindow(MessageDetailsViewModel viewModel)
        {
            _viewModel = viewModel;

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Coach/MessageDetailsWindow.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;
            _closeButton = FindName("CloseButton") as Button;
            _iconPath = FindName("IconPath") as Path;
            _iconText = FindName("IconText") as TextBlock;

            _closeButton.Click += onCloseButtonClick;

        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _closeButton.Click -= onCloseButtonClick;
            _closeButton = null;
            _iconPath = null;
            _iconText = null;
        }

        /// <summary>
        /// The callback is stored before the view model is navigated, so a close click can use it.
        /// Message is read only after the view model has received the parameters.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _requestNavigation = navigateAway;

            _viewModel.NavigateTo(_requestNavigation, parameters);


            // Package also hides the icon text. Any FileType not listed leaves the icon's Data as
            // it was.
            switch (_viewModel.Message.FileType) {
                case RecievedFileType.Animation:
                    _iconPath.Data = FindResource("AnimationsIcon") as Geometry;
                    break;

                case RecievedFileType.Picture:
                    _iconPath.Data = FindResource("PicturesIcon") as Geometry;
                    break;

                case RecievedFileType.Video:
                    _iconPath.Data = FindResource("VideosIcon") as Geometry;
                    break;

                case RecievedFileType.Package:
                    _iconPath.Data = FindResource("PackageIcon") as Geometry;
                    _iconText.Visibility = Visibility.Hidden;
                    break;
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {

        }

        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(navigationEnded);
        }

        private void onCloseButtonClick(object sender, RoutedEventArgs args)
        {
            // Asks the holder of the callback to navigate away, passing the name "AnyView" and
            // null arguments.
            _requestNavigation("AnyView", null);
        }
    }
}
