using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using Noesis;
using TELTALIA.Coach;
using TELTALIA.DataAccess;
using TELTALIA.Helpers;
using UnityEngine;
using UnityStub;
using Xunit;
using Path = System.IO.Path;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The program as the Player hosts it: App of one edition on the root object with the root view,
    /// against the server stand-in and a new data folder. Dispose ends it.
    /// </summary>
    internal sealed class PlayerSession : IDisposable
    {
        public const string Password = "Puck-2024";

        private readonly string _previousData = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
        private readonly string _previousServer = Environment.GetEnvironmentVariable("TELTALIA_SERVER_URL");
        private readonly ServerFixture _server;
        private readonly bool _mobile;
        private readonly App _app;

        public NoesisView View { get; }
        public Border Main => (Border)View.Content.FindName("Main");

        public PlayerSession(ServerFixture server, bool mobile)
        {
            // What an earlier test left in the scene (such as a board singleton made on demand)
            // would stand in for this session's objects.
            PlayerLoop.Quit();
            _server = server;
            _mobile = mobile;
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName);
            Environment.SetEnvironmentVariable("TELTALIA_SERVER_URL", server.Url);
            Program.buildCreator(mobile);
            var root = new GameObject("Root");
            View = root.AddComponent<NoesisView>();
            View.XamlPath = "Assets/Manager/Views/Root.xaml";
            View.LoadXaml();
            root.AddComponent<DragDropManager>();
            root.AddComponent<GALLANIX.MainThreadTaskScheduler>();
            _app = root.AddComponent<App>();
            typeof(App).GetField("mobileVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_app, mobile);
            typeof(App).GetField("applicationVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(_app, "1.2.0");
            Assert.True(PlayerLoop.RunFramesUntil(() => Main.Child != null, 10));
        }

        /// <summary>
        /// Registers a coach account on the server: the user id, or the error.
        /// </summary>
        public object Register(string email)
        {
            object registered = null;
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                new AuthenticationService(application, NullLogger.Instance).RegisterUser(email, SecurityHelper.EncryptPasswordAsString(Password), Models.ApplicationType.Coach,
                    id => registered = id, error => registered = error);
                Assert.True(PlayerLoop.RunFramesUntil(() => registered != null, 500));
            }
            return registered;
        }

        /// <summary>
        /// Registers a coach account, then logs in from the login view as the user types it.
        /// </summary>
        public void LogIn(string email)
        {
            Register(email);
            var login = (UserControl)Main.Child;
            var viewModel = (ViewModels.Shared.LoginViewModel)login.DataContext;
            viewModel.Email = email;
            ((PasswordBox)login.FindName("PasswordInput")).Password = Password;
            viewModel.LoginCommand.Execute(null);
            Assert.True(PlayerLoop.RunFramesUntil(() => Main.Child is Views.MainView, 500));
        }

        /// <summary>
        /// Opens the settings from the main view's menu, as the user does: the view, with the settings
        /// view model as its DataContext.
        /// </summary>
        public GALLANIX.UI.UserControls.NoesisUserControl OpenSettings()
        {
            var mainView = (FrameworkElement)Main.Child;
            if (_mobile)
            {
                ((RadioButton)mainView.FindName("SettingsButton")).IsChecked = true;
            }
            else
            {
                Assert.True(((Button)mainView.FindName("CoachCornerMenu")).PerformClick());
            }
            return Find<GALLANIX.UI.UserControls.NoesisUserControl>(x => x.DataContext is ViewModels.Shared.SettingsViewModel);
        }

        /// <summary>
        /// A service of the signed-in user's scope, as App registered it.
        /// </summary>
        public T Get<T>()
        {
            var scope = (UserScope)typeof(App).GetField("_userScope", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_app);
            return scope.ServiceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// The first element of that type (and match) in the visual tree, after running frames until it is there.
        /// </summary>
        public T Find<T>(Func<T, bool> match = null) where T : DependencyObject
        {
            T found = null;
            Assert.True(PlayerLoop.RunFramesUntil(() => (found = walk(View.Content).OfType<T>().FirstOrDefault(match ?? (x => true))) != null, 100), typeof(T).Name + " not shown");
            return found;
        }

        /// <summary>
        /// Quits the program as the player does and gives the tests after a new scheduler.
        /// </summary>
        public void Dispose()
        {
            PlayerLoop.Quit();
            new GameObject("MainThreadTaskScheduler").AddComponent<GALLANIX.MainThreadTaskScheduler>();
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", _previousData);
            Environment.SetEnvironmentVariable("TELTALIA_SERVER_URL", _previousServer);
        }

        private static System.Collections.Generic.IEnumerable<DependencyObject> walk(DependencyObject element)
        {
            yield return element;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++)
            {
                foreach (DependencyObject child in walk(VisualTreeHelper.GetChild(element, i)))
                {
                    yield return child;
                }
            }
        }
    }
}
