/*
 * Shows one received message in a popup-style control. NavigateTo loads the message through the
 * view model from the given parameters and then chooses an icon geometry by the message's file
 * type. The close button reports back to the caller with the name AnyView, so what closing does is
 * up to the caller's callback. NavigateTo uses the icon elements found in OnInitialized.
 */
using System;
using TELTALIA.ViewModels.Shared;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.DependencyInjection;
using Noesis;

namespace TELTALIA.Views.Mobile
{
    /// <summary>
    /// Popup view that shows the details of a received message, with an icon matching the type of its file.
    /// </summary>
    public class MessageDetailsView: NoesisUserControl
    {
        private MessageDetailsViewModel _viewModel;
        private Button _closeButton;
        private Path _iconPath;
        private TextBlock _iconText;

        /// <summary>
        /// The caller's callback, saved by NavigateTo and used by the close button. It is null
        /// until NavigateTo runs.
        /// </summary>
        private Action<string, object[]> _navigationRequest;

        public MessageDetailsView()
        {
        }

        [ActivatorUtilitiesConstructor]
        public MessageDetailsView(MessageDetailsViewModel viewModel)
        {
            _viewModel = viewModel;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/MessageDetailsView.xaml");
        }

        /// <summary>
        /// Sets the DataContext here, after loading, rather than in InitializeComponent as some
        /// sibling views do.
        /// </summary>
        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            _closeButton = FindName("CloseButton") as Button;
            _iconPath = FindName("IconPath") as Path;
            _iconText = FindName("IconText") as TextBlock;   
            
            _closeButton.Click += closeButton_Click;
        }

        /// <summary>
        /// Detaches the click handler and drops the element references when the control unloads.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _closeButton.Click -= closeButton_Click;

            _closeButton = null;
            _iconPath = null;
            _iconText = null;
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            
            _viewModel.NavigateTo(navigationRequest, parameters);

            // Only Package hides the icon text, and no case sets it visible again. A file type
            // outside these four cases leaves the icon unchanged.
            switch (_viewModel.Message.FileType)
            {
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
                    _iconText.Visibility = Visibility.Collapsed;
                    break;
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded?.Invoke();
        }

        private void closeButton_Click(object sender, RoutedEventArgs args)
        {
            // Sends AnyView with an empty array. The MessagesView callback closes the popup and
            // refreshes the list when it receives it.
            _navigationRequest("AnyView", new object[0]);
        }
    }
}
