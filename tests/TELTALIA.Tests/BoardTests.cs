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
            storeNewDrillFromTheBoard(() => { }, (view, scenes, drill) =>
            {
                Assert.Equal(Noesis.Visibility.Visible, view.Content.Visibility);
                Assert.Equal(2, scenes.GetAnimation(drill).GoalListe.Count);
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, scenes.GetPreview(drill).Take(2));
            });
        }

        [Fact]
        public void ConePlacedAndLineDrawnWithThePointerAreSavedInTheDrillsModel()
        {
            storeNewDrillFromTheBoard(() =>
            {
                // A tap on the cone button, then a click on the ice; the line is dragged out.
                press("OC_OBJECT_cone");
                drag(700f, 400f, 700f, 400f, 1);
                press("OC_DRAWING_Line");
                drag(600f, 300f, 1300f, 300f, 40);
            }, (view, scenes, drill) =>
            {
                Spielfeld_DataModel model = scenes.GetAnimation(drill);
                Assert.Single(model.ConeListe);
                StraightLine_DataModel line = Assert.Single(model.LinieListe);
                Assert.True(line.EndX - line.StartX > 20f);
            });
        }

        [Fact]
        public void ObjectMovedByATapAndADragIsSavedAtItsNewPlace()
        {
            storeNewDrillFromTheBoard(() =>
            {
                // In the top view a pixel is 0.0429 m from the centre (960, 527): the cone goes
                // to (0, -5), then is dragged to (2, -8).
                press("OC_OBJECT_cone");
                drag(960f, 410f, 960f, 410f, 1);
                drag(960f, 410f, 1007f, 340f, 40);
            }, (view, scenes, drill) =>
            {
                Cone_DataModel cone = Assert.Single(scenes.GetAnimation(drill).ConeListe);
                Assert.Equal(2f, cone.StartX, 0);
                Assert.Equal(-8f, cone.StartZ, 0);
            });
        }

        [Fact]
        public void SkatingPathRecordedWithThePointerIsSavedAsThePlayersWaypoints()
        {
            storeNewDrillFromTheBoard(skateAPlayer, (view, scenes, drill) =>
            {
                Spieler_DataModel player = Assert.Single(scenes.GetAnimation(drill).SpielerListe);
                Assert.Equal(0f, player.SpielerWegpunkte[0].Position.z, 0);
                Assert.Equal(-5f, player.GetLetzterWegpunkt().Position.z, 0);
                Assert.True(player.GetLetzterWegpunkt().Timing > 0f);
            });
        }

        [Fact]
        public void EventIconDraggedLaterRetimesItsWaypoint()
        {
            storeNewDrillFromTheBoard(() =>
            {
                skateAPlayer();
                // The start icon lies at the left end of the timing bar at the bottom of the
                // screen; it is dragged a quarter along the bar.
                drag(235f, 61f, 600f, 61f, 40);
            }, (view, scenes, drill) =>
            {
                Spieler_DataModel player = Assert.Single(scenes.GetAnimation(drill).SpielerListe);
                Assert.True(player.SpielerWegpunkte[0].Timing > 0.1f);
            });
        }

        /// <summary>
        /// A player placed at (-10, 0); in record mode a tap selects it and a drag from it skates
        /// it to (-10, -5).
        /// </summary>
        private static void skateAPlayer()
        {
            press("OC_PLAYER_STURM");
            drag(727f, 527f, 727f, 527f, 1);
            press("MODE_RECORD_ACTION");
            drag(727f, 527f, 727f, 527f, 1);
            drag(727f, 527f, 727f, 410f, 40);
        }

        private static void press(string button)
        {
            GameObject.Find(button).GetComponent<GUI_TouchReceiver>().SendMessage_SELECT();
        }

        /// <summary>
        /// The left button pressed at one screen point, held there for some frames (a drag starts
        /// after 0.3 s), moved to another and released there.
        /// </summary>
        private static void drag(float x, float y, float toX, float toY, int holdFrames)
        {
            HostInput.MousePosition = new Vector3(x, y, 0f);
            HostInput.SetLeftButton(true);
            PlayerLoop.RunFramesUntil(() => false, holdFrames);
            HostInput.MousePosition = new Vector3(toX, toY, 0f);
            PlayerLoop.RunFramesUntil(() => false, 5);
            HostInput.SetLeftButton(false);
            PlayerLoop.RunFramesUntil(() => false, 5);
        }

        /// <summary>
        /// A new animation drill opened on the board from the editor, worked on there, closed and
        /// saved; the check gets the root view, the scenes and the stored drill.
        /// </summary>
        private static void storeNewDrillFromTheBoard(Action onTheBoard, Action<NoesisView, SceneRepository, Scene> check)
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
                    onTheBoard();
                    GameObject.Find("CRE_CLOSE").GetComponent<GUI_TouchReceiver>().SendMessage_SELECT();
                    Assert.True(PlayerLoop.RunFramesUntil(() => editor.Preview != null, 10));
                    editor.SaveCommand.Execute(null);
                    check(view, scenes, scenes.GetFiltered(new SceneFilter(), 7).Single());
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
