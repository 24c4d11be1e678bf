/*
 * Works with PackageRepository and PackageInCalendarRepository directly on a migrated test
 * database. One test reorders a package's scenes, changes their minutes and reads them back from
 * storage. The other puts a package on the calendar for a team. It checks that the planned package
 * is a copy with its own scenes and team, kept out of the top packages, and counted in that day's
 * statistics.
 */
using System;
using System.Linq;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Helpers;
using TELTALIA.Models;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Packages built and planned as PackageBrowserViewModel, PackageDetailsViewModel and CalendarViewModel do it.
    /// </summary>
    public class PackageRepositoryTests
    {
        [Fact]
        public void ScenesAddedToAPackageKeepTheirNewOrderAndMinutes()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var packages = new PackageRepository(syncService);
                var package = new Package { Name = "Monday" };
                packages.Add(package);
                foreach (var name in new[] { "Warm up", "Passing" })
                {
                    var scene = new Scene { Name = name };
                    scenes.Add(scene);
                    // Each pass adds the scene to the package's current list and stores the whole
                    // list, so the order becomes Warm up, then Passing.
                    packages.UpdateSceneInPackage(package, PackageHelper.AddSceneToPackage(scene, package, packages.GetAllScenesInPackage(package)));
                }

                // Move the second scene up, renumber from 1, change its minutes and save.
                var inPackage = packages.GetAllScenesInPackage(package).Reverse().ToList();
                // Reversing puts Passing first. Renumbering gives it Order 1 and Warm up Order 2.
                for (int i = 0; i < inPackage.Count; i++)
                {
                    inPackage[i].Order = i + 1;
                }
                // Index 0 is now Passing, so it gets the 15 minutes.
                inPackage[0].Minutes = 15;
                packages.UpdateSceneInPackage(package, inPackage);

                // The package is reloaded by Id, so order and minutes come from storage, not from
                // the objects edited above.
                var stored = packages.GetAllScenesInPackage(packages.GetById(package.Id)).ToList();
                Assert.Equal(new[] { "Passing", "Warm up" }, stored.Select(x => x.Name));
                Assert.Equal(new[] { 15, 0 }, stored.Select(x => x.Minutes));
                // The package created here is the only one listed as a top package.
                Assert.Equal(new[] { package.Id }, packages.GetTopPackages().Select(x => x.Id));
            }
        }

        [Fact]
        public void PackagePutOnTheCalendarIsACopyWithItsOwnTeamUnderTheOriginalTeam()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var packages = new PackageRepository(syncService);
                var teams = new TeamRepository(syncService);
                // The calendar repository is given the team and package repositories because it
                // creates team and package rows of its own.
                var calendar = new PackageInCalendarRepository(syncService, teams, packages);
                var team = new Team { Name = "U12" };
                teams.Add(team);
                var package = new Package { Name = "Monday" };
                packages.Add(package);
                // Technics 4 is the value the day's statistics are expected to add up at the end.
                var scene = new Scene { Name = "Passing", Technics = 4 };
                scenes.Add(scene);
                packages.UpdateSceneInPackage(package, PackageHelper.AddSceneToPackage(scene, package, packages.GetAllScenesInPackage(package)));

                var date = new DateTime(2024, 5, 6, 17, 15, 0);
                // AddFromExistingPackage returns the package it created for the calendar date.
                var created = calendar.AddFromExistingPackage(package, date, team);

                // The query covers the whole day of the date, from midnight to the next midnight.
                var planned = calendar.GetBetwen(date.Date, date.Date.AddDays(1), team).Single();
                Assert.Equal(created.Id, planned.Id);
                // The planned package has a new Id, so it is a copy and not the original.
                Assert.NotEqual(package.Id, planned.Id);
                Assert.Equal(date, planned.Date);
                Assert.Equal(team.Id, planned.OriginalteamId);
                // The copy points back to the original team through OriginalteamId but carries a
                // different TeamId of its own.
                Assert.NotEqual(team.Id, planned.TeamId);
                Assert.Equal(new[] { "Passing" }, packages.GetAllScenesInPackage(planned).Select(x => x.Name));
                // The original package still holds only its one scene, so the copy's scenes are
                // separate rows.
                Assert.Single(packages.GetAllScenesInPackage(package));
                // The calendar copy stays out of the top packages.
                Assert.DoesNotContain(packages.GetTopPackages(), x => x.Id == planned.Id);
                // GetAll returns only the original team under this name.
                Assert.Equal(new[] { team.Id }, teams.GetAll().Where(x => x.Name == "U12").Select(x => x.Id));
                // The day's statistics sum the planned scenes, so the single scene's Technics
                // value 4 comes back.
                Assert.Equal(4, new AttributesStatisticsRepository(syncService).GetStatisticsForDay(date, team).Technics);
            }
        }
    }
}
