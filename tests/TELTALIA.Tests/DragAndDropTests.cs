/*
 * Drags in the app are driven through the host mouse. Each test first gives chosen view elements a
 * fixed `ScreenBox`, a rectangle of x, y, width and height in pixels from the top left. It then
 * feeds presses, moves and releases through `mouse`, which runs frames after each step. Finally it
 * checks what the repositories stored, or which overlays and popups are shown.
 */
using System.Drawing;
using System.Linq;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.ViewModels.Shared;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Drags in the app's views with the host's mouse, the elements laid out in boxes on the screen.
    /// </summary>
    public partial class ServerJobTests
    {
        [Fact]
        public void SceneDraggedOntoAPackageIsStoredInThatPackage()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn("drag.scene@club.test");
                // The scene is a picture, which is why the browser's picture filter is checked
                // below so that the scene shows up in the list.
                app.Get<ISceneRepository>().Add(new Scene { Name = "Breakout", Type = SceneType.Picture });
                var packages = app.Get<IPackageRepository>();
                var package = new Package { Name = "Powerplay", Type = PackageType.Single };
                packages.Add(package);
                Assert.True(app.Find<Button>(x => x.Name == "FilesMenu").PerformClick());
                ((FileBrowserViewModel)app.Find<Views.Coach.FileBrowserView>().DataContext).PictureChecked = true;
                Assert.True(app.Find<Button>(x => x.Name == "PackageButton").PerformClick());
                // The list reloads its scenes for the checked type.
                PlayerLoop.RunFramesUntil(() => false, 10);
                // The package list covers x 100–500 and y 100–800. The scene row covers x 700–1300
                // and y 200–260, so (900, 230) lies inside the row.
                app.Find<ItemsControl>(x => x.Name == "PackageList").ScreenBox = new RectangleF(100, 100, 400, 700);
                app.Find<ListBoxItem>(x => ((Scene)x.Content).Name == "Breakout").ScreenBox = new RectangleF(700, 200, 600, 60);

                // A press selects the row; a press on the selected row and a move start the drag,
                // but a move after that press was released does not.
                mouse(900, 230, true);
                mouse(900, 230, false);
                mouse(900, 230, true);
                mouse(900, 230, false);
                // This move comes after the second release, so no drag may start and the overlay
                // stays collapsed.
                mouse(920, 230, null);
                Assert.Equal(Visibility.Collapsed, ((UIElement)app.Find<Views.Coach.FileBrowserView>().FindName("Overlay")).Visibility);
                mouse(900, 230, true);
                // With the button held on the selected row, a 10-pixel move starts the drag.
                mouse(910, 230, null);
                // The package's presenter is placed at x 100–500 and y 200–260, so (300, 230)
                // falls on it and also inside the list.
                app.Find<ContentPresenter>(x => x.DataContext is Package shown && shown.Id == package.Id).ScreenBox = new RectangleF(100, 200, 400, 60);
                mouse(300, 230, null);
                mouse(300, 230, false);

                // The drop stored the scene in that package and in no other spot in it: `Single`
                // fails on zero or several scenes.
                Assert.Equal("Breakout", packages.GetAllScenesInPackage(package).Single().Name);
            }
        }

        [Fact]
        public void PlayerDraggedOntoALineupPositionIsStoredInTheLine()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn("drag.player@club.test");
                var teams = app.Get<ITeamRepository>();
                var team = new Team { Name = "U12" };
                teams.Add(team);
                var lines = new System.Collections.Generic.List<Line> { new Line() };
                app.Get<ILineRepository>().Add(lines);
                // One empty line is attached to the team, so the lineup editor has a line to open.
                teams.UpdateLinesInTeam(team, lines);
                var player = new Player { FirstName = "Ana", Number = 30 };
                app.Get<IPlayerRepository>().Add(player);
                // The player joins the team, which puts her in the roster that the lineup editor
                // lists.
                teams.UpdatePlayersInTeam(team, new System.Collections.Generic.List<Player> { player });
                Assert.True(app.Find<Button>(x => x.Name == "CoachCornerMenu").PerformClick());
                Assert.True(app.Find<RadioButton>(x => x.Name == "RosterButton").PerformClick());
                var roster = (RosterViewModel)app.Find<Views.Coach.RosterView>().DataContext;
                roster.SelectedTeam = roster.Teams.Single(x => x.Id == team.Id);
                roster.GoToLineupsCommand.Execute(null);
                var lineups = (LineupsViewModel)app.Find<Views.Coach.LineupsView>().DataContext;
                lineups.EditLineCommand.Execute(lineups.Lines[0]);
                // Ana's row covers x 100–500 and y 200–260. The goaltender placeholder covers x
                // 900–1100 and y 800–950, so (1000, 875) is its centre.
                app.Find<ListBoxItem>(x => ((Player)x.Content).FirstName == "Ana").ScreenBox = new RectangleF(100, 200, 400, 60);
                app.Find<Border>(x => x.Name == "GoaltenderPlaceholder").ScreenBox = new RectangleF(900, 800, 200, 150);

                // The press starts on Ana's row, two small moves begin the drag, and the release
                // happens over the placeholder.
                mouse(300, 230, true);
                mouse(310, 230, null);
                mouse(320, 230, null);
                mouse(1000, 875, null);
                mouse(1000, 875, false);

                Assert.Equal("Ana", teams.GetAllLinesInTeam(team).Single().Goaltender.FirstName);
            }
        }

        [Fact]
        public void PackageDroppedOnTheDayCanvasOpensTheLicenceWindowAndOneDroppedOutsideTheCalendarDoesNot()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn("drag.calendar@club.test");
                app.Get<IPackageRepository>().Add(new Package { Name = "Powerplay", Type = PackageType.Single });
                Assert.True(app.Find<Button>(x => x.Name == "CalendarMenu").PerformClick());
                var calendar = app.Find<Views.Coach.CalendarView>();
                ((FrameworkElement)calendar.FindName("Container")).ScreenBox = new RectangleF(600, 100, 1200, 900);
                ((FrameworkElement)calendar.FindName("DayCanvas")).ScreenBox = new RectangleF(1300, 100, 400, 800);
                var window = (ContentControl)app.View.Content.FindName("WindowContent");
                // The container spans x 600–1800 and y 100–1000, so (300, 1050) lies outside the
                // calendar. The day canvas spans x 1300–1700 and y 100–900, so (1500, 400) lies
                // inside it.
                foreach (var (x, y, opened) in new[] { (300f, 1050f, false), (1500f, 400f, true) })
                {
                    Assert.True(app.Find<Button>(b => b.Name == "PackageButton").PerformClick());
                    app.Find<ItemsControl>(b => b.Name == "PackageList").ScreenBox = new RectangleF(100, 100, 400, 700);
                    var dragIcon = app.Find<Border>(b => b.Name == "DragIcon" && b.IsVisible);
                    // The visible drag icon covers x 440–480 and y 200–240, so the press at (460,
                    // 220) hits its centre, inside the package list.
                    dragIcon.ScreenBox = new RectangleF(440, 200, 40, 40);

                    mouse(460, 220, true);
                    mouse(1000, 600, null);
                    mouse(x, y, null);
                    mouse(x, y, false);

                    // `RunFramesUntil` gives back whether the window appeared within 20 frames, so
                    // the drop outside the calendar passes only by timing out.
                    Assert.Equal(opened, PlayerLoop.RunFramesUntil(() => window.IsVisible && ((ContentControl)window.Content).Content is Views.Coach.PurchuaseCoachLicenseWindow, 20));
                }
            }
        }

        [Fact]
        public void PlannedPackageMovedOnTheDayCanvasBeforeThePackageBarWasOpenedShowsItsTimeAndOpensTheLicenceWindow()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn("move.planned@club.test");
                var package = new Package { Name = "Powerplay", Type = PackageType.Single };
                app.Get<IPackageRepository>().Add(package);
                Assert.True(app.Find<Button>(x => x.Name == "CalendarMenu").PerformClick());
                var calendar = app.Find<Views.Coach.CalendarView>();
                // The package is planned for today at 18:00 for the team selected in the calendar.
                app.Get<IPackageInCalendarRepository>().AddFromExistingPackage(package, System.DateTime.Today.AddHours(18), ((CalendarViewModel)calendar.DataContext).SelectedTeam);
                // The calendar is left and opened again, and the package bar is never opened
                // before the planned package is moved.
                Assert.True(app.Find<Button>(x => x.Name == "FilesMenu").PerformClick());
                Assert.True(app.Find<Button>(x => x.Name == "CalendarMenu").PerformClick());
                ((FrameworkElement)calendar.FindName("Container")).ScreenBox = new RectangleF(600, 100, 1200, 900);
                ((FrameworkElement)calendar.FindName("DayCanvas")).ScreenBox = new RectangleF(1300, 100, 400, 800);
                var dayPackages = calendar.FindName("DayPackages");
                // The planned entry is the button whose grandparent is the day's package list.
                var planned = app.Find<Button>(x => x.DataContext is PackageInCalendar && VisualTreeHelper.GetParent(VisualTreeHelper.GetParent(x)) == dayPackages);
                // The entry covers x 1350–1650 and y 500–560, so (1500, 530) is its middle.
                planned.ScreenBox = new RectangleF(1350, 500, 300, 60);
                var window = (ContentControl)app.View.Content.FindName("WindowContent");
                var marker = (FrameworkElement)calendar.FindName("PositionStoper");

                mouse(1500, 530, true);
                mouse(1505, 530, null);
                mouse(1515, 530, null);
                mouse(1500, 400, null);
                // While the entry is dragged, the time shown follows the pointer's height on the
                // day canvas and no longer the planned 18:00.
                Assert.Equal("14:00", ((TextBlock)calendar.FindName("TimeText")).Text);
                Assert.Equal(Visibility.Visible, marker.Visibility);
                mouse(1500, 400, false);

                // Dropping on the canvas opens the licence window and hides the position marker,
                // while the planned entry's container stays visible.
                Assert.True(PlayerLoop.RunFramesUntil(() => window.IsVisible && ((ContentControl)window.Content).Content is Views.Coach.PurchuaseCoachLicenseWindow, 20));
                Assert.Equal(Visibility.Collapsed, marker.Visibility);
                Assert.Equal(Visibility.Visible, ((FrameworkElement)VisualTreeHelper.GetParent(planned)).Visibility);
            }
        }

        [Fact]
        public void HelpToggleShowsTheHelpButtonOverAVisibleTargetOnly()
        {
            using (var app = new PlayerSession(_server, false))
            {
                app.LogIn("help.toggle@club.test");
                var files = app.Find<Button>(x => x.Name == "FilesMenu");
                var help = app.Find<ToggleButton>(x => x.Name == "HelpMenu");
                var button = (Popup)app.Find<GALLANIX.UI.UserControls.HelpButton>().FindName("Popup");
                // The files button sits on screen at x 100–300 and y 20–80, so turning help on
                // opens the help popup over it.
                files.ScreenBox = new RectangleF(100, 20, 200, 60);

                help.IsChecked = true;
                Assert.True(button.IsOpen);
                help.IsChecked = false;
                Assert.False(button.IsOpen);

                // At x 2000 the target counts as not visible, so turning help on leaves the popup
                // shut.
                files.ScreenBox = new RectangleF(2000, 20, 200, 60);
                help.IsChecked = true;
                Assert.False(button.IsOpen);
            }
        }

        /// <summary>
        /// Moves the mouse to a screen point (pixels from the top left), then presses or releases its
        /// button when one is given, and lets the frames pass in which the view sees it.
        /// </summary>
        private static void mouse(float x, float y, bool? down)
        {
            // Host input measures y from the bottom, so the top-left pixel y is flipped against
            // the screen height. One frame lets the view see the move before the button changes.
            HostInput.MousePosition = new UnityEngine.Vector3(x, UnityEngine.Screen.height - y, 0f);
            PlayerLoop.RunFrame();
            if (down != null)
            {
                // A press or release gets two frames of its own before the next call moves the
                // mouse again.
                HostInput.SetLeftButton(down.Value);
                PlayerLoop.RunFrame();
                PlayerLoop.RunFrame();
            }
        }
    }
}
