/*
 * Boots and hosts the coach app as a Unity component: Start prepares native SQLite, logging,
 * localization and file folders, then shows either the main view for a saved user or the login
 * view. Each user session lives in a UserScope, a dependency-injection container built by
 * CreateUserScope. SetUpUser, SetUpLogin and LogOutHandler each dispose the current scope and
 * replace it. The Noesis "Main" border's child is swapped to match the new scope. The logger,
 * event logger, localizator, user manager and application settings are built once and shared by
 * every scope, while adjustMainCanvasSize keeps the canvas matched to the screen on every frame.
 */
using BestHTTP;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.AsyncActionProviders;
using TELTALIA.Logging;
using TELTALIA.ViewModels.Coach;
using TELTALIA.Views.Coach;
using TELTALIA.Views.Mobile;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Serilog;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Serilog.Sinks.Http;
using System;
using System.Diagnostics;
using System.IO;
using TELTALIA.Views;
using SQLitePCL;
using UnityEngine;
using UnityEngine.CrashReportHandler;
using Noesis;
using GALLANIX.MVVM.View;
using Microsoft.Extensions.Logging.Abstractions;
using GALLANIX.Unity;

namespace TELTALIA.Coach
{
    /// <summary>
    /// Attached to the GameObject that also carries the NoesisView whose content holds the
    /// "Canvas", "FileDialog" and "Main" elements looked up by name.
    /// </summary>
    public class App : MonoBehaviour
    {
        [SerializeField]
        bool mobileVersion;
        [SerializeField]
        string applicationVersion;
        [SerializeField]
        int bundleVersion;
        /// <summary>
        /// Canvas width used by the mobile layout when the screen is taller than wide; the height
        /// then follows the screen's aspect ratio.
        /// </summary>
        [SerializeField]
        int portraitModeWidth;
        /// <summary>
        /// Canvas height used by the mobile layout when the screen is wider than tall; the width
        /// then follows the screen's aspect ratio.
        /// </summary>
        [SerializeField]
        int landscapeModeHeight;

        NoesisView _panel;
        IHCVApplication _applicationSettings;
        Noesis.Canvas _canvas;

        /// <summary>
        /// Screen size seen on the last resize pass; both start at 0, so the first call to
        /// adjustMainCanvasSize always resizes.
        /// </summary>
        int _lastScreenWidth;
        int _lastScreenHeight;

        UserManager _userManager;
        Localizator _localizator;
        UserInfoEnricher _userInfoEnricher;

        /// <summary>
        /// Services of the current session; it is null only before the first SetUpUser or
        /// SetUpLogin and briefly inside LogOutHandler.
        /// </summary>
        UserScope _userScope;
        Logger _logger;
        IEventLogger _eventLogger;

        /// <summary>
        /// Order matters: the SQLite provider must be set before any connection opens, and the
        /// logger must exist before logMessageReceived forwards exceptions to it. Translations must
        /// be loaded into CreatorControl and the file dialog before any view is built.
        /// </summary>
        public void Start()
        {
            try
            {
                Noesis.GUI.SetSoftwareKeyboardCallback(SoftwareKeyboard);

                HTTPManager.Setup();
                // iOS uses the sqlite3 provider and every other platform uses e_sqlite3.
                if (Application.platform == RuntimePlatform.IPhonePlayer)
                {
                    SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_sqlite3());
                }
                else
                {
                    SQLitePCL.raw.SetProvider(new SQLitePCL.SQLite3Provider_e_sqlite3());
                }

                _applicationSettings = new TELTALIAApplication(applicationVersion, bundleVersion, mobileVersion);

                _userInfoEnricher = new UserInfoEnricher();
                // Both loggers share one UserInfoEnricher, so when CreateUserScope sets its
                // UserSettings, later entries in both streams carry the new user.
                _logger = CreateLogger(_applicationSettings, _userInfoEnricher);
                _eventLogger = CreateEventLogger(_applicationSettings, _userInfoEnricher);

                Application.logMessageReceived += HandleException;

                _userManager = new UserManager(LogInHandler, LogOutHandler);
                _localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");

                var applicationFilesSetup = new ApplicationFilesSetup(null, _applicationSettings);
                applicationFilesSetup.Setup();

                Singleton<CreatorControl>.Instance.UpdateTranslation(_localizator);

                // Empties the temporary folder on each start, deleting its files and then its
                // subfolders recursively.
                foreach(var file in Directory.GetFiles(_applicationSettings.TemporaryFolderPath))
                {
                    File.Delete(file);
                }

                foreach (var directory in Directory.GetDirectories(_applicationSettings.TemporaryFolderPath))
                {
                    Directory.Delete(directory, true);
                }

                // Sets SharpZipLib's default code page for zip entry names before any archive is
                // read or written.
                ZipConstants.DefaultCodePage = 0;

                _panel = GetComponent<NoesisView>();
                _canvas = _panel.Content.FindName("Canvas") as Noesis.Canvas;

                (_panel.Content.FindName("FileDialog") as OpenFileDialog).Localizator = _localizator;

                // Runs once here because Update does not resize the canvas until the first frame.
                adjustMainCanvasSize();
                var userSettings = new XMLUserSettings(_applicationSettings);
                userSettings.LoadLogedInUser();
                // A UserId of 0 means no stored login; LogOutHandler writes 0 when the user logs
                // out.
                if (userSettings.UserId != 0)
                {
                    SetUpUser(userSettings);
                }
                else
                {
                    SetUpLogin();
                }
            }
            catch (Exception e)
            {
                // A startup failure is reported and swallowed, so the component stays alive and
                // Update keeps running.
                UnityEngine.Debug.LogError("Error during application startup");
                UnityEngine.Debug.LogException(e);

                _logger.Error(e, "Error during application startup");
            }
        }

        /// <summary>
        /// Runs every frame, but adjustMainCanvasSize returns at once unless the screen size
        /// changed.
        /// </summary>
        void Update()
        {
            adjustMainCanvasSize();
        }

        void OnApplicationQuit()
        {
            //Dipose se can invoke NullReferenceException beacause one of
            //dependencies has been destroyed e.g. logger or log level switch
            _userScope?.Dispose();
            // Releases pooled SQLite connections after the scope's services are gone.
            SqliteConnection.ClearAllPools();

            Application.logMessageReceived -= HandleException;
        }

        /// <summary>
        /// On the Windows player, destroying this component ends the whole process at once.
        /// </summary>
        void OnDestroy()
        {
            if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Noesis calls this when focus enters or leaves an element. Outside UWP builds, where a
        /// touch keyboard exists, it opens that keyboard for any focused element except a read-only
        /// TextBox. Everywhere else it opens the IME only for text boxes.
        /// </summary>
        static void SoftwareKeyboard(UIElement focused, bool open)
        {
            if (Application.platform != RuntimePlatform.WSAPlayerX86 &&
                Application.platform != RuntimePlatform.WSAPlayerX64 &&
                TouchScreenKeyboard.isSupported)
            {
                TextBox textBox = focused as TextBox;
                if (textBox != null && textBox.IsReadOnly)
                    return;

                if (open)
                    NoesisUnity.TouchKeyboard.Open(focused);
                else
                    NoesisUnity.TouchKeyboard.Close();
            }
            else if (focused is TextBox)
            {
                if (open)
                    NoesisUnity.IME.Open(focused);
                else
                    NoesisUnity.IME.Close();
            }
        }

        /// <summary>
        /// UserManager invokes this after a successful log-in; the new settings replace the current
        /// scope through SetUpUser.
        /// </summary>
        private void LogInHandler(XMLUserSettings userSettings)
        {
            SetUpUser(userSettings);
        }

        /// <summary>
        /// The password is cleared and saved before UserId is set to 0, so the next Start finds no
        /// stored user and shows the login view.
        /// </summary>
        private void LogOutHandler()
        {
            _logger.Information("Logging out user `{userId}`.", _userScope.UserSettings.UserId);

            _userScope.UserSettings.Password = "";
            _userScope.UserSettings.PasswordLength = 0;
            _userScope.UserSettings.Save();

            _userScope.UserSettings.UserId = 0;
            _userScope.UserSettings.Save();

            //Dipose se can invoke NullReferenceException beacause one of
            //dependencies has been destroyed e.g. logger or log level switch
            _userScope?.Dispose();
            _userScope = null;

            // Clears the user id attached to crash reports before the anonymous login scope is
            // created.
            CrashReportHandler.SetUserMetadata("user_id", "");

            SetUpLogin();
        }

        /// <summary>
        /// Builds a fresh scope for the user and wires its sync actions before any view starts. It
        /// then loads the user's language and app configuration. Finally it replaces the main view
        /// and starts background work.
        /// </summary>
        private void SetUpUser(XMLUserSettings userSettings)
        {
            _logger.Information("Setting up app for user `{uerId}`.", userSettings.UserId);

            //Dipose se can invoke NullReferenceException beacause one of
            //dependencies has been destroyed e.g. logger or log level switch
            _userScope?.Dispose();
            // The old scope is disposed first, so services of a previous user stop before the new
            // ones are built.
            _userScope = CreateUserScope(userSettings);

            //register action for syncService
            var syncService = _userScope.ServiceProvider.GetService<SqliteExtensions.Synchronization.SynchronizationService>();

            //must registered this here because SceneFileDownloadProvider is not singleton
            syncService.RegisterAsyncAction(_userScope.ServiceProvider.GetService<SceneFileDownloadProvider>());
            // Each registration resolves its provider from the new scope, so the sync service gets
            // this user's instances.
            syncService.RegisterAsyncAction(_userScope.ServiceProvider.GetService<FileContentDownloadProvider>());
            syncService.RegisterAsyncAction(_userScope.ServiceProvider.GetService<DeletedFileFromServerProvider>());

            _localizator.LoadTranslation(userSettings.SelectedLanguageTag);

            //load app configuration
            var configurationService = _userScope.ServiceProvider.GetService<ConfigurationService>();
            configurationService.LoadApplicationConfiguration();

            // Any view from the previous scope is disposed before the new main view takes its
            // place in the "Main" border.
            var main = _panel.Content.FindName("Main") as Border;
            main.Child?.Dispose();

            var mainView = _userScope.ServiceProvider.GetRequiredService<IView<Views.MainView>>().Create();
            main.Child = mainView;

            mainView.Start();

            // The user's background work: the check for changes made on other devices, and the
            // sponsor images that the stored log-in answer lists.
            _userScope.ServiceProvider.GetService<Services.PeriodicSyncService>().Start();
            _userScope.ServiceProvider.GetService<Sponsors>().DownloadSponsorImages();
        }

        /// <summary>
        /// Uses an anonymous scope (null settings), so any service that asks for IUserSettings in
        /// the login view gets an InvalidOperationException.
        /// </summary>
        private void SetUpLogin()
        {
            _logger.Information("Setting up login view.");

            //Dipose se can invoke NullReferenceException beacause one of
            //dependencies has been destroyed e.g. logger or log level switch
            _userScope?.Dispose();
            _userScope = CreateUserScope(null);

            var main = _panel.Content.FindName("Main") as Border;
            if(main.Child != null)
            {
                main.Child.Dispose();
            }

            // The mobile build shows the mobile login view and the desktop build shows the coach
            // login view.
            GALLANIX.MVVM.INavigationAware loginView = mobileVersion ? _userScope.ServiceProvider.GetRequiredService<IView<Views.Mobile.LoginView>>().Create() : _userScope.ServiceProvider.GetRequiredService<IView<Views.Coach.LoginView>>().Create();
            main.Child = (UIElement)loginView;

            // Navigation passes a callback that does nothing and always starts in US English,
            // whatever language the user last chose.
            loginView.NavigateTo(delegate (string s, object[] aaa) {}, LanguageTag.en_US);
        }

        /// <summary>
        /// Keeps the canvas aspect ratio equal to the screen's. Example with mobile landscape,
        /// landscapeModeHeight 720 and a 1920×1080 screen: ratio 1.777…, so the canvas becomes
        /// 1280×720. In portrait, with portraitModeWidth 720 and a 1080×1920 screen, ratio is
        /// 0.5625, so the canvas becomes 720×1280.
        /// </summary>
        private void adjustMainCanvasSize()
        {
            if (_lastScreenHeight != Screen.height || _lastScreenWidth != Screen.width)
            {
                _lastScreenHeight = Screen.height;
                _lastScreenWidth = Screen.width;

                float ratio = ((float)Screen.width) / Screen.height;

                // The new size is recorded before this check, so a call made without a canvas
                // still uses up that size change.
                if (_canvas == null)
                    return;

                if (mobileVersion)
                {
                    if (Screen.width > Screen.height)
                    {
                        _canvas.Width = landscapeModeHeight * ratio;
                        _canvas.Height = landscapeModeHeight;
                    }
                    else
                    {
                        _canvas.Height = portraitModeWidth / ratio;
                        _canvas.Width = portraitModeWidth;
                    }
                }
                else
                {
                    // The desktop layout keeps the canvas height it already has and only widens or
                    // narrows it; at height 1080 on a 2560×1080 screen, the width becomes 2560.
                    _canvas.Width = _canvas.Height * ratio;
                }
            }
        }

        /// <summary>
        /// Every entry goes to a daily rolling file under AppData/Logs, with a 10,000,000-byte size
        /// limit. Entries of Information and above are also buffered under Logs/Cache/log and
        /// posted to the server's /app/logs/upload. Every entry is also echoed to the Unity
        /// console.
        /// </summary>
        private Logger CreateLogger(IHCVApplication teltaliaApplication, UserInfoEnricher userInfoEnricher)
        {
            var logFolder = System.IO.Path.Combine(teltaliaApplication.AppDataFolder, "Logs");
            return new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .Enrich.With(new AppInfoEnricher(teltaliaApplication))
                .Enrich.With(userInfoEnricher)
                .WriteTo.File(System.IO.Path.Combine(logFolder, "log.txt"),
                              fileSizeLimitBytes: 10000000,
                              rollingInterval: RollingInterval.Day)
                .WriteTo.DurableHttpUsingFileSizeRolledBuffers(teltaliaApplication.ServerURL + "/app/logs/upload",
                                                               System.IO.Path.Combine(logFolder, "Cache", "log"),
                                                               bufferFileSizeLimitBytes: 10000000,
                                                               restrictedToMinimumLevel: LogEventLevel.Information,
                                                               httpClient: new HttpSinkHttpClient())
                .WriteTo.Sink(new UnityDebugLogSink())
                .CreateLogger();
        }

        /// <summary>
        /// Same enrichers as the main logger but no local file. Every event level is buffered under
        /// Logs/Cache/event and posted to /app/events/upload; the result is wrapped as the
        /// IEventLogger that scopes receive.
        /// </summary>
        private IEventLogger CreateEventLogger(IHCVApplication teltaliaApplication, UserInfoEnricher userInfoEnricher)
        {
            var logFolder = System.IO.Path.Combine(teltaliaApplication.AppDataFolder, "Logs");
            var eventLogger = new LoggerConfiguration()
                .MinimumLevel.Verbose()
                .Enrich.With(new AppInfoEnricher(teltaliaApplication))
                .Enrich.With(userInfoEnricher)
                .WriteTo.DurableHttpUsingFileSizeRolledBuffers(teltaliaApplication.ServerURL + "/app/events/upload",
                                                               System.IO.Path.Combine(logFolder, "Cache", "event"),
                                                               bufferFileSizeLimitBytes: 10000000,
                                                               httpClient: new HttpSinkHttpClient())
                .WriteTo.Sink(new UnityDebugLogSink())
                .CreateLogger();

            return new EventLogger(eventLogger);
        }

        /// <summary>
        /// A null userSettings builds the anonymous login scope. The app-wide singletons are
        /// registered first, then the common, view-model, UI and platform view services. Crash
        /// metadata and the shared enricher are switched to the new user before anything is
        /// resolved.
        /// </summary>
        private UserScope CreateUserScope(XMLUserSettings userSettings)
        {
            //set crash report's metadata
            CrashReportHandler.SetUserMetadata("user_id", userSettings?.UserId.ToString());

            //setup user info enricher with new user settings
            _userInfoEnricher.UserSettings = userSettings;

            var serviceCollection = new ServiceCollection();

            //register services
            serviceCollection.AddSingleton(_applicationSettings);
            serviceCollection.AddSingleton(_eventLogger);
            serviceCollection.AddLogging(_logger);
            serviceCollection.AddSingleton(_localizator);
            serviceCollection.AddSingleton((IUserManager)_userManager);

            if (userSettings != null)
            {
                serviceCollection.AddSingleton<IUserSettings>(userSettings);
            }
            else
            {
                // The anonymous scope still registers IUserSettings, but as a factory that throws
                // when it is resolved.
                serviceCollection.AddSingleton<IUserSettings>(_ => throw new InvalidOperationException("The scope was created as anonymous user scope so there is no user."));
            }

            serviceCollection.AddCommon();
            serviceCollection.AddViewModels();
            serviceCollection.AddUICompponents(GetComponent<NoesisView>());

            if (mobileVersion)
            {
                serviceCollection.AddMobileViews();
            }
            else
            {
                serviceCollection.AddCoachViews();
            }

            // Passing true turns on scope validation in Microsoft's container, so resolving a
            // scoped service from the root provider throws.
            var serviceProvider = serviceCollection.BuildServiceProvider(true);

            //need to instantiate classes because that classes have to listen on events (after CreateQueryable for example)
            var authorizationService = serviceProvider.GetService<AuthorizationService>();
            //need to instantiate class because that class have to listen on changes of inappPurchase
            //which has to be instantiate before singin
            if (userSettings != null)
            {
                var inAppPurchaseStore = serviceProvider.GetRequiredService<IInAppPurchaseStore>();
            }

            // The scope keeps the provider, the settings and the eagerly created authorization
            // service together, and disposing it ends them as one unit.
            return new UserScope(serviceProvider, userSettings, authorizationService);
        }

        /// <summary>
        /// Subscribed to Unity's log stream in Start. Only entries of type Exception are forwarded
        /// to the logger, with their stack trace, and the null check covers an exception raised
        /// before the logger exists.
        /// </summary>
        void HandleException(string logString, string stackTrace, LogType type)
        {
            if (type == LogType.Exception)
            {
                _logger?.Error("Unhandled Exception/Error: {Message}\nStackTrace: {StackTrace}", logString, stackTrace);
            }
        }
    }
}
