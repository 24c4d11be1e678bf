/*
 * Drives RosterViewModel directly over a migrated test database, with a TextInputDialog for team
 * names and a navigation callback that records each window requested. createRoster builds the view
 * model with a given licence length, a limit of one created team and a server URL on loopback. One
 * test creates a team through the dialog and adds a player through EditPlayerViewModel. The other
 * shows that an expired coach at the team limit is sent to the licence window instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using UnityStub;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Teams and players of the coach's roster, offline: the server the player statuses are checked
    /// against is not there.
    /// </summary>
    public class RosterTests
    {
        /// <summary>
        /// Runs once before the first test. Later asynchronous roster updates are waited for by
        /// running PlayerLoop frames, which need this scheduler object in the scene.
        /// </summary>
        static RosterTests()
        {
            new UnityEngine.GameObject("MainThreadTaskScheduler").AddComponent<MainThreadTaskScheduler>();
        }

        [Fact]
        public void TeamCreatedWithTwelveLinesAndAPlayerAddedToItAreInTheRoster()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var teams = new TeamRepository(syncService);
                var players = new PlayerRepository(syncService);
                var nameDialog = new TextInputDialog();
                var requests = new List<(string Name, object[] Args)>();
                // Thirty days left: the licence is still valid, so the team limit does not stop
                // the new team.
                var roster = createRoster(syncService, teams, players, application, 30, nameDialog);
                // Each navigation request is recorded with its arguments for the edit view model
                // below.
                roster.NavigateTo((name, args) => requests.Add((name, args)));

                // The command shows the name dialog; typing into its TextBox and clicking
                // LeftButton confirms the name.
                roster.CreateNewTeamCommand.Execute(null);
                ((TextBox)nameDialog.FindName("TextBox")).Text = "U12";
                ((Button)nameDialog.FindName("LeftButton")).PerformClick();
                Assert.Equal("U12", roster.SelectedTeam.Name);
                // A newly created team is stored with twelve lines.
                Assert.Equal(12, teams.GetAllLinesInTeam(roster.SelectedTeam).Count());

                // The player window (EditPlayerWindow) saves the new player into the selected team.
                roster.CreateNewPlayerCommand.Execute(null);
                // Creating a player only asks for the EditPlayer window. Its arguments, handed to
                // EditPlayerViewModel, make the save go into the selected team.
                Assert.Equal("EditPlayer", requests.Last().Name);
                var editPlayer = new EditPlayerViewModel(players, teams);
                editPlayer.NavigateTo((name, args) => requests.Add((name, args)), requests.Last().Args);
                editPlayer.Player.FirstName = "Ana";
                editPlayer.Player.Email = "ana@club.example";
                editPlayer.SaveCommand.Execute(null);
                Assert.Equal("AnyView", requests.Last().Name);

                // The players list fills asynchronously; up to 100 frames are run until it does.
                Assert.True(PlayerLoop.RunFramesUntil(() => roster.Players.Any(), 100));
                // Refreshing the teams keeps U12 selected.
                roster.RefreshTeamsCommand.Execute(null);
                Assert.Equal("U12", roster.SelectedTeam.Name);
                Assert.Equal("Ana", roster.Players.Single().FirstName);
                // With no server reachable, the stored player's status stays None.
                Assert.Equal(UserStatus.None, players.GetAll().Single().UserStatus);
            }
        }

        [Fact]
        public void ExpiredCoachAtTheTeamLimitGetsTheLicenceWindowInsteadOfANewTeam()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var teams = new TeamRepository(syncService);
                var nameDialog = new TextInputDialog();
                var requests = new List<string>();
                // Minus one day: the licence has expired, and with the one migrated team the limit
                // of one is reached.
                var roster = createRoster(syncService, teams, new PlayerRepository(syncService), application, -1, nameDialog);
                roster.NavigateTo((name, args) => requests.Add(name));
                // The migrated database holds one team.
                Assert.Single(roster.Teams);

                roster.CreateNewTeamCommand.Execute(null);

                // The licence window is the only navigation request; the name dialog is never
                // shown and no team is added.
                Assert.Equal(new[] { "PurchuaseCoachLicenseWindow" }, requests);
                Assert.NotEqual(Visibility.Visible, nameDialog.Visibility);
                Assert.Single(teams.GetAll());
            }
        }

        private static RosterViewModel createRoster(SqliteExtensions.Synchronization.SynchronizationService syncService, TeamRepository teams, PlayerRepository players,
            TestApplication application, int licenceDaysLeft, TextInputDialog nameDialog)
        {
            // A loopback address where no server is running, so the status checks fail.
            application.ServerURL = "http://127.0.0.1:9";
            var localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");
            nameDialog.Localizator = localizator;
            // The expiry is counted from now by licenceDaysLeft; a negative value gives a date in
            // the past.
            var userSettings = new XMLUserSettings(application) { ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(licenceDaysLeft) };
            // A limit of one team, which the migrated database's single team already reaches.
            var configuration = new Configuration { CoachLimitedConfiguration = new CoachLimitedConfiguration { MaxNumberOfCreatedTeams = 1 } };
            return new RosterViewModel(teams, players, new LineRepository(syncService),
                new UtilityService(new AuthorizationService(application, "coach@club.example", "secret"), application), userSettings,
                new DialogBox(), nameDialog, new WarningDialog(), localizator, configuration, new EventLogger(Serilog.Core.Logger.None), syncService);
        }
    }
}
