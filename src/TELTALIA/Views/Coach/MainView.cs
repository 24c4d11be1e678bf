/*
 * Serves as the coach application's shell. It builds the page views from injected factories, shows
 * one page at a time in the MainContent presenter, keeps the package and login views in fixed
 * containers, and opens pop-up windows through the window content presenter. The constructor loads
 * the markup and OnInitialized looks up the named elements; Start, which needs those lookups, then
 * creates the views, wires the menus and settings notifications, and hands
 * changeViewRequestHandler to the view model and to each page as their way to ask for navigation.
 * Page changes go through a handshake, RequestNavigateFrom and then NavigateFrom on the current
 * page, before switchCurrentView installs the next one. Theme brushes, the background colour and
 * the club icon are rebuilt when the matching settings report a change.
 */
using GALLANIX.MVVM;
using GALLANIX.MVVM.View;
using GALLANIX.UI.UserControls;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.DataAccess;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using NoesisExtensions;
using NoesisExtensions.Utilities;
using SqliteExtensions.Synchronization;
using System;
using System.ComponentModel;
using UnityEngine;

namespace TELTALIA.Views.Coach
{
    public class MainView : Views.MainView
    {
        private readonly MainViewModel _viewModel;

        private readonly IUserSettings _userSettings;

        private readonly IBackgroundColorRepository _backgroundColorRepsoitory;

        private readonly SynchronizationService _synchronizationService;

        private readonly SynchronizedUserSettings _synchronizedUserSettings;
       
        private readonly IWindowContentPresenter _widowContentPresenter;

        private readonly IView<PackageView> _packageViewFactory;

        private readonly IView<LoginView> _loginViewFactory;

        private readonly IView<FileBrowserView> _fileBrowserViewFactory;

        private readonly IView<CoachCornerView> _coachCornerViewFactory;

        private readonly IView<EditFileView> _editFileViewFactory;

        private readonly IView<CalendarView> _calendarViewFactory;

        private readonly IView<CreateNewFileView> _createNewFileViewFactory;

        private readonly IView<PurchuaseCoachLicenseWindow> _purchuaseCoachLicenseWindowFactory;

        private readonly IView<NewsletterConfirmationWindow> _newsletterConfirmationWindowFactory;

        private readonly IView<ShopView> _shopView;

        private Button _filesMenu;

        private Button _coachCornerMenu;

        private Button _shopMenu;

        private Button _calendarMenu;

        private Storyboard _newSyncChangesAnimation;

        private Storyboard _rotateSyncIconStoryboard;

        private Border _loginViewContainer;

        private Border _packageViewContainer;

        private FrameworkElement _helpContainer;

        private ContentPresenter _mainContent;

        private Image _clubIcon;

        private ToggleButton _helpMenu;

        /// <summary>
        /// Page instances are created once in Start and reused on every visit; CreateNewFileView,
        /// ShopView and the pop-up windows are instead requested from their factories at each
        /// navigation.
        /// </summary>
        private PackageView _packageView;

        private LoginView _loginView;

        private FileBrowserView _fileBrowserView;

   
        private CoachCornerView _coachCornerView;

   
        private CalendarView _calendarView;

  
        private EditFileView _editFileView;

        /// <summary>
        /// The page now in MainContent. It is null until the first switchCurrentView, and that null
        /// is what lets navigateToView skip the leave handshake.
        /// </summary>
        private GALLANIX.MVVM.INavigationAware _currentView;

        /// <summary>
        /// A one-pixel texture made in Start and reused by setupIcon; Unity's
        /// ImageConversion.LoadImage replaces its contents and size with the decoded image.
        /// </summary>
        private Texture2D _texture;
        /// <summary>
        /// Tracks which menu button carries the selected Tag; it is created in Start before any
        /// menu handler can run.
        /// </summary>
        private SelectedButtonGroup _selectedButtonGroup;

        public MainView()
        {
        }


        /// <summary>
        /// Constructor for the MainView class.
        /// </summary>
        /// <param name="viewModel"> An instance of MainViewModel.</param>
        /// <param name="userSetting"> An instance of IUserSettings.</param>
        /// <param name="backgroundColorRepository">An instance of IBackgroundColorRepository.</param>
        /// <param name="synchronizationService">An instance of SynchronizationService.</param>
        /// <param name="synchronizedUserSettings">An instance of SynchronizedUserSettings.</param>
        /// <param name="windowContentPresenter">An instance of IWindowContentPresenter.</param>
        /// <param name="packageViewFactory">A factory of PackageView.</param>
        /// <param name="loginViewFactory">A factory of LoginView.</param>
        /// <param name="fileBrowserViewFactory">A factory of FileBrowserView.</param>
        /// <param name="coachCornerViewFactory">A factory of CoachCornerView.</param>
        /// <param name="editFileViewFactory">A factory of EditFileView.</param>
        /// <param name="calendarViewFactory">A factory of CalendarView.</param>
        /// <param name="createNewFileViewFactory">A factory of CreateNewFileView.</param>
        /// <param name="purchuaseCoachLicenseWindowFactory">A factory of PurchuaseCoachLicenseWindow.</param>
        /// <param name="newsletterConfirmationWindowFactory">A factory of NewsletterConfirmationWindow.</param>
        /// <param name="shopView">A factory of ShopView</param>
        [ActivatorUtilitiesConstructor]
        public MainView(
            MainViewModel viewModel,
            IUserSettings userSetting,
            IBackgroundColorRepository backgroundColorRepository,
            SynchronizationService synchronizationService,
            SynchronizedUserSettings synchronizedUserSettings,
            IWindowContentPresenter windowContentPresenter,
            IView<PackageView> packageViewFactory,
            IView<LoginView> loginViewFactory,
            IView<FileBrowserView> fileBrowserViewFactory,
            IView<CoachCornerView> coachCornerViewFactory,
            IView<EditFileView> editFileViewFactory,
            IView<CalendarView> calendarViewFactory,
            IView<CreateNewFileView> createNewFileViewFactory,
            IView<PurchuaseCoachLicenseWindow> purchuaseCoachLicenseWindowFactory,
            IView<NewsletterConfirmationWindow> newsletterConfirmationWindowFactory,
            IView<ShopView> shopView)
        {
            _viewModel = viewModel;
            _userSettings = userSetting;
            _backgroundColorRepsoitory = backgroundColorRepository;
            _synchronizationService = synchronizationService;
            _synchronizedUserSettings = synchronizedUserSettings;
            _widowContentPresenter = windowContentPresenter;
            _packageViewFactory = packageViewFactory;
            _loginViewFactory = loginViewFactory;
            _fileBrowserViewFactory = fileBrowserViewFactory;
            _coachCornerViewFactory = coachCornerViewFactory;
            _editFileViewFactory = editFileViewFactory;
            _calendarViewFactory = calendarViewFactory;
            _createNewFileViewFactory = createNewFileViewFactory;
            _purchuaseCoachLicenseWindowFactory = purchuaseCoachLicenseWindowFactory;
            _newsletterConfirmationWindowFactory = newsletterConfirmationWindowFactory;
            _shopView = shopView;

            // OnInitialized is attached as an event handler here, not overridden, and it is
            // subscribed before the markup is loaded.
            Initialized += OnInitialized;
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            Noesis.GUI.LoadComponent(this, "Assets/Manager/Views/Coach/MainView.xaml");
        }

        public void OnInitialized(object sender, Noesis.EventArgs args)
        {
            _mainContent = FindName("MainContent") as ContentPresenter;

            // Each lookup stores its storyboard in its own field.
            _newSyncChangesAnimation = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "NewSyncChangesAnimation");

            _rotateSyncIconStoryboard = VisualTreeUtilityMethods.FindResourceInChildren<Storyboard>(this, "RotateSyncIconStoryboard");

            _filesMenu = FindName("FilesMenu") as Button;
            _coachCornerMenu = FindName("CoachCornerMenu") as Button;
            _calendarMenu = FindName("CalendarMenu") as Button;
            _shopMenu = FindName("ShopMenu") as Button;
            _packageViewContainer = FindName("PackageViewContainer") as Border;
            _loginViewContainer = FindName("LoginViewContainer") as Border;
            _helpMenu = FindName("HelpMenu") as ToggleButton;
            _helpContainer = FindName("HelpContainer") as FrameworkElement;
            _clubIcon = FindName("ClubIcon") as Image;
        }

        /// <summary>
        /// Must run after OnInitialized, because the containers, menus and storyboards it uses are
        /// found there. The views are created before the handlers are wired, since the handlers
        /// navigate to them.
        /// </summary>
        public override void Start()
        {
            // HelpButton's content container is set on the type itself, pointing it at this view's
            // GUILayer element.
            HelpButton.ContentContainer = FindName("GUILayer") as FrameworkElement;

            _packageView = _packageViewFactory.Create();
            _loginView = _loginViewFactory.Create();
            _fileBrowserView = _fileBrowserViewFactory.Create();
            _coachCornerView = _coachCornerViewFactory.Create();
            _editFileView = _editFileViewFactory.Create();
            _calendarView = _calendarViewFactory.Create();

            // The package and login views live in their own fixed containers; only the pages pass
            // through MainContent.
            _packageViewContainer.Child = _packageView;
            _loginViewContainer.Child = _loginView;

            _selectedButtonGroup = new SelectedButtonGroup();

            _filesMenu.Click += onFilesView;
            _coachCornerMenu.Click += onCoachCornerView;
            _calendarMenu.Click += onCalendarView;
            _shopMenu.Click += onShopView;
            // Checking the help toggle opens every help item and unchecking hides them. A
            // mouse-down on the help container unchecks the toggle, and the Unchecked handler then
            // runs HideAll.
            _helpMenu.Checked += (sender, e) => HelpButton.OpenAll();
            _helpMenu.Unchecked += (sender, e) => HelpButton.HideAll();
            _helpContainer.MouseDown += (sender, e) => _helpMenu.IsChecked = false;
            _texture = new Texture2D(1, 1);
            
            // The data context is set before the view model gets the navigation callback, so its
            // bindings point at the view model from the first navigation on.
            DataContext = _viewModel;

            // Nothing is shown in MainContent until the view model or a menu click asks for a page
            // through changeViewRequestHandler.
            _viewModel.NavigateTo(changeViewRequestHandler, null);

            // Applies the current settings once; the subscriptions below apply them again whenever
            // they change.
            setupViewforApplicationType();
            setupIcon();
            setupBackgroundColor();

            // The two property names are checked independently, so each change re-runs only its
            // own setup.
            _userSettings.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {
                if (e.PropertyName.Equals("ApplicationType"))
                {
                    setupViewforApplicationType();
                }

                if (e.PropertyName.Equals("AppBackgroundId"))
                {
                    setupBackgroundColor();
                }
            };

            _synchronizedUserSettings.PropertyChanged += (object sender, PropertyChangedEventArgs e) => {
                 if (e.PropertyName.Equals("ClubIcon")) 
                 {
                     setupIcon();
                 }
            };

            // Starts the sync indicator if changes were already pending before Start subscribed to
            // the view model.
            if (_viewModel.HasDataChanges)
            {
                _newSyncChangesAnimation.Begin();
            }

            _viewModel.PropertyChanged += viewModel_PropertyChanged;

            // Any NewChanges event restarts the animation; the source argument is not used.
            _synchronizationService.NewChanges += source => {
                _newSyncChangesAnimation.Begin();
            };

            // The storyboard begins once more here whatever HasDataChanges says, so it always
            // plays when Start finishes.
            _newSyncChangesAnimation.Begin();
        }

        private void viewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) 
        {
            // Only a change to true restarts the animation; a change to false leaves it running as
            // it is.
            if (e.PropertyName == "HasDataChanges" && _viewModel.HasDataChanges) 
            {
                _newSyncChangesAnimation.Begin();
            }
        }

        /// <summary>
        /// Copies theme-specific resources into shared keys. With Coach, AppBarBackground takes
        /// Coach_AppBarBackground; with Player it takes DefaultButtonBlueGradient. Any other
        /// ApplicationType value leaves the current resources untouched.
        /// </summary>
        private void setupViewforApplicationType()
        {
            if (_userSettings.ApplicationType == ApplicationType.Coach)
            {
                Resources.AddOrUpdate(
                    "AppBarBackground",
                    FindResource("Coach_AppBarBackground") as Brush);

                Resources.AddOrUpdate(
                    "PackageBarBackground",
                    FindResource("Coach_PackageBarBackground") as Brush);

                Resources.AddOrUpdate(
                    "PackageButtonBackground",
                    FindResource("Coach_PackageButtonBackground") as Brush);

                Resources.AddOrUpdate(
                    "PackageButtonBorder",
                    FindResource("Coach_PackageButtonBorder") as Brush);

                Resources.AddOrUpdate(
                    "PackageBarTextBrush",
                    FindResource("Coach_PackageBarTextBrush") as Brush);

                Resources.AddOrUpdate(
                    "HelpButtonStyle",
                    FindResource("Coach_HelpButtonStyle") as Style);

                // In the coach theme the logo's player part and the title suffix share
                // TELTALIABlue; in the player theme the circle part and the title suffix share
                // TELTALIABlack.
                Resources.AddOrUpdate(
                    "TELTALIALogoPlayerPartColor",
                    FindResource("TELTALIABlue") as Brush);

                Resources.AddOrUpdate(
                    "TELTALIALogoCirclePartColor",
                    FindResource("Coach_TELTALIALogoCirclePartColor") as Brush);

                Resources.AddOrUpdate(
                    "TELTALIATitleSufixColor",
                    FindResource("TELTALIABlue") as Brush);

            }
            else if (_userSettings.ApplicationType == ApplicationType.Player)
            {
                Resources.AddOrUpdate(
                    "AppBarBackground",
                    FindResource("DefaultButtonBlueGradient") as Brush);

                Resources.AddOrUpdate(
                        "PackageBarBackground",
                        FindResource("Player_PackageBarBackground") as Brush);

                Resources.AddOrUpdate(
                    "PackageButtonBackground",
                    FindResource("Player_PackageButtonBackground") as Brush);

                Resources.AddOrUpdate(
                    "PackageButtonBorder",
                    FindResource("Player_PackageButtonBorder") as Brush);

                Resources.AddOrUpdate(
                    "PackageBarTextBrush",
                    FindResource("Player_PackageBarTextBrush") as Brush);

                Resources.AddOrUpdate(
                    "HelpButtonStyle",
                    FindResource("Player_HelpButtonStyle") as Style);

                Resources.AddOrUpdate(
                    "TELTALIALogoPlayerPartColor",
                    FindResource("Player_TELTALIALogoPlayerPartColor") as Brush);

                Resources.AddOrUpdate(
                    "TELTALIALogoCirclePartColor",
                    FindResource("TELTALIABlack") as Brush);

                Resources.AddOrUpdate(
                    "TELTALIATitleSufixColor",
                    FindResource("TELTALIABlack") as Brush);
            }

        }

        /// <summary>
        /// Each name is tested in its own if, with no else, so a name that matches nothing is
        /// ignored. Pages that show the package bar pass true to navigateToView: FileBrowserView
        /// does, while CreateNewFileView and EditFileView hide it.
        /// </summary>
        private void changeViewRequestHandler(string viewName, object[] args)
        {
            if (viewName.Equals("PackageDetails"))
            {
                // PackageDetails leaves MainContent alone and only passes the arguments to the
                // package view, with this handler as its callback.
                _packageView.NavigateTo(changeViewRequestHandler, args);
            }

            if (viewName.Equals("CreateNewFileView"))
            {
                navigateToView(_createNewFileViewFactory.Create(), false, args);
            }

            if (viewName.Equals("EditFileView"))
            {
                navigateToView(_editFileView, false, args);
            }

            if (viewName.Equals("FileBrowserView"))
            {
                navigateToView(_fileBrowserView, true, args);
                // The Files button is marked selected at once, before the current page has
                // confirmed that it may be left.
                _selectedButtonGroup.Change(_filesMenu);
            }

            if (viewName.Equals("PurchuaseCoachLicenseWindow"))
            {
                // Each request builds a fresh window and opens it in the presenter. Its navigation
                // callback ignores the requested name and arguments: any request makes the window
                // navigate away, and the presenter closes when the window reports it has finished.
                var purchuaseCoachLicenseWindow = _purchuaseCoachLicenseWindowFactory.Create();
                _widowContentPresenter.Open(purchuaseCoachLicenseWindow);

                purchuaseCoachLicenseWindow.NavigateTo((string viewNAme, object[] windowArgs) => {
                    purchuaseCoachLicenseWindow.NavigateFrom(() =>
                    {
                        _widowContentPresenter.Close();
                    });
             
                }, args);
            }

            if (viewName.Equals("NewsletterConfirmationView"))
            {
                // Follows the same open-then-close-on-any-request pattern as the licence window
                // above.
                var newsletterConfirmationWidow = _newsletterConfirmationWindowFactory.Create();
                _widowContentPresenter.Open(newsletterConfirmationWidow);

                newsletterConfirmationWidow.NavigateTo((string viewNAme, object[] windowArgs) => {
                    newsletterConfirmationWidow.NavigateFrom(() =>
                    {
                        _widowContentPresenter.Close();
                    });

                }, args);
            }
        }
        
        /// <summary>
        /// The Files and Calendar menus go through navigateToViewOnButtonClick, which ignores a
        /// click on the page already shown.
        /// </summary>
        private void onFilesView(object sender, RoutedEventArgs args)
        {
            navigateToViewOnButtonClick(_filesMenu, _fileBrowserView, true, null);
        }

        private void onCoachCornerView(object sender, RoutedEventArgs args)
        {
            // Coach corner skips the same-page check, so clicking it again runs the handshake once
            // more. Only after the current page confirms leaving are HasNewMessage cleared and the
            // button selected.
            args.Handled = true;
            navigateToView(_coachCornerView, false, null,
                () =>
                {
                    _viewModel.HasNewMessage = false;
                    _selectedButtonGroup.Change(_coachCornerMenu);
                }
            );
        }

        private void onCalendarView(object sender, RoutedEventArgs args)
        {
            navigateToViewOnButtonClick(_calendarMenu, _calendarView, true, null);
        }


        private void onShopView(object sender, RoutedEventArgs args)
        {
            // A view is requested from the factory on each click, and the package bar is hidden
            // for the shop.
            navigateToViewOnButtonClick(_shopMenu, _shopView.Create(), false, null);
        }

        public void setupIcon()
        {
            // The icon element is shown while a decoded club image is set; it is hidden when
            // there is no image or the bytes fail to decode.
            if (_synchronizedUserSettings.ClubIcon != null)
            {
                _clubIcon.Visibility = Visibility.Visible;

                // LoadImage decodes the icon bytes into the shared texture, and a new
                // TextureSource wraps it each time an image decodes.
                if (ImageConversion.LoadImage(_texture, _synchronizedUserSettings.ClubIcon)) 
                {
                    _clubIcon.Source = new TextureSource(_texture);
                }
                else
                {
                    _clubIcon.Visibility = Visibility.Hidden;
                }
            }
            else if (_synchronizedUserSettings.ClubIcon == null)
            {
                _clubIcon.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// For example, clicking Files while the file browser is current returns here, with no
        /// handshake and no change to the selection.
        /// </summary>
        private void navigateToViewOnButtonClick(Button button, GALLANIX.MVVM.INavigationAware nextView, bool needsPackageView, object[] viewArgumnets)
        {
            if (_currentView == nextView)
            {
                return;
            }

            navigateToView(nextView, needsPackageView, viewArgumnets,
                () =>
                {
                    _selectedButtonGroup.Change(button);
                }
            ); 
        }

        /// <summary>
        /// Trace: the calendar is current and Files is clicked. calendar.RequestNavigateFrom gets a
        /// continuation; when the calendar invokes it, the button selection runs, then
        /// calendar.NavigateFrom gets switchCurrentView as its callback. If the current page never
        /// calls back, the page does not change.
        /// </summary>
        private void navigateToView(GALLANIX.MVVM.INavigationAware nextView, bool needsPackageView, object[] viewArgumnets, Action afterNavigationConfirmation = null)
        {
            if (_currentView != null)
            {
                _currentView.RequestNavigateFrom(() => {

                    if (afterNavigationConfirmation != null) 
                    {
                        afterNavigationConfirmation();
                    }

                    // _currentView is read when the continuation runs; it still holds the old
                    // page, because only switchCurrentView reassigns it.
                    _currentView.NavigateFrom(() => switchCurrentView(nextView, needsPackageView, viewArgumnets));
                });
  
            }
            else
            {
                switchCurrentView(nextView, needsPackageView, viewArgumnets);
            }
        }

        /// <summary>
        /// Installs the content, navigates the new page in with this handler as its callback, and
        /// only then records it as current. The package bar is then shown or hidden according to
        /// needsPackageView.
        /// </summary>
        private void switchCurrentView(GALLANIX.MVVM.INavigationAware nextView, bool needsPackageView, object[] viewArgumnets)
        {

            _mainContent.Content = nextView;

            nextView.NavigateTo(changeViewRequestHandler, viewArgumnets);

            _currentView = nextView;

            if (needsPackageView)
            {
                _packageView.NavigateTo(changeViewRequestHandler);
            }
            else
            {
                _packageView.NavigateFrom(null);
            }
        }

        private void setupBackgroundColor()
        {
            // Id 0 takes a fixed light grey with equal channels instead of a repository entry.
            if (_userSettings.AppBackgroundId == 0)
            {
                Resources.AddOrUpdate(
                    "AppBackground",
                    new SolidColorBrush(ColorFactory.FromRgb(0.918f, 0.918f, 0.918f))
                );
            }
            else
            {
                // Any other id is looked up in the repository, and its R, G and B values are
                // passed straight to ColorFactory.FromRgb.
                var backgroundColor = _backgroundColorRepsoitory.GetById(_userSettings.AppBackgroundId);

                Resources.AddOrUpdate(
                    "AppBackground",
                    new SolidColorBrush(
                        ColorFactory.FromRgb(backgroundColor.R, backgroundColor.G, backgroundColor.B))
                );
            }

        }

        /// <summary>
        /// Keeps a single highlighted menu button. For example, after Change(Files) then
        /// Change(Calendar), Calendar's Tag is "Selected" and Files' Tag is null; calling Change
        /// with the same button again does nothing.
        /// </summary>
        private class SelectedButtonGroup 
        {
            private Button _lastSelectedButton;

            public void Change(Button button) 
            {
                if (_lastSelectedButton == button) 
                {
                    return;
                }
                
                // The new button is tagged before the previous one is cleared; null is never
                // passed in by the shown callers.
                button.Tag = "Selected";

                if (_lastSelectedButton != null) 
                {
                    _lastSelectedButton.Tag = null;
                }

                _lastSelectedButton = button;
            }
        }

    }
}
