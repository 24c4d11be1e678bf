/*
 * Starts the app in a session against the shared server fixture and checks that the root view
 * shows the login view first. It then queues a log-in request for user 7 and runs frames until the
 * root view switches to the coach main view. Finally it checks that a database file named after
 * that user exists in the data folder.
 */
using System;
using System.IO;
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
            using (var session = new PlayerSession(_server, false))
            {
                Assert.IsType<Views.Coach.LoginView>(session.Main.Child);

                var settings = new XMLUserSettings(new TELTALIAApplication("1.2.0", 120, false)) { UserId = 7, Email = "coach@club.test" };
                settings.Save();
                // The request is only queued here, so it can run only while the frames below are
                // being run.
                MainThread.Post(() => session.Get<IUserManager>().RequestLogIn(settings));

                // 10 is the frame limit; if the main view has not appeared by then, the assertion
                // fails.
                Assert.True(PlayerLoop.RunFramesUntil(() => session.Main.Child is Views.Coach.MainView, 10));
                Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH"), "user_7.db")));
            }
        }
    }
}
