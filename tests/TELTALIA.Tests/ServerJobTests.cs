/*
 * Runs the jobs that need the backend from start to finish against the server that ServerFixture
 * exposes. Each test registers its accounts with Register and then drives the authentication,
 * synchronization, share, shop, configuration and account services in the order the matching view
 * model would. The services answer through callbacks that arrive only while frames run, so every
 * asynchronous call goes through Wait, which pumps PlayerLoop until the callback hands over its
 * value. Device combines LogIn with its own database and services, and a test that needs two sides
 * opens two Devices. The collection attribute keeps these tests from running in parallel with the
 * others in that collection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALLANIX;
using GALLANIX.Localization;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SqliteExtensions.Synchronization;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.AsyncActionProviders;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.DataAccess.Synchronization;
using TELTALIA.Helpers;
using TELTALIA.Models;
using UnityEngine;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The jobs that need the backend, through the project's services against the stand-in server, each
    /// step as the view model behind it takes it.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public partial class ServerJobTests
    {
        /// <summary>
        /// Every account here gets this password, and Register and LogIn always send it hashed by
        /// SecurityHelper, never as plain text.
        /// </summary>
        private const string Password = "Puck-2024";

        /// <summary>
        /// Its Url becomes the ServerURL of every TestApplication and Device built here.
        /// </summary>
        private readonly ServerFixture _server;

        /// <summary>
        /// A static constructor runs once, before the first test instance is created, so the
        /// scheduler exists before any service posts a callback back to the main thread.
        /// </summary>
        static ServerJobTests()
        {
            // The scene's scheduler, through which CallbackExecution hands work back to the main thread.
            new GameObject("MainThreadTaskScheduler").AddComponent<MainThreadTaskScheduler>();
        }

        public ServerJobTests(ServerFixture server)
        {
            _server = server;
        }

        [Fact]
        public void RegisteredUserLogsInAndAWrongPasswordIsRefused()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                // On success Register yields the new user id, which is kept so it can be compared
                // with the id the server reports at login.
                var userId = Register(application, "login@club.test", ApplicationType.Coach);

                // The same email is refused even when a different application type is requested.
                Assert.Equal(UserRegistrationError.UserAlreadyExists, Register(application, "login@club.test", ApplicationType.Player));
                // The password differs from Password, so its hash differs, and the server answers
                // InvalidPassword because the email itself is known.
                Assert.Equal(AuthorizationUserError.InvalidPassword, LogIn(application, "login@club.test", "Puck-2023"));
                Assert.Equal(AuthorizationUserError.InvalidEmail, LogIn(application, "nobody@club.test", Password));
                // LogIn returns an XMLUserSettings only on success, so IsType checks that the
                // login succeeded and gives the cast object whose UserId must match the registered
                // id.
                Assert.Equal(userId, Assert.IsType<XMLUserSettings>(LogIn(application, "login@club.test", Password)).UserId);
            }
        }

        [Fact]
        public void NewCoachAccountLogsInAsExpiredCoach()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                Register(application, "limited@club.test", ApplicationType.Coach);
                // LogIn saves the settings, so a second, fresh XMLUserSettings can read them back
                // the way the app does on its next start.
                LogIn(application, "limited@club.test", Password);

                // The app reads the stored user on its next start.
                var stored = new XMLUserSettings(application);
                stored.LoadLogedInUser();
                Assert.Equal("limited@club.test", stored.Email);
                // The stored password is the hash, because LogIn puts the hashed form into the
                // settings before it saves them.
                Assert.Equal(SecurityHelper.EncryptPasswordAsString(Password), stored.Password);
                Assert.Equal(ApplicationType.Coach, stored.ApplicationType);
                // A newly registered coach comes back with an expiration date that has already
                // passed, and the settings report ExpiredCoach for it.
                Assert.True(stored.ExpirationDate <= DateTime.Now);
                Assert.Equal(UserRight.ExpiredCoach, stored.UserRight);
            }
        }

        [Fact]
        public void SceneMadeOnOneDeviceAppearsOnTheOther()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                // The account is registered through a short-lived application that is disposed
                // before the devices exist, and each Device then logs in on its own.
                Register(application, "two.devices@club.test", ApplicationType.Coach);
            }
            // Both devices use the same account but have separate data folders and databases, so
            // anything the tablet sees must have gone through the server.
            using (var laptop = new Device(_server.Url, "two.devices@club.test"))
            using (var tablet = new Device(_server.Url, "two.devices@club.test"))
            {
                // AddPicture also stores the fixed one-byte preview {9}, which is checked on the
                // tablet.
                var scene = laptop.AddPicture("Breakout", new byte[] { 1, 2, 3 });

                // The laptop synchronizes first so that it uploads the scene, and the tablet's
                // later synchronization can then download it.
                Assert.Equal(SynchronizationResult.Succes, laptop.Synchronize().Result);
                Assert.Equal(SynchronizationResult.Succes, tablet.Synchronize().Result);

                // The tablet finds the scene under the laptop's Id, so the Guid survives
                // synchronization.
                var copy = tablet.Scenes.GetById(scene.Id);
                Assert.Equal("Breakout", copy.Name);
                Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(tablet.Scenes.GetPicture(copy)));
                Assert.Equal(new byte[] { 9 }, tablet.Scenes.GetPreview(copy));
            }
        }

        [Fact]
        public void SharedSceneIsImportedFromTheRecipientsInbox()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                Register(application, "sender@club.test", ApplicationType.Coach);
                Register(application, "player@club.test", ApplicationType.Player);
            }
            using (var sender = new Device(_server.Url, "sender@club.test"))
            using (var recipient = new Device(_server.Url, "player@club.test"))
            {
                var scene = sender.AddPicture("Forecheck", new byte[] { 4, 5 });

                // ShareViewModel.execute_Send: reserve, archive a clone without ids, upload, send.
                var share = sender.CreateShareService();
                // The success callback is done itself, so the file id arrives as a string, while a
                // failure hands over the error code.
                var fileId = (string)Wait(done => share.ReserveSpace(done, (code, message) => done(code)));
                var archive = new HockeyArchive();
                // The clone is archived with its Id and Uid cleared, so the archive carries none
                // of the sender's identifiers, and the sender's own scene stays untouched.
                var clone = scene.Clone();
                clone.Id = Guid.Empty;
                clone.Uid = 0;
                archive.Scene = clone;
                archive.SetSceneFilePath(clone, sender.Scenes.GetFilePath(scene));
                archive.SetScenePreviewPath(clone, sender.Scenes.GetPreviewPath(scene));
                // A random name under the device's temporary folder gives each archive its own
                // path.
                var archivePath = sender.Application.TemporaryFolderPath + "/" + Path.GetRandomFileName();
                archive.Compress(archivePath);
                // The stream stays open across the whole upload, because Wait runs the frames
                // inside this using block.
                using (var stream = File.OpenRead(archivePath))
                {
                    Assert.Equal(true, Wait(done => share.UploadFileToReservedSpace(fileId, stream, () => done(true), (code, message) => done(code), null)));
                }
                // The success callback gets two arrays, the addresses the message reached and
                // those it did not reach, and both are packed into one string[][] so that Wait can
                // return them together.
                var sent = (string[][])Wait(done => share.SendMessage("Try this", new[] { "player@club.test", "unknown@club.test" }, sender.Settings.UserId,
                    sender.Settings.Email, scene.Name, RecievedFileType.Picture, fileId, (sentTo, failed) => done(new[] { sentTo, failed }), (code, message) => done(code)));
                // The send succeeds for the registered player and lists the unregistered address
                // separately, so the call as a whole does not fail.
                Assert.Equal(new[] { "player@club.test" }, sent[0]);
                Assert.Equal(new[] { "unknown@club.test" }, sent[1]);

                // MessagesViewModel fetches the inbox and stores it; MessageDetailsViewModel imports the file.
                var inbox = recipient.CreateShareService();
                var files = (IEnumerable<RecievedFile>)Wait(done => inbox.GetRecievedMessages(recipient.Settings.UserId,
                    recipient.RecievedFiles.GetLastRecieved().NullOrServerFileId(), done, (code, message) => done(code)));
                // The fetched messages are stored first, because the import works on the local id
                // and GetLastRecieved then returns the message that was just fetched.
                recipient.RecievedFiles.AddRange(files);
                var recievedFile = recipient.RecievedFiles.GetLastRecieved();
                Assert.Equal("Forecheck", recievedFile.FileName);
                Assert.False(recievedFile.HasExpired);
                // Only the status reaches done, and the title, message and data passed beside it
                // are ignored.
                var status = Wait(done => inbox.DownloadAndImportRecievedFile(recievedFile.Id, (result, title, message, data) => done(result)));

                Assert.Equal(ImportingRecievedFileStatus.Succesfull, status);
                // The import links the received file to the new scene through SceneId, so the
                // scene is looked up by the id stored on the file.
                var imported = recipient.Scenes.GetById(recipient.RecievedFiles.GetById(recievedFile.Id).SceneId.Value);
                Assert.Equal("Forecheck", imported.Name);
                // The imported copy is flagged Imported instead of MyFiles and is owned by the
                // recipient, not by the sender.
                Assert.Equal(SceneFlags.Imported, imported.Flags);
                Assert.Equal(recipient.Settings.UserId, imported.OwnerId);
                Assert.Equal(new byte[] { 4, 5 }, File.ReadAllBytes(recipient.Scenes.GetPicture(imported)));
            }
        }

        [Fact]
        public void PortalPackageIsCreatedAndDownloaded()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                // The package jobs run under the fixture's portal admin account, together with the
                // fixture's Organisation.
                Register(application, ServerFixture.PortalAdmin, ApplicationType.Coach);
            }
            using (var device = new Device(_server.Url, ServerFixture.PortalAdmin))
            {
                var scene = device.AddPicture("Power play", new byte[] { 7, 7, 7 });

                // ArticleBrowserViewModel: create the package, upload the scene, add it to the package.
                var article = (Article)Wait(done => device.Shop.CreatePackage(ServerFixture.Organisation, "Special teams", done, done));
                // The local Package takes the article's Uid, Name and Description, which ties the
                // later update to that article.
                var package = new Package { Uid = article.Uid, Name = article.Name, Description = article.Description, Type = PackageType.DownlodablePackage };
                // On success the callback gets the uploaded scene's Uid, but on failure it gets
                // the message, so the int cast then throws; ReplaceId puts the Uid on the local
                // scene before the scene goes into the package.
                var uid = (int)Wait(done => device.Shop.UploadScene(scene, device.Settings.UserId, ServerFixture.Organisation, new CancelationToken(), id => done(id), (code, message) => done(message), null));
                device.Scenes.ReplaceId(scene, uid);
                var scenes = PackageHelper.AddSceneToPackage(scene, package, new List<SceneInPackage>());
                // The minutes are set after the scene is added, so the update sends 5, and the
                // downloaded package must show the same 5.
                scenes[0].Minutes = 5;
                // The success callback carries a DateTime, while the failure callback is done
                // itself, so IsType tells the two apart.
                Assert.IsType<DateTime>(Wait(done => device.Shop.UpdatePackage(package, article, scenes, date => done(date), done)));

                // PackageDetailsViewModel downloads it and opens the archive.
                var path = (string)Wait(done => device.Shop.DownloadPackage(article, new CancelationToken(), done, (code, message) => done(code), null));
                // The downloaded path is opened against the device's temporary folder, and the
                // scene file is read from the archive.
                var downloaded = new HockeyArchive(path, device.Application.TemporaryFolderPath);

                Assert.True(downloaded.IsValid);
                Assert.Equal("Special teams", downloaded.Package.Name);
                var sceneInPackage = Assert.Single(downloaded.Package.ScenesInPackage);
                Assert.Equal(uid, sceneInPackage.Uid);
                Assert.Equal("Power play", sceneInPackage.Name);
                Assert.Equal(5, sceneInPackage.Minutes);
                Assert.Equal(new byte[] { 7, 7, 7 }, File.ReadAllBytes(downloaded.GetSceneFilePath(sceneInPackage)));
            }
        }

        [Fact]
        public void ConfigurationIsFetchedAndStored()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                Register(application, "configured@club.test", ApplicationType.Coach);
            }
            using (var device = new Device(_server.Url, "configured@club.test"))
            {
                // The nested limited configuration is created beforehand, because the assertions
                // below read MaxNumberOfShares from it.
                var configuration = new Configuration { CoachLimitedConfiguration = new CoachLimitedConfiguration() };
                var values = new ConfigurationValueRepository(device.Connection);

                // LoadApplicationConfiguration returns before the server answers, so frames run
                // until the repository holds at least one value.
                new ConfigurationService(device.Authorization, values, configuration, NullLogger.Instance, device.Application).LoadApplicationConfiguration();

                Assert.True(PlayerLoop.RunFramesUntil(() => values.GetAll().Any(), 500));
                Assert.Equal(49, configuration.CoachVersionPrice);
                Assert.Equal(5, configuration.CoachLimitedConfiguration.MaxNumberOfShares);
                var stored = values.GetAll().ToDictionary(x => x.Key, x => x.Value);
                // The values are stored as strings, and a nested property's key joins the names
                // with a colon, as in "CoachLimitedConfiguration:MaxNumberOfShares" holding "5".
                Assert.Equal("49", stored["CoachVersionPrice"]);
                Assert.Equal("5", stored["CoachLimitedConfiguration:MaxNumberOfShares"]);
                // A key the configuration has no property for is not stored.
                Assert.DoesNotContain("Unknown:Key", stored.Keys);
            }
        }

        [Fact]
        public void DeletedAccountIsLoggedOut()
        {
            using (var application = new TestApplication { ServerURL = _server.Url })
            {
                Register(application, "leaving@club.test", ApplicationType.Coach);
            }
            // The counting UserManager goes into the Device's AuthorizationService, so its count
            // shows the log-outs that authorization asks for.
            var userManager = new UserManager();
            using (var device = new Device(_server.Url, "leaving@club.test", userManager))
            {
                var accounts = new AccountManagmentService(device.Authorization, device.Application, NullLogger.Instance);
                // DeleteUser's success callback carries no value, so true is passed to done to
                // mark that it succeeded.
                Assert.Equal(true, Wait(done => accounts.DeleteUser(() => done(true), (code, message) => done(code))));

                // After the deletion, an authorised call is refused with 403, and that refusal is
                // followed by exactly one log-out request.
                Assert.Equal(403, Wait(done => device.CreateShareService().ReserveSpace(done, (code, message) => done(code))));
                Assert.Equal(1, userManager.LogOutRequests);
            }
        }

        /// <summary>
        /// Runs frames until the call reports through done, for at most about five seconds.
        /// </summary>
        private static object Wait(Action<Action<object>> call)
        {
            // The callback sets both locals, and because the callback runs during the frames that
            // RunFramesUntil drives, the loop sees them change.
            object result = null;
            var finished = false;
            call(value =>
            {
                result = value;
                finished = true;
            });
            // The loop waits at most 500 frames, so a call that never reports fails the test here
            // instead of returning null; with done(42), for example, the method returns 42.
            Assert.True(PlayerLoop.RunFramesUntil(() => finished, 500), "no answer in time");
            return result;
        }

        /// <summary>
        /// LoginViewModel.execute_Registration: the user id, or the error.
        /// </summary>
        private static object Register(IHCVApplication application, string email, ApplicationType type)
        {
            // Success (the id) and failure (the UserRegistrationError) both go through done, so
            // callers can compare the result with either one.
            return Wait(done => new AuthenticationService(application, NullLogger.Instance).RegisterUser(email, SecurityHelper.EncryptPasswordAsString(Password), type,
                id => done(id), error => done(error)));
        }

        /// <summary>
        /// LoginViewModel.execute_Login: the user's settings as stored on success, or the error.
        /// </summary>
        private static object LogIn(IHCVApplication application, string email, string password)
        {
            var encryptedPassword = SecurityHelper.EncryptPasswordAsString(password);
            var userSettings = new XMLUserSettings(application);
            // LoadUser picks up any settings saved earlier for this email, so a login on the same
            // application reuses the stored SessionId, and a new Guid is made only when none
            // exists.
            userSettings.LoadUser(email);
            if (userSettings.SessionId == null)
            {
                userSettings.SessionId = Guid.NewGuid().ToString();
            }
            userSettings.Email = email;
            userSettings.Password = encryptedPassword;
            // The coach flag comes from the ApplicationType that was just loaded, which is empty
            // when this email has never been stored.
            return Wait(done => new AuthenticationService(application, NullLogger.Instance).VerifyCredentials(email, encryptedPassword, userSettings.SessionId,
                UnityEngine.Application.platform, userSettings.ApplicationType == ApplicationType.Coach, response =>
                {
                    // Every account these tests use must be confirmed, and the assertion runs
                    // inside the callback.
                    Assert.True(response.AccountConfirmed);
                    userSettings.ApplicationType = response.AppVersion;
                    userSettings.UserId = response.UserId;
                    // Only the length of the plain password is kept, while Password holds the
                    // hash.
                    userSettings.PasswordLength = password.Length;
                    userSettings.LastUserVerification = DateTime.Now;
                    userSettings.Organisations = new List<MemberInOrganisation>(response.Organisations);
                    userSettings.ExpirationDate = response.ExpirationDate;
                    userSettings.GlobalSponsorImages = response.GlobalSponsorImages;
                    // The settings are saved before done is called, so code that reads the stored
                    // user after Wait returns finds it.
                    userSettings.Save();
                    done(userSettings);
                }, error => done(error)));
        }

        /// <summary>
        /// Counts the log-outs the authorisation asks for.
        /// </summary>
        private sealed class UserManager : IUserManager
        {
            /// <summary>
            /// Each RequestLogOut adds one, and only this class can change the count.
            /// </summary>
            public int LogOutRequests { get; private set; }

            /// <summary>
            /// Left empty because no test here counts log-ins.
            /// </summary>
            public void RequestLogIn(XMLUserSettings userData)
            {
            }

            public void RequestLogOut()
            {
                LogOutRequests++;
            }
        }

        /// <summary>
        /// A signed-in device: its own data folder and database, with the user's services wired as
        /// App.SetUpUser and the service registrations wire them.
        /// </summary>
        private sealed class Device : IDisposable
        {
            /// <summary>
            /// Each device owns its own TestDatabase, so two devices never share data locally.
            /// </summary>
            private readonly TestDatabase _database = new TestDatabase();

            public TestApplication Application { get; }
            public XMLUserSettings Settings { get; }
            public SqliteConnection Connection { get; }
            public AuthorizationService Authorization { get; }
            public SynchronizationService Sync { get; }
            public SceneRepository Scenes { get; }
            public RecievedFileRepository RecievedFiles { get; }
            public ShopService Shop { get; }

            public Device(string serverUrl, string email, IUserManager userManager = null)
            {
                Application = new TestApplication { ServerURL = serverUrl };
                // The constructor fails unless the login succeeds, because IsType throws when
                // LogIn returns an error.
                Settings = Assert.IsType<XMLUserSettings>(LogIn(Application, email, Password));
                // The connection Migrate returns stays open for the device's lifetime and is
                // closed first in Dispose.
                Connection = _database.Migrate();
                // Authorization resolves IUserSettings from a provider that holds only this
                // device's settings.
                Authorization = new AuthorizationService(Application, userManager, new ServiceCollection().AddSingleton<IUserSettings>(Settings).BuildServiceProvider());
                Sync = new SynchronizationService(NullLogger<SynchronizationService>.Instance, _database.ConnectionProvider,
                    new SyncServerConnector(Authorization, Settings, Application), new JsonSerializer(), _database.Migrator, new CallbackExecution());
                Scenes = new SceneRepository(Sync, Application, new SpielfeldModelSerializer());
                RecievedFiles = new RecievedFileRepository(Sync, Connection, Application);
                Shop = new ShopService(Authorization, Scenes, Application, NullLogger.Instance, Settings);
                // The async actions are registered after Shop exists, because the scene-file
                // download provider needs Shop and Scenes.
                Sync.RegisterAsyncAction(new SceneFileDownloadProvider(Shop, Scenes, Application));
                Sync.RegisterAsyncAction(new FileContentDownloadProvider(Authorization, Application));
                Sync.RegisterAsyncAction(new DeletedFileFromServerProvider(Application));
            }

            public ShareService CreateShareService()
            {
                // Each call builds a new ShareService over the device's services, with a
                // TagRepository on the same synchronization.
                return new ShareService(Authorization, Application, RecievedFiles, Scenes, new TagRepository(Sync), Settings,
                    new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****"));
            }

            /// <summary>
            /// A picture of the user's own, with its preview, as the board saves one.
            /// </summary>
            public Scene AddPicture(string name, byte[] picture)
            {
                // The scene is marked as the user's own files and owned by the logged-in user id.
                var scene = new Scene { Name = name, Type = SceneType.Picture, Flags = SceneFlags.MyFiles, OwnerId = Settings.UserId };
                Scenes.Add(scene);
                // Every call writes the picture to the same temporary path and then hands that
                // path to the repository.
                var path = Path.Combine(Application.TemporaryFolderPath, "picture.png");
                File.WriteAllBytes(path, picture);
                Scenes.AddPicture(scene, path);
                // The preview is always the single byte 9, whatever the picture is, so other
                // devices can check it.
                Scenes.AddPreview(scene, new byte[] { 9 });
                return scene;
            }

            public SynchronizationResults Synchronize()
            {
                // The synchronization's reported value is passed on through done and cast to
                // SynchronizationResults.
                return (SynchronizationResults)Wait(done => Sync.Synchronize(done, (step, data) => done(step)));
            }

            public void Dispose()
            {
                // The connection is closed before its database and the application are disposed.
                Connection.Dispose();
                _database.Dispose();
                Application.Dispose();
            }
        }
    }
}
