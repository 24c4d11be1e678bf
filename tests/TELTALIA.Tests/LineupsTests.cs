/*
 * Checks that an edit made in the lineups view reaches the database with no explicit save. The
 * test builds a team with two empty lines and one player, opens LineupsView on that team, and
 * edits the second line. It places the player as centre and checks the green colour button. The
 * stored lines then show the second line with that centre and colour, while the first stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using Noesis;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using TELTALIA.Views.Coach;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// A line of a team edited in the lineups view.
    /// </summary>
    public class LineupsTests
    {
        [Fact]
        public void PlayerPutOnALinePositionAndTheLineColourAreSavedWithTheTeam()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            {
                var syncService = database.CreateSynchronizationService();
                var teams = new TeamRepository(syncService);
                var team = new Team { Name = "U12" };
                teams.Add(team);
                var lines = new List<Line> { new Line(), new Line() };
                new LineRepository(syncService).Add(lines);
                teams.UpdateLinesInTeam(team, lines);
                var player = new Player { FirstName = "Ana", Number = 9 };
                new PlayerRepository(syncService).Add(player);
                teams.UpdatePlayersInTeam(team, new List<Player> { player });

                // The view is built on the view model and navigated to the team, which loads the
                // team's lines and players into the view model.
                var viewModel = new LineupsViewModel(teams);
                var view = new LineupsView(viewModel);
                view.NavigateTo((name, args) => { }, team);
                // Editing starts on the second line, so the first should stay untouched.
                viewModel.EditLineCommand.Execute(viewModel.Lines[1]);
                // As a drop of the dragged player on the centre position does.
                viewModel.EditedLine.Center = new Player { Id = viewModel.Players.Single().Id };
                ((RadioButton)view.FindName("GreenButton")).IsChecked = true;

                // Checking the colour button is the last step, and the lines are read back
                // straight from the repository. The saved values are expected without any save
                // call.
                var saved = teams.GetAllLinesInTeam(team).ToList();
                Assert.Equal("Ana", saved[1].Center.FirstName);
                Assert.Equal(LineColor.Green, saved[1].Color);
                Assert.True(saved[0].IsEmpty);
            }
        }
    }
}
