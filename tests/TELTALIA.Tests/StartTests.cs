using System;
using System.IO;
using System.Reflection;
using Border = Noesis.Border;
using TELTALIA.Coach;
using UnityEngine;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The program's start as the scene hosts it: App on the root object with the root view.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class StartTests
    {
        private readonly ServerFixture _server;

        public StartTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void AppShowsLoginAndAfterALogInRequestTheUsersMainView()
        {
            string dataFolder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;
            string previousData = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
            string previousServer = Environment.GetEnvironmentVariable("TELTALIA_SERVER_URL");
            Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", dataFolder);
            Environment.SetEnvironmentVariable("TELTALIA_SERVER_URL", _server.Url);
            try
            {
                addBoard();
                var root = new GameObject("Root");
                var view = root.AddComponent<NoesisView>();
                view.XamlPath = "Assets/Manager/Views/Root.xaml";
                view.LoadXaml();
                root.AddComponent<GALLANIX.MainThreadTaskScheduler>();
                var app = root.AddComponent<App>();
                typeof(App).GetField("applicationVersion", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(app, "1.2.0");
                var main = (Border)view.Content.FindName("Main");

                Assert.True(PlayerLoop.RunFramesUntil(() => main.Child is Views.Coach.LoginView, 10));

                var settings = new XMLUserSettings(new TELTALIAApplication("1.2.0", 120, false)) { UserId = 7, Email = "coach@club.test" };
                settings.Save();
                var userManager = (IUserManager)typeof(App).GetField("_userManager", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(app);
                MainThread.Post(() => userManager.RequestLogIn(settings));

                Assert.True(PlayerLoop.RunFramesUntil(() => main.Child is Views.Coach.MainView, 10));
                Assert.True(File.Exists(Path.Combine(dataFolder, "user_7.db")));
            }
            finally
            {
                PlayerLoop.Quit();
                Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", previousData);
                Environment.SetEnvironmentVariable("TELTALIA_SERVER_URL", previousServer);
            }
        }

        /// <summary>
        /// The board objects that App.Start reaches through CreatorControl, as the scene holds them.
        /// </summary>
        internal static void addBoard()
        {
            var creator = new GameObject("CREATOR");
            creator.SetActive(false);
            var control = creator.AddComponent<CreatorControl>();
            control.StartWithCreator = false;
            control.MobileVersion = false;
            creator.AddComponent<LanguageSetter>();
            creator.AddComponent<AudioSource>();
            var gui = new GameObject("GUI");
            gui.transform.SetParent(creator.transform, false);
            var creatorGui = gui.AddComponent<CreatorGUI>();
            creatorGui.Logo = new GameObject("Logo");
            creatorGui.Logo.AddComponent<MeshRenderer>();
            creatorGui.Sponsoren = new GameObject("Sponsoren");
            foreach (string path in new[] { "StadionAlles/Sports/Eishockey", "StadionAlles/Sports/Inline", "StadionAlles/Sports/Ringette", "StadionAlles/Sports/Soccer",
                "StadionAlles/Floors/Ice", "StadionAlles/Floors/Rubber", "StadionAlles/Floors/Gras" })
            {
                child(creator, path);
            }
            gui.AddComponent<PlayAnimationLogic>();
            gui.AddComponent<PlayVideoLogic>();
            foreach (string playbar in new[] { "NORMAL/DRILL/PLAY_ANIMATION/PLAYBAR/", "NORMAL/VIDEO/PLAY_VIDEO/PLAYBAR/" })
            {
                child(gui, playbar + "TimeLine").AddComponent<TimeLine>();
                child(gui, playbar + "PlayTime/Text").AddComponent<TextMesh>();
            }
            creator.SetActive(true);
        }

        private static GameObject child(GameObject parent, string path)
        {
            foreach (string name in path.Split('/'))
            {
                var found = parent.transform.Find(name);
                if (found == null)
                {
                    found = new GameObject(name).transform;
                    found.SetParent(parent.transform, false);
                }
                parent = found.gameObject;
            }
            return parent;
        }
    }
}
