/*
 * These tests drive the coach's scene library through its view models, and through its views where
 * visibility is checked. Each test builds its own migrated database, application folder and
 * synchronization service, then chains navigation. CreateNewFileViewModel asks for the editor,
 * EditFileViewModel saves and returns to the browser, and FileBrowserViewModel lists, duplicates,
 * edits and deletes scenes. Every navigation request goes through a callback that records it, so
 * the tests assert where the user is sent rather than opening views. Browser list refreshes run on
 * the main-thread scheduler, so the tests pump player-loop frames until the list reaches the
 * expected count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Noesis;
using Path = System.IO.Path;
using SqliteExtensions.Synchronization;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.Utilities;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels.Shared;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The coach's scene library ("Files"), as FileBrowserView, CreateNewFileView and EditFileView
    /// drive their view models.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class SceneLibraryTests
    {
        /// <summary>
        /// Shared by every test and by createBrowser, which is static and so cannot use an instance
        /// field.
        /// </summary>
        private static readonly Localizator _localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
        /// <summary>
        /// Comes from the collection fixture; of these tests only the mobile one, through
        /// PlayerSession, talks to the server.
        /// </summary>
        private readonly ServerFixture _server;

        /// <summary>
        /// Each test queues its list refreshes on a scheduler of its own, so that a refresh left
        /// over from another test's closed database cannot hold up the queue.
        /// </summary>
        public SceneLibraryTests(ServerFixture server)
        {
            _server = server;
            // xUnit creates a new instance of this class for each test, so this runs once before
            // every test.
            new UnityEngine.GameObject("MainThreadTaskScheduler").AddComponent<MainThreadTaskScheduler>();
        }

        [Fact]
        public void PictureSavedInTheEditorIsFoundDuplicatedAndDeleted()
        {
            // Disposal runs in reverse order, so the connection is closed before
            // TestDatabase.Dispose clears the pools and deletes the database file.
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var userSettings = new XMLUserSettings(application) { UserId = 7, ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(30) };
                // Records every navigation request in order; later steps read the last request, or
                // the only one, to see where a command sent the user.
                var requests = new List<(string Name, object[] Args)>();
                Action<string, object[]> navigate = (name, args) => requests.Add((name, args));

                // A new picture, its file opened in the app's file dialog, named and saved.
                var createNewFile = new CreateNewFileViewModel(_localizator, scenes, new Configuration(), userSettings);
                // The navigation callback must be in place before the command runs, or the request
                // to open the editor is not recorded.
                createNewFile.NavigateTo(navigate);
                createNewFile.CreateNewPictureCommand.Execute(null);
                // The test keeps the dialog so that it can answer it itself, as a user picking a
                // file would.
                var fileDialog = new OpenFileDialog();
                var editor = new EditFileViewModel(scenes, new LevelRepository(syncService), new TagRepository(syncService), userSettings, null, null,
                    new ImagePicker(fileDialog), null, new DialogBox(), new WarningDialog(), _localizator, application, new EventLogger(Serilog.Core.Logger.None));
                var view = new TELTALIA.Views.Coach.EditFileView(editor, _localizator, null, null, null);
                // Single() fails unless creating the picture produced exactly one request; its
                // arguments tell the editor what kind of scene to create.
                editor.NavigateTo(navigate, requests.Single().Args);
                Assert.Equal(Visibility.Visible, ((FrameworkElement)view.FindName("ImportPictureButtonsContainer")).Visibility);
                Assert.Equal(Visibility.Collapsed, ((FrameworkElement)view.FindName("ImportVideoButtonsContainer")).Visibility);
                editor.ImportImageFromGalleryCommand.Execute(null);
                // Answers the dialog opened by the import command with a freshly written JPEG,
                // after which the preview is expected to be shown.
                fileDialog.OpenFile(writeJpg(application));
                Assert.Equal(Visibility.Visible, ((FrameworkElement)view.FindName("ScenePreview")).Visibility);
                editor.Scene.Name = "Breakout 2-1";
                // Checked before Execute, as a bound button would check it, so a disabled save
                // fails here rather than later.
                Assert.True(editor.SaveCommand.CanExecute(null));
                editor.SaveCommand.Execute(null);
                // Saving is expected to send the user back to the library.
                Assert.Equal("FileBrowserView", requests.Last().Name);

                var deleteDialog = new DialogBox();
                // The test keeps this dialog so that it can confirm the delete prompts itself.
                var browser = createBrowser(syncService, connection, scenes, userSettings, application, deleteDialog);
                browser.NavigateTo(navigate);
                browser.PictureChecked = true;
                // The lower-case pattern must still match the saved name, so the search is
                // expected to ignore case.
                browser.SearchPattern = "breakout";
                // The refresh is queued on the main-thread scheduler, so frames are pumped until
                // the saved picture shows up.
                Assert.True(PlayerLoop.RunFramesUntil(() => browser.Scenes.Count == 1, 100));
                browser.SelectedScene = browser.Scenes.Single();
                Assert.True(browser.DuplicateSceneCommand.CanExecute(null));
                browser.DuplicateSceneCommand.Execute(null);
                // Duplicating is expected to select the new copy; the delete steps below act on
                // that selection.
                var copy = browser.SelectedScene;
                // With an empty filter for user 7, the original and its copy make two pictures.
                Assert.Equal(2, scenes.GetFiltered(new SceneFilter(), 7).Count(x => x.Type == SceneType.Picture));
                // The copy must point to a picture file of its own that exists on disk.
                Assert.True(File.Exists(scenes.GetPicture(copy)));

                // A scene only on this device is removed; one the server knows is hidden, to be synchronised.
                browser.DeleteSceneCommand.Execute(null);
                // The left button is the one that confirms; PerformClick must report a click.
                Assert.True(((Button)deleteDialog.FindName("LeftButton")).PerformClick());
                // The copy exists only locally, so deleting it removes its row.
                Assert.Null(scenes.GetById(copy.Id));
                // Giving the scene still selected server id 41 makes it look known to the server
                // before it is deleted.
                scenes.ReplaceId(browser.SelectedScene, 41);
                browser.DeleteSceneCommand.Execute(null);
                Assert.True(((Button)deleteDialog.FindName("LeftButton")).PerformClick());
                // A scene the server knows stays in the table, hidden, so the deletion can be
                // synchronised.
                Assert.True(scenes.GetByUid(41).IsHidden);
                // The hidden scene drops out of the list on the next refresh.
                Assert.True(PlayerLoop.RunFramesUntil(() => browser.Scenes.Count == 0, 100));
            }
        }

        [Fact]
        public void MobileFilesShowTheListAndTheOnboardingTextWhileNoSceneIsSelected()
        {
            using (var session = new PlayerSession(_server, true))
            {
                session.LogIn("mobile.files@club.test");
                ((RadioButton)((FrameworkElement)session.Main.Child).FindName("FileBrowserButton")).IsChecked = true;
                var files = session.Find<Views.Mobile.FileBrowserView>();
                // Reads the visibility of a named element of the mobile files view.
                Func<string, Visibility> visibility = name => ((UIElement)files.FindName(name)).Visibility;

                Assert.Equal(Visibility.Visible, visibility("OnBoardingText"));
                ((FileBrowserViewModel)files.DataContext).SelectedScene = null;
                Assert.Equal(Visibility.Visible, visibility("SceneList"));
                Assert.Equal(Visibility.Collapsed, visibility("SceneDetailsContainer"));
            }
        }

        /// <summary>
        /// With -1 days the licence has expired and with 30 it is valid; both actions below must
        /// open the same window.
        /// </summary>
        [Theory]
        [InlineData(-1, "PurchuaseCoachLicenseWindow")]
        [InlineData(30, "EditFileView")]
        public void ExpiredCoachGetsTheLicenceWindowForAPurchasedSceneAndPastTheDrillLimit(int licenceDaysLeft, string opened)
        {
            using (var database = new TestDatabase())
            using (var connection = database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var userSettings = new XMLUserSettings(application) { UserId = 7, ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(licenceDaysLeft) };
                var purchased = new Scene { Name = "Store drill", Type = SceneType.Picture, Flags = SceneFlags.Purchased };
                scenes.Add(purchased);
                // The picture is copied to the temporary folder before the repository adds it, and
                // the preview gets a second, separate JPEG.
                scenes.AddPicture(purchased, new FileUtilities(application).CopyToTmpFolder(writeJpg(application)));
                scenes.AddPreview(purchased, File.ReadAllBytes(writeJpg(application)));
                // With MaxNumberOfCreatedDrills set to 1 further down, this own drill puts the
                // coach at the drill limit.
                scenes.Add(new Scene { Name = "Own drill", Flags = SceneFlags.MyFiles });
                var requests = new List<string>();

                var browser = createBrowser(syncService, connection, scenes, userSettings, application, new DialogBox());
                browser.NavigateTo((name, args) => requests.Add(name));
                // Only the purchased picture is expected to pass the picture filter.
                browser.PictureChecked = true;
                Assert.True(PlayerLoop.RunFramesUntil(() => browser.Scenes.Count == 1, 100));
                browser.SelectedScene = browser.Scenes.Single();
                Assert.True(browser.EditSceneCommand.CanExecute(null));
                browser.EditSceneCommand.Execute(null);
                var configuration = new Configuration { CoachLimitedConfiguration = new CoachLimitedConfiguration { MaxNumberOfCreatedDrills = 1 } };
                var createNewFile = new CreateNewFileViewModel(_localizator, scenes, configuration, userSettings);
                createNewFile.NavigateTo((name, args) => requests.Add(name));
                createNewFile.CreateNewAnimationCommand.Execute(null);

                // Expects exactly two requests: one for editing the purchased scene, then one for
                // creating a new animation.
                Assert.Equal(new[] { opened, opened }, requests);
            }
        }

        /// <summary>
        /// Writes an 8 by 8 texture encoded as JPEG under a new GUID name, so repeated calls never
        /// overwrite each other's files.
        /// </summary>
        private static string writeJpg(TestApplication application)
        {
            var path = Path.Combine(application.AppDataFolder, Guid.NewGuid() + ".jpg");
            File.WriteAllBytes(path, UnityEngine.ImageConversion.EncodeToJPG(new UnityEngine.Texture2D(8, 8)));
            return path;
        }

        /// <summary>
        /// Builds the browser over the test's own sync service and connection, so it lists what the
        /// test added through the same repositories.
        /// </summary>
        private static FileBrowserViewModel createBrowser(SynchronizationService syncService, Microsoft.Data.Sqlite.SqliteConnection connection, SceneRepository scenes,
            XMLUserSettings userSettings, TestApplication application, DialogBox dialog)
        {
            // The same package repository is handed to the article repository and to the browser.
            var packages = new PackageRepository(syncService);
            return new FileBrowserViewModel(scenes, new LevelRepository(syncService), new TagRepository(syncService), packages, new ArticleRepository(syncService, packages),
                null, userSettings, application, null, null, dialog, new WarningDialog(), null, new FileUtilities(application), _localizator,
                new SceneUtilities(_localizator), null, null, new ShareHelper(userSettings, new Configuration()), syncService, connection, new EventLogger(Serilog.Core.Logger.None));
        }
    }
}
