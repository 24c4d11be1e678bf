/*
 * Registers the services of a user scope in three groups: AddCommon adds data access,
 * synchronization and server services, AddViewModels adds the view models, and AddUICompponents
 * adds presenters taken from named elements of a root NoesisView. Factory registrations chain, so
 * resolving a SqliteConnection resolves IDatabaseConnectionProvider, which resolves
 * IDataAccessSetup and calls its Setup. Each method returns the collection it was given, so the
 * calls can be chained in any order before the provider is built.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using GALLANIX.UI.UserControls;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.AsyncActionProviders;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.DataAccess.Synchronization;
using TELTALIA.Helpers;
using TELTALIA.Services;
using TELTALIA.Utilities;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels.Shared;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Noesis;
using SqliteExtensions;
using SqliteExtensions.DataMigration;
using SqliteExtensions.Synchronization;
using SqliteExtensions.Utilities;

namespace TELTALIA
{
    /// <summary>
    /// The registrations of one user scope. Everything is a singleton of the scope (or transient),
    /// since App resolves from the root provider with scope validation on. Nothing that needs
    /// IUserSettings is built before it is asked for, so the anonymous login scope can be built.
    /// </summary>
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// Data access, synchronization and the services that talk to the server. The user's
        /// database is set up (migrated) once, when the first repository or connection is asked for.
        /// </summary>
        public static IServiceCollection AddCommon(this IServiceCollection services)
        {
            // Registered as an instance made here, so every resolve returns this one Configuration
            // with the CoachLimitedConfiguration created alongside it.
            services.AddSingleton(new Configuration { CoachLimitedConfiguration = new CoachLimitedConfiguration() });

            services.AddSingleton<IDataMigrator, DataMigrator>();
            services.AddSingleton<IDataAccessSetup, DataAccessSetup>();
            // The provider kept as the singleton is whatever Setup returns; nothing runs until the
            // first resolve.
            services.AddSingleton<IDatabaseConnectionProvider>(serviceProvider => serviceProvider.GetRequiredService<IDataAccessSetup>().Setup());
            // One SqliteConnection is shared by everything that takes it from this provider;
            // resolving it first runs the setup chain above.
            services.AddSingleton<SqliteConnection>(serviceProvider => serviceProvider.GetRequiredService<IDatabaseConnectionProvider>().GetDatabaseConnection());
            services.AddSingleton<IJsonSerializer, JsonSerializer>();
            services.AddSingleton<ILogMerge, LogMerge>();
            services.AddSingleton<ICallbackExecution, CallbackExecution>();
            services.AddSingleton<IServerConnector, SyncServerConnector>();
            // Registered by its class only, so consumers must ask for SynchronizationService
            // itself, not an interface.
            services.AddSingleton<SynchronizationService>();
            services.AddSingleton<ISpielfeldModelSerializer, SpielfeldModelSerializer>();

            services.AddSingleton<ISceneRepository, SceneRepository>();
            services.AddSingleton<IPackageRepository, PackageRepository>();
            services.AddSingleton<ITeamRepository, TeamRepository>();
            services.AddSingleton<IPlayerRepository, PlayerRepository>();
            services.AddSingleton<ILineRepository, LineRepository>();
            services.AddSingleton<INoteRepository, NoteRepository>();
            services.AddSingleton<IAttributesStatisticsRepository, AttributesStatisticsRepository>();
            services.AddSingleton<IArticleRepository, ArticleRepository>();
            services.AddSingleton<IPackageInCalendarRepository, PackageInCalendarRepository>();
            services.AddSingleton<IRecievedFileRepository, RecievedFileRepository>();
            services.AddSingleton<IBackgroundColorRepository, BackgroundColorRepository>();
            // These three repositories and SynchronizedUserSettings have no interface
            // registration, so consumers depend on the classes directly.
            services.AddSingleton<TagRepository>();
            services.AddSingleton<LevelRepository>();
            services.AddSingleton<ConfigurationValueRepository>();
            services.AddSingleton<SynchronizedUserSettings>();

            services.AddSingleton<AuthorizationService>();
            // Forwarded through a factory to the class registration above, so
            // IAuthorizationService and AuthorizationService resolve to one shared instance; a
            // separate AddSingleton<IAuthorizationService, AuthorizationService> would build a
            // second one.
            services.AddSingleton<IAuthorizationService>(serviceProvider => serviceProvider.GetRequiredService<AuthorizationService>());
            services.AddSingleton<AuthenticationService>();
            services.AddSingleton<AccountManagmentService>();
            services.AddSingleton<UtilityService>();
            services.AddSingleton<ConfigurationService>();
            services.AddSingleton<ShopService>();
            services.AddSingleton<Sponsors>();
            services.AddSingleton<IShareService, ShareService>();
            services.AddSingleton<ShareHelper>();
            services.AddSingleton<ApplicationUtility>();
            services.AddSingleton<PeriodicSyncService>();
            services.AddSingleton<SynchronizationDialog>();
            services.AddSingleton<EnumUtilities>();
            services.AddSingleton<FileUtilities>();
            services.AddSingleton<IPdfService, PdfService>();
            // Hands out the instance held by Singleton<CreatorControl> instead of constructing
            // one, so the container and other users of that holder share the same control.
            services.AddSingleton(serviceProvider => Singleton<CreatorControl>.Instance);
            services.AddSingleton<ICreatorPresenter, CreatorPresenter>();
            services.AddSingleton<ISceneUtilities, SceneUtilities>();
            services.AddSingleton<IInAppPurchaseStore, InAppPurchaseStore>();

            // Transient: each consumer gets its own SceneFileDownloadProvider, unlike the two
            // providers below, which are shared.
            services.AddTransient<SceneFileDownloadProvider>();
            services.AddSingleton<FileContentDownloadProvider>();
            services.AddSingleton<DeletedFileFromServerProvider>();
            // Returns the same collection so AddViewModels and AddUICompponents can follow in one
            // chain.
            return services;
        }

        /// <summary>
        /// A view model is made new for each view that takes it.
        /// </summary>
        public static IServiceCollection AddViewModels(this IServiceCollection services)
        {
            // Shared and Mobile classes with the same name are told apart only by namespace; both
            // are registered, so a view gets the variant whose type it asks for.
            services.AddTransient<ViewModels.Shared.LoginViewModel>();
            services.AddTransient<ViewModels.Mobile.LoginViewModel>();
            services.AddTransient<MainViewModel>();
            services.AddTransient<ViewModels.Shared.SettingsViewModel>();
            services.AddTransient<ViewModels.Mobile.SettingsViewModel>();
            services.AddTransient<TermsAndConditionsViewModel>();
            services.AddTransient<CoachCornerViewModel>();
            services.AddTransient<NewsletterConfirmationViewModel>();
            services.AddTransient<VideoTutorialsViewModel>();
            services.AddTransient<RosterViewModel>();
            services.AddTransient<LineupsViewModel>();
            services.AddTransient<CalendarViewModel>();
            services.AddTransient<AddTeamViewModel>();
            services.AddTransient<EditTeamViewModel>();
            services.AddTransient<EditNoteViewModel>();
            services.AddTransient<EditPlayerViewModel>();
            services.AddTransient<CreateNewFileViewModel>();
            services.AddTransient<ShareViewModel>();
            services.AddTransient<MessageDetailsViewModel>();
            services.AddTransient<AddPackageToGroupViewModel>();
            services.AddTransient<EditTagsViewModel>();
            services.AddTransient<EditLevelsViewModel>();
            services.AddTransient<ViewModels.Mobile.PortalViewModel>();
            services.AddTransient<ShopViewModel>();
            services.AddTransient<PurchuaseCoachLicenseViewModel>();
            services.AddTransient<ArticleBrowserViewModel>();
            services.AddTransient<PackageBrowserViewModel>();
            services.AddTransient<ViewModels.Shared.PackageDetailsViewModel>();
            services.AddTransient<ViewModels.Mobile.PackageDetailsViewModel>();
            services.AddTransient<RecievedPackageBrowserViewModel>();
            services.AddTransient<ViewModels.Shared.FileBrowserViewModel>();
            services.AddTransient<ViewModels.Mobile.FileBrowserViewModel>();
            services.AddTransient<EditFileViewModel>();
            services.AddTransient<ViewModels.Shared.MessagesViewModel>();
            services.AddTransient<ViewModels.Mobile.MessagesViewModel>();
            // Nothing here is resolved yet; each view model's dependencies are looked up when it
            // is first asked for.
            return services;
        }

        /// <summary>
        /// The dialogs and presenters that live in the root view, found by name, with the
        /// translations set on those that show texts of their own.
        /// </summary>
        public static IServiceCollection AddUICompponents(this IServiceCollection services, NoesisView view)
        {
            // The view itself is registered so services can take it; every lookup below uses
            // FindName on its Content, so the named elements must exist there.
            services.AddSingleton(view);
            // This lookup and the cast run now, at registration, not on first resolve, so a wrong
            // element type throws while the services are being added.
            services.AddSingleton<IWindowContentPresenter>(new WindowContentPresenter((ContentControl)view.Content.FindName("WindowContent")));
            services.AddSingleton<IOptionDialogPresenter>((DialogBox)view.Content.FindName("DialogBox"));
            services.AddSingleton<IImagePresenter>((ImageView)view.Content.FindName("ImageView"));
            services.AddSingleton<IModalViewPresenter>(new ModalViewPresenter((Panel)view.Content.FindName("ModalViews")));
            // ImagePicker and VideoPicker wrap the same FileDialog element, so both pickers drive
            // one shared dialog.
            services.AddSingleton<IImagePicker>(new ImagePicker((OpenFileDialog)view.Content.FindName("FileDialog")));
            services.AddSingleton<IVideoPicker>(new VideoPicker((OpenFileDialog)view.Content.FindName("FileDialog")));
            // Built here without any element of the view.
            services.AddSingleton<IPdfPresenter>(new PdfPresenter());
            // A factory, so FindName runs on first resolve and the Localizator can be taken from
            // the provider; if the element is missing, dialog is null and setting Localizator
            // throws.
            services.AddSingleton<IWarningDialogPresenter>(serviceProvider =>
            {
                var dialog = (WarningDialog)view.Content.FindName("WarningDialog");
                dialog.Localizator = serviceProvider.GetRequiredService<Localizator>();
                return dialog;
            });
            services.AddSingleton<ITextInputDialogPresenter>(serviceProvider =>
            {
                var dialog = (TextInputDialog)view.Content.FindName("TextInputDialog");
                dialog.Localizator = serviceProvider.GetRequiredService<Localizator>();
                return dialog;
            });
            services.AddSingleton<IProgressPresenter>(serviceProvider =>
            {
                var dialog = (ProgressDialog)view.Content.FindName("ProgressDialog");
                dialog.Localizator = serviceProvider.GetRequiredService<Localizator>();
                return dialog;
            });
            // Same pattern as the three factories above: found by name, given the Localizator,
            // then kept as the singleton for later resolves.
            services.AddSingleton<ISelectionDialogPresenter>(serviceProvider =>
            {
                var dialog = (SelectionDialog)view.Content.FindName("SelectionDialog");
                dialog.Localizator = serviceProvider.GetRequiredService<Localizator>();
                return dialog;
            });
            return services;
        }
    }
}
