/*
 * Runs the mobile shell: a bar of radio buttons decides which child view fills a single Border. A
 * shared navigation callback lets child views request further screens by name. Child views are
 * built once in Start from injected factories and then reused, so each keeps its state across tab
 * switches. On a tab switch, the current child, if it takes part in navigation, finishes leaving
 * before the new view is placed and sent NavigateTo. Start relies on OnInitialized having found
 * the named buttons, and the app bar brush follows the user's application type.
 */
using System;
using System.ComponentModel;
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.Views.Mobile;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using NoesisExtensions;

namespace TELTALIA.Views.Mobile
{
    /// <summary>
    /// Extends a base MainView and supplies the Start hook that sets up the tabs and navigation.
    /// </summary>
    public class MainView: Views.MainView
    {
        private readonly MainViewModel _viewModel;
        /// <summary>
        /// View factories that Start calls once each to build the cached child views.
        /// </summary>
        private readonly IView<FileBrowserView> _fileBrowserViewFactory;
        private readonly IView<PackagesView> _packagesViewFactory;
        private readonly IView<SettingsView> _settingsViewFactory;
        private readonly IView<PackageDetailsView> _packageDetailsViewFactory;
        private readonly IView<LoginView> _loginViewFactory;
        private readonly IView<MessagesView> _messagesViewFactory;
        private readonly IView<TermsAndConditionsView> _termsAndConditionsViewFactory;
        private readonly IModalViewPresenter _modalPresenter;

        /// <summary>
        /// The single slot holding the active child view. Every navigation in this class swaps its
        /// Child.
        /// </summary>
        private Border _partialViewContainer;
        
        private RadioButton _fileBrowserButton;

        private RadioButton _messagesRadioButton;

        private RadioButton _packagesButton;

        private RadioButton _settingsButton;

        /// <summary>
        /// Cached child instances. They are null until Start runs, and after that the same
        /// instances are reused on every switch.
        /// </summary>
        private FileBrowserView _fileBrowserView;

        private PackagesView _packagesView;

        private SettingsView _settingsView;

        private PackageDetailsView _packageDetailsView;

        private LoginView _loginView;

        private MessagesView _messagesView;

        private TermsAndConditionsView _termsAndConditionsView;


        public MainView()
        {
        }

        /// <summary>
        /// Tells ActivatorUtilities to pick this constructor, with all of its injected factories,
        /// over the parameterless one.
        /// </summary>
        [ActivatorUtilitiesConstructor]
        public MainView(IModalViewPresenter modalPresenter, 
                        MainViewModel mainViewModel,
                        IView<FileBrowserView> fileBrowserViewFactory,
                        IView<PackagesView> packagesViewFactory,
                        IView<SettingsView> settingsViewFactory, 
                        IView<PackageDetailsView> packageDetailsViewFactory,
                        IView<LoginView> loginViewFactory,
                        IView<MessagesView> messagesViewFactory,
                        IView<TermsAndConditionsView>  termsAndConditionsViewFactory)
        {
            _modalPresenter = modalPresenter;
            _viewModel = mainViewModel;
            _fileBrowserViewFactory = fileBrowserViewFactory;
            _packagesViewFactory = packagesViewFactory;
            _settingsViewFactory = settingsViewFactory;
            _packageDetailsViewFactory = packageDetailsViewFactory;
            _loginViewFactory = loginViewFactory;
            _messagesViewFactory = messagesViewFactory;
            _termsAndConditionsViewFactory = termsAndConditionsViewFactory;
            
            // Subscribed before loading, so the lookup of named elements runs once the XAML tree
            // exists.
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            GUI.LoadComponent(this, "Assets/Manager/Views/Mobile/MainView.xaml");
        }
        
        /// <summary>
        /// Only the container and the four tab buttons are looked up. Start attaches their
        /// handlers, so it must run after this.
        /// </summary>
        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _partialViewContainer = FindName("PartialViewContainer") as Border;
            _fileBrowserButton = FindName("FileBrowserButton") as RadioButton;
            _messagesRadioButton = FindName("MessagesButton") as RadioButton;
            _packagesButton = FindName("PackagesButton") as RadioButton;            
            _settingsButton = FindName("SettingsButton") as RadioButton;
        }
        
        public override void Start()
        {
            // Every child view is created up front. Switching back to a tab shows the same
            // instance with its earlier state.
            _fileBrowserView = _fileBrowserViewFactory.Create();
            _packagesView = _packagesViewFactory.Create();
            _settingsView = _settingsViewFactory.Create();
            _packageDetailsView = _packageDetailsViewFactory.Create();
            _loginView = _loginViewFactory.Create();
            _messagesView = _messagesViewFactory.Create();
            _termsAndConditionsView = _termsAndConditionsViewFactory.Create();
            
            // All four tab handlers follow one pattern. They capture the current child before
            // changing anything. If it is INavigationAware, they let it finish leaving, with the
            // switch passed as its completion. Otherwise, including when the slot is empty, they
            // switch at once.
            _fileBrowserButton.Checked += (sender, e) =>
            {
                var navigationAwareView = _partialViewContainer.Child as INavigationAware;
                var navigateTo = new Action(() =>
                {
                    _partialViewContainer.Child = _fileBrowserView;
                    // Passes true as the single element of the parameters array; the other tabs
                    // pass null.
                    _fileBrowserView.NavigateTo(requestNavigation, true);
                });
                
                if (navigationAwareView != null)
                {
                    // The swap runs only if and when the old view invokes the completion. If it
                    // never calls it, the old content stays in place.
                    navigationAwareView.NavigateFrom(() => navigateTo());
                }
                else
                {
                    navigateTo();
                }
            };
            
            _messagesRadioButton.Checked += (sender, e) =>
            {
                var navigationAwareView = _partialViewContainer.Child as INavigationAware;
                var navigateTo = new Action(() =>
                {
                    // Opening the messages tab clears the new-message flag. The guard skips the
                    // assignment when the flag is already false.
                    if (_viewModel.HasNewMessage) _viewModel.HasNewMessage = false;
                    _partialViewContainer.Child = _messagesView;
                    _messagesView.NavigateTo(requestNavigation, null);
                });
                
                if (navigationAwareView != null)
                {
                    navigationAwareView.NavigateFrom(() => navigateTo());
                }
                else
                {
                    navigateTo();
                }
            };

            _packagesButton.Checked += (sender, e) =>
            {
                var navigationAwareView = _partialViewContainer.Child as INavigationAware;
                var navigateTo = new Action(() =>
                {
                    _partialViewContainer.Child = _packagesView;
                    _packagesView.NavigateTo(requestNavigation, null);
                });
                
                if (navigationAwareView != null)
                {
                    navigationAwareView.NavigateFrom(() => navigateTo());
                }
                else
                {
                    navigateTo();
                }
            };
            
            _settingsButton.Checked += (sender, e) =>
            {
                var navigationAwareView = _partialViewContainer.Child as INavigationAware;
                var navigateTo = new Action(() =>
                {
                    _partialViewContainer.Child = _settingsView;
                    _settingsView.NavigateTo(requestNavigation, null);
                });
                
                if (navigationAwareView != null)
                {
                    navigationAwareView.NavigateFrom(() => navigateTo());
                }
                else
                {
                    navigateTo();
                }
            };
            
            
            // Gives the shell's router to the view model and then binds it. The UserSettings
            // subscription keeps the app bar brush in step with later changes, and the direct call
            // applies it for the current value.
            _viewModel.NavigateTo(requestNavigation, null);
            DataContext = _viewModel;
            _viewModel.UserSettings.PropertyChanged += UserSettings_PropertyChanged;
            setupViewforApplicationType();
        }
        
        private void UserSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ApplicationType changes re-run the brush setup; other settings are ignored
            // here.
            if (e.PropertyName == nameof(IUserSettings.ApplicationType))
                setupViewforApplicationType();
        }

        private void setupViewforApplicationType()
        {
            // AddOrUpdate replaces the AppBarBackground entry on every change. A resource that is
            // missing or not a Brush stores null, and any type other than Coach or Player leaves
            // the entry unchanged.
            if (_viewModel.UserSettings.ApplicationType == ApplicationType.Coach)
            {
                Resources.AddOrUpdate("AppBarBackground", FindResource("Coach_AppBarBackground") as Brush);
            }
            else if (_viewModel.UserSettings.ApplicationType == ApplicationType.Player)
            {
                Resources.AddOrUpdate("AppBarBackground", FindResource("DefaultButtonBlueGradient") as Brush);
            }
        }
        

        /// <summary>
        /// The router passed to every child view. The if statements are independent, so a name is
        /// compared against all four cases, and a name that matches none does nothing.
        /// </summary>
        private void requestNavigation(string viewName, object[] args)
        {
            // if file browse view is to navigate to
            if (viewName.Equals("FileBrowserView"))
            {
                // Setting IsChecked to true raises Checked only when the value changes. If the
                // button is already checked while another view, such as package details, is shown,
                // it is cleared first. The reassignment then fires Checked and runs the normal tab
                // switch.
                if (_fileBrowserButton.IsChecked == true && _partialViewContainer.Child != _fileBrowserView)
                    _fileBrowserButton.IsChecked = false;
                _fileBrowserButton.IsChecked = true;
            }
            
            if (viewName.Equals("PackageDetails"))
            {
                // These direct swaps skip NavigateFrom on the outgoing view and leave the radio
                // buttons as they are. Of the four routes, only package details receives the args.
                _partialViewContainer.Child = _packageDetailsView;
                _packageDetailsView.NavigateTo(requestNavigation, args);
            }

            if (viewName.Equals("PackageBrowser"))
            {
                _partialViewContainer.Child = _packagesView;
                _packagesView.NavigateTo(requestNavigation, null);
            }

            if (viewName.Equals("TermsAndConditionView"))
            {
                _partialViewContainer.Child = _termsAndConditionsView;
                _termsAndConditionsView.NavigateTo(requestNavigation, null);
            }
        }
    }
}
