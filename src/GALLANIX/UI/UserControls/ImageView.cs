/*
 * Shows an image, decoded from a file path or a byte array, inside this control; the control
 * collapses on load and again when its close button is clicked. One texture is reused for every
 * image shown. When IsMobile is true, showing forces landscape-left orientation and closing
 * restores portrait.
 */
using System.IO;
using GALLANIX.MVVM;
using Noesis;
using UnityEngine;

namespace GALLANIX.UI.UserControls
{
    public class ImageView : NoesisUserControl, IImagePresenter
    {
        public static DependencyProperty IsMobileProperty = DependencyProperty.Register(
            "IsMobile", typeof(bool), typeof(ImageView),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Single texture reused by every Show. LoadImage replaces its pixels and size with the
        /// decoded image, so the previous image is overwritten.
        /// </summary>
        private Texture2D _texture;
        private Noesis.Image _image;
        private Noesis.Button _closeButton;

        public bool IsMobile
        {
            get { return (bool) GetValue(IsMobileProperty); }
            set { SetValue(IsMobileProperty, value); }
        }

        public ImageView()
        {
            InitializeComponent();
            _texture = UnityHelper.GetEmptyTexture();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, @"Assets/GALLANIX/UserControls/ImageView/ImageView.xaml");
        }

        protected override void OnLoaded(object sender, RoutedEventArgs args)
        {
            // Collapsing on load keeps the view hidden until Show is called.
            Visibility = Visibility.Collapsed;
            
            _closeButton = FindName("CloseButton") as Noesis.Button;
            _image = FindName("Image") as Noesis.Image;
            
            _closeButton.Click += onClose;
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs args)
        {
            _closeButton.Click -= onClose;

            _closeButton = null;
            _image = null;
        }

        /// <summary>
        /// Reads the whole file synchronously. File.ReadAllBytes throws for a missing or unreadable
        /// path, and by then Visibility is already Visible.
        /// </summary>
        public void Show(string imagePath)
        {
            Visibility = Visibility.Visible;
            
            setFromBytes(File.ReadAllBytes(imagePath));

            if (IsMobile)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }

        public void Show(byte[] img)
        {
            Visibility = Visibility.Visible;
            
            setFromBytes(img);

            if (IsMobile)
            {
                Screen.orientation = ScreenOrientation.LandscapeLeft;
            }
        }

        /// <summary>
        /// Needs _image from OnLoaded, so Show works only after loading. Each call wraps the same
        /// texture in a new TextureSource.
        /// </summary>
        private void setFromBytes(byte[] img)
        {
            _texture.LoadImage(img);
            var source = new TextureSource(_texture);
            _image.Source = source;
        }

        public void onClose(object sender, RoutedEventArgs args)
        {
            Visibility = Visibility.Collapsed;

            if (IsMobile)
            {
                Screen.orientation = ScreenOrientation.Portrait;
            }
        }
    }
}
