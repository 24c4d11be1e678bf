/*
 * Shows and edits one scene held by EditFileViewModel. The view binds to the view model and copies
 * the typed name, description and keypoints into its Scene. It mirrors Preview and Scene changes
 * into the preview image and the import buttons. NavigateTo must run first: it stores the outer
 * navigation callback, plays the show animation and hands the view model navigationRequest, so
 * every navigation the view model asks for passes through this view. That router opens the
 * EditLevels and EditTags windows in the window presenter and refreshes the attributes when they
 * close; any other view name goes outward. Leaving goes through the view model first and then the
 * hide animation, whose end reports that navigation has finished.
 */
using System;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using NoesisExtensions.Utilities;
using UnityEngine;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using KeyEventArgs = Noesis.KeyEventArgs;
using RoutedEventArgs = Noesis.RoutedEventArgs;
using UserControl = Noesis.UserControl;

namespace TELTALIA.Views.Coach
{
    public class EditFileView : NoesisUserControl, GALLANIX.MVVM.INavigationAware
    {
        /// <summary>
        /// One texture shared by every instance of this view, created on the first OnInitialized.
        /// updateScenePreview decodes each new preview into it, so a later preview replaces the
        /// pixels of the earlier one.
        /// </summary>
        private static Texture2D _texture;

        private readonly IWindowContentPresenter _widowContentPresenter;
        /// <summary>
        /// Factories for the two sub-windows; navigationRequest creates a new window on each
        /// request and opens it in _widowContentPresenter.
        /// </summary>
        private readonly IView<EditLevelsWindow> _editLevelsWindow;
        private readonly IView<EditTagsWindow> _editTagsWindow;

        private readonly Localizator _localizator;
        private readonly EditFileViewModel _viewModel;
        
        private FrameworkElement _importPicturesButtonContainer;
        private FrameworkElement _importVideoButtonsContainer;
        
        private Button _importImageFromCameraButton;
        private Button _importVideoFromCameraButton;
        private Button _importThumbnailButton;
        
        private TextBox _nameTextBox;
        private TextBox _descriptionTextBox;
        private TextBox _keypointsTextBox;
        
        private Image _scenePreview;
        private FrameworkElement _animationPreviewPlaceholder;
        
        private Label _sceneTypeLabel;
        private Path _sceneTypeIcon;

        private Storyboard _hideAnimation;
        private Storyboard _showAnimation;

        /// <summary>
        /// Outer navigation callback stored by NavigateTo; navigationRequest forwards every view
        /// name other than EditLevels and EditTags to it.
        /// </summary>
        private Action<string, object[]> _navigateAway;
        /// <summary>
        /// Set only when the view model lets navigation away proceed, and called once the hide
        /// animation has finished.
        /// </summary>
        private Action _navigationEnded;


        /// <summary>
        /// With this constructor no dependency is set and no XAML is loaded, so _viewModel stays
        /// null; updateScenePreview returns early on that case.
        /// </summary>
        public EditFileView()
        {
        }

        /// <summary>
        /// ActivatorUtilities picks this constructor when the view is built through dependency
        /// injection. The dependencies are stored before the XAML load because OnInitialized binds
        /// to _viewModel and subscribes to its events.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public EditFileView(EditFileViewModel viewModel, Localizator localizator, IWindowContentPresenter widowContentPresenter,
            IView<EditLevelsWindow> editLevelsWindow, IView<EditTagsWindow> editTagsWindow)
        {
            _viewModel = viewModel;
            _localizator = localizator;
            _widowContentPresenter = widowContentPresenter;
            _editLevelsWindow = editLevelsWindow;
            _editTagsWindow = editTagsWindow;
            
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/EditFileView.xaml");
        }

        protected override void OnInitialized(object sender, Noesis.EventArgs args)
        {
            DataContext = _viewModel;

            if (_texture == null)
            {
                _texture = UnityHelper.GetEmptyTexture();
            }
            
            // Each name must match an element in the loaded XAML; a missing or differently typed
            // element leaves its field null, and the first use then throws.
            _importPicturesButtonContainer = FindName("ImportPictureButtonsContainer") as FrameworkElement;
            _importVideoButtonsContainer = FindName("ImportVideoButtonsContainer") as FrameworkElement;
            
            _importImageFromCameraButton = FindName("ImportImageFromCameraButton") as Button;
            _importVideoFromCameraButton = FindName("ImportVideoFromCameraButton") as Button;
            _importThumbnailButton = FindName("ImportThumbnailButton") as Button;
            
            _nameTextBox = FindName("NameTextBox") as TextBox;
            _descriptionTextBox = FindName("DescriptionTextBox") as TextBox;
            _keypointsTextBox = FindName("KeypointsTextBox") as TextBox;
            
            _scenePreview = FindName("ScenePreview") as Image;
            _animationPreviewPlaceholder = FindName("AnimationPreviewPlaceholder") as FrameworkElement;

            _showAnimation = this.FindResourceInChildren<Storyboard>("ShowAnimation");
            _hideAnimation = this.FindResourceInChildren<Storyboard>("HideAnimation");

            _sceneTypeLabel = FindName("SceneTypeLabel") as Label;
            _sceneTypeIcon = FindName("SceneTypeIcon") as Path;

            // The scene fields are copied on KeyDown and KeyUp; KeyUp runs after the key's character
            // reaches Text, so the last typed character is stored too.
            _nameTextBox.KeyDown += nameTextBox_KeyDown;
            _nameTextBox.KeyUp += nameTextBox_KeyDown;
            _descriptionTextBox.KeyDown += descriptionTextBox_KeyDown;
            _descriptionTextBox.KeyUp += descriptionTextBox_KeyDown;
            _keypointsTextBox.KeyDown += keypointsTextBox_KeyDown;
            _keypointsTextBox.KeyUp += keypointsTextBox_KeyDown;

            // Two handlers on the same event, each filtering by property name: one reacts to
            // Preview, the other to Scene.
            _viewModel.PropertyChanged += onScenePreviewChanged;
            _viewModel.PropertyChanged += onSceneChanged;
        }

        protected override void OnUnloaded(object sender, Noesis.RoutedEventArgs args)
        {
        }
        
        /// <summary>
        /// The view model receives navigationRequest rather than navigateAway, so its requests for
        /// the levels and tags windows are handled in this view. The preview and type label are
        /// read only after the view model has handled the parameters.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigateAway, params object[] parameters)
        {
            _navigateAway = navigateAway;
            
            _showAnimation.Begin();
            _viewModel.NavigateTo(navigationRequest, parameters);

            updateScenePreview();

            // The label and icon come from a localized text key and an icon geometry resource. A
            // type other than these three leaves both as they were.
            if (_viewModel.Scene.Type == SceneType.Animation)
            {
                _sceneTypeLabel.Content = _localizator.GetTranslationByKey("Animation_Text");
                _sceneTypeIcon.Data = FindResource("AnimationsIcon") as Geometry;
            }

            if (_viewModel.Scene.Type == SceneType.Picture)
            {
                _sceneTypeLabel.Content = _localizator.GetTranslationByKey("Picture_Text");
                _sceneTypeIcon.Data = FindResource("PicturesIcon") as Geometry;
            }

            if (_viewModel.Scene.Type == SceneType.Video)
            {
                _sceneTypeLabel.Content = _localizator.GetTranslationByKey("Video_Text");
                _sceneTypeIcon.Data = FindResource("VideosIcon") as Geometry;
            }
        }

        /// <summary>
        /// Whether leaving is allowed is decided by the view model, which receives the callback
        /// unchanged.
        /// </summary>
        public void RequestNavigateFrom(Action navigateFrom)
        {
            _viewModel.RequestNavigateFrom(navigateFrom);
        }

        /// <summary>
        /// The hide animation plays only when the view model invokes the callback; if it never
        /// does, navigationEnded is never called.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            _viewModel.NavigateFrom(() =>
            {
                _navigationEnded = navigationEnded;

                // Subscribed on each navigation and removed again in onAnimationCompleted, so
                // repeated navigations do not stack handlers and call navigationEnded more than
                // once.
                _hideAnimation.Completed += onAnimationCompleted;
                _hideAnimation.Begin();
            });
        }
        
        /// <summary>
        /// Routes the view model's navigation requests. Example: viewName "EditTags" creates a new
        /// EditTagsWindow and opens it, and the window's own navigation request later closes it.
        /// Any other name goes to _navigateAway with its args unchanged.
        /// </summary>
        private void navigationRequest(string viewName, object[] args)
        {
            if (viewName.Equals("EditLevels"))
            {
                var editLevelsWindow = _editLevelsWindow.Create();
                    
                // The window is opened before its NavigateTo runs. Whatever view name the window
                // requests, the callback ignores it and its args, refreshes the scene attributes
                // and closes the presenter. EditLevelsWindow's close and discard buttons both end
                // up here.
                _widowContentPresenter.Open(editLevelsWindow);
                editLevelsWindow.NavigateTo((s, objects) =>
                {
                    _viewModel.RefreshAttributesCommand.Execute(null);
                    _widowContentPresenter.Close();
                }, args);
                
                return;
            }

            if (viewName.Equals("EditTags"))
            {
                var editTagsWindow = _editTagsWindow.Create();
                    
                _widowContentPresenter.Open(editTagsWindow);
                editTagsWindow.NavigateTo((s, objects) =>
                {
                    _viewModel.RefreshAttributesCommand.Execute(null);
                    _widowContentPresenter.Close();
                }, args);
                
                return;
            }
            
            // Requires NavigateTo to have stored _navigateAway; before that the field is null.
            _navigateAway(viewName, args);
        }

        /// <summary>
        /// Video scenes keep the placeholder visible and swap the thumbnail import button for the
        /// preview image. Pictures and other types only toggle the preview image.
        /// </summary>
        private void onScenePreviewChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Preview"))
            {
                return;
            }

            switch (_viewModel.Scene.Type)
            {
                case SceneType.Animation:
                    // A null preview shows the placeholder and hides the preview image element; a
                    // loaded preview does the reverse.
                    if (_viewModel.Preview == null)
                    {
                        _animationPreviewPlaceholder.Visibility = Visibility.Visible;
                        _scenePreview.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _animationPreviewPlaceholder.Visibility = Visibility.Collapsed;
                        _scenePreview.Visibility = Visibility.Visible;
                        updateScenePreview();
                    }

                    break;
                
                case SceneType.Video:
                    _animationPreviewPlaceholder.Visibility = Visibility.Visible;
                    if (_viewModel.Preview == null)
                    {
                        _importThumbnailButton.Visibility = Visibility.Visible;
                        _scenePreview.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _importThumbnailButton.Visibility = Visibility.Collapsed;
                        _scenePreview.Visibility = Visibility.Visible;
                        updateScenePreview();
                    }

                    break;
                
                default:
                    _animationPreviewPlaceholder.Visibility = Visibility.Visible;
                    if (_viewModel.Preview == null)
                    {
                        _scenePreview.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        _scenePreview.Visibility = Visibility.Visible;
                        updateScenePreview();
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs when the whole Scene object is replaced, so the import buttons follow the new
        /// scene's type.
        /// </summary>
        private void onSceneChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Scene"))
            {
                return;
            }
            
            setButtonForFileImport();
        }

        /// <summary>
        /// Reads _viewModel.Scene on each key event, so after the Scene is replaced the text goes
        /// to the new scene.
        /// </summary>
        private void nameTextBox_KeyDown(object sender, KeyEventArgs args)
        {
            _viewModel.Scene.Name = _nameTextBox.Text;
        }

        private void descriptionTextBox_KeyDown(object sender, KeyEventArgs args)
        {
            _viewModel.Scene.Description = _descriptionTextBox.Text;
        }

        private void keypointsTextBox_KeyDown(object sender, Noesis.KeyEventArgs args)
        {
            _viewModel.Scene.Keypoints = _keypointsTextBox.Text;
        }

        /// <summary>
        /// Removes itself before reporting, which undoes the subscription made in NavigateFrom.
        /// </summary>
        private void onAnimationCompleted(object sender, Noesis.EventArgs args)
        {
            _hideAnimation.Completed -= onAnimationCompleted;
            _navigationEnded();
        }

        /// <summary>
        /// Does nothing when there is no view model or no preview, which leaves the current image
        /// in place. Otherwise Texture2D.LoadImage decodes the preview bytes into the shared
        /// texture and resizes it to fit the image. A new TextureSource that wraps that texture is
        /// then assigned so the Image shows it.
        /// </summary>
        private void updateScenePreview()
        {
            if (_viewModel == null || _viewModel.Preview == null)
            {
                return;
            }

            _texture.LoadImage(_viewModel.Preview);

            _scenePreview.Source = new TextureSource(_texture);
        }

        /// <summary>
        /// Pictures get the picture import container and videos the video container; the camera
        /// button is shown only on desktop and WSA x64 platforms.
        /// </summary>
        private void setButtonForFileImport()
        {
            // Animation shows both import containers and leaves the camera buttons as they were.
            if (_viewModel.Scene.Type == SceneType.Animation)
            {
                _importVideoButtonsContainer.Visibility = Visibility.Visible;
                _importPicturesButtonContainer.Visibility = Visibility.Visible;
                return;
            }

            if (_viewModel.Scene.Type == SceneType.Picture)
            {
                if (isStandalone())
                {
                    _importImageFromCameraButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _importImageFromCameraButton.Visibility = Visibility.Collapsed;
                }
                
                _importVideoButtonsContainer.Visibility = Visibility.Collapsed;
                _importPicturesButtonContainer.Visibility = Visibility.Visible;
                
                return;
            }

            if (_viewModel.Scene.Type == SceneType.Video)
            {
                if (isStandalone())
                {
                    _importVideoFromCameraButton.Visibility = Visibility.Visible;
                }
                else
                {
                    _importVideoFromCameraButton.Visibility = Visibility.Collapsed;
                }
                
                _importVideoButtonsContainer.Visibility = Visibility.Visible;
                _importPicturesButtonContainer.Visibility = Visibility.Collapsed;
                
                return;
            }
        }

        /// <summary>
        /// True for the macOS and Windows editor and player and for the WSA x64 player. For
        /// example, Android returns false, so the camera button of the current type is collapsed.
        /// </summary>
        private bool isStandalone()
        {
            var platform = UnityEngine.Application.platform;
            
            if (platform == RuntimePlatform.OSXEditor || platform == RuntimePlatform.OSXPlayer || platform == RuntimePlatform.WindowsEditor || platform == RuntimePlatform.WindowsPlayer ||
                platform == RuntimePlatform.WSAPlayerX64)
            {
                return true;
            }

            return false;

        }

        /// <summary>
        /// True only when running on Android.
        /// </summary>
        private bool isAndroid()
        {
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                return true;
            }
            
            return false;
        }
    }
}
