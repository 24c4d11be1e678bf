using System;
using System.Linq;
using GALLANIX.Localization;
using Microsoft.Extensions.Logging.Abstractions;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using UnityEngine;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// The 3D board in the scene the Player builds, opened from the scene editor.
    /// </summary>
    [Collection("TELTALIA_DATA_PATH")]
    public class BoardTests
    {
        [Fact]
        public void NewDrillOpenedOnTheBoardAndClosedIsStoredWithItsModelAndThumbnail()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                string previousData = Environment.GetEnvironmentVariable("TELTALIA_DATA_PATH");
                Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", application.AppDataFolder);
                try
                {
                    // The scene starts empty, as the Player's does: board scripts that other tests
                    // made on objects of their own would stand in for the scene's.
                    PlayerLoop.Quit();
                    Program.buildCreator(false);
                    var view = new GameObject("Root").AddComponent<NoesisView>();
                    view.XamlPath = "Assets/Manager/Views/Root.xaml";
                    view.LoadXaml();
                    PlayerLoop.RunFrame();
                    var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
                    var syncService = database.CreateSynchronizationService();
                    var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                    var userSettings = new XMLUserSettings(application) { UserId = 7, ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(30) };
                    var board = new CreatorPresenter(view, CreatorControl.Instance, userSettings, localizator, application,
                        new SynchronizedUserSettings(syncService, application), new Sponsors(application, NullLogger.Instance, userSettings));
                    object[] arguments = null;
                    var createNewFile = new CreateNewFileViewModel(localizator, scenes, new Configuration(), userSettings);
                    createNewFile.NavigateTo((name, args) => arguments = args);
                    createNewFile.CreateNewAnimationCommand.Execute(null);
                    var editor = new EditFileViewModel(scenes, new LevelRepository(syncService), new TagRepository(syncService), userSettings, board, null,
                        null, null, null, null, localizator, application, new EventLogger(Serilog.Core.Logger.None));
                    editor.NavigateTo((name, args) => { }, arguments);

                    editor.OpenPreviewCommand.Execute(null);
                    GameObject.Find("CRE_CLOSE").GetComponent<GUI_TouchReceiver>().SendMessage_SELECT();
                    Assert.True(PlayerLoop.RunFramesUntil(() => editor.Preview != null, 10));
                    Assert.Equal(Noesis.Visibility.Visible, view.Content.Visibility);
                    editor.SaveCommand.Execute(null);

                    var drill = scenes.GetFiltered(new SceneFilter(), 7).Single();
                    Assert.Equal(2, scenes.GetAnimation(drill).GoalListe.Count);
                    Assert.Equal(new byte[] { 0xFF, 0xD8 }, scenes.GetPreview(drill).Take(2));
                }
                finally
                {
                    PlayerLoop.Quit();
                    Environment.SetEnvironmentVariable("TELTALIA_DATA_PATH", previousData);
                }
            }
        }
    }
}
