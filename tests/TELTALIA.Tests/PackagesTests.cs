/*
 * Drives PackageBrowserViewModel and PackageDetailsViewModel as the coach views do, with
 * navigation requests recorded into a list. The first test creates a package through the name
 * dialog, drops two scenes on it, opens its details through the recorded request, edits them, and
 * checks that leaving saves everything. The theory checks the package limit against the licence
 * state. With an expired licence, creating past the limit sends a request to the licence window
 * instead of opening the name dialog. The helpers build the browser and the user settings from a
 * licence length given in days.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALLANIX.Localization;
using GALLANIX.UI.UserControls;
using Microsoft.Extensions.Logging.Abstractions;
using Noesis;
using TELTALIA.DataAccess;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Helpers;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.ViewModels.Shared;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// Packages made in the package bar: PackageBrowserViewModel and PackageDetailsViewModel as the Coach views drive them.
    /// </summary>
    public class PackagesTests
    {
        /// <summary>
        /// One localizator is shared by the dialogs and view models of each test.
        /// </summary>
        private readonly Localizator _localizator = new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****");

        [Fact]
        public void CreatedPackageKeepsItsDroppedScenesEditedDetailsAndNewOrder()
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var scenes = new SceneRepository(syncService, application, new SpielfeldModelSerializer());
                var packages = new PackageRepository(syncService);
                var teams = new TeamRepository(syncService);
                var textInput = new TextInputDialog { Localizator = _localizator };
                var requests = new List<(string Name, object[] Args)>();
                // Thirty days of licence with a limit of zero packages still allows creation here,
                // because the licence is valid.
                var browser = createBrowser(application, packages, textInput, 30, 0);
                browser.NavigateTo((name, args) => requests.Add((name, args)));

                browser.CreatePackageCommand.Execute(null);
                ((TextBox)textInput.FindName("TextBox")).Text = "Monday";
                // LeftButton confirms the name typed into the text box, and that creates the
                // package.
                Assert.True(((Button)textInput.FindName("LeftButton")).PerformClick());
                var package = browser.Packages.Single();
                foreach (var name in new[] { "Warm up", "Passing" })
                {
                    var scene = new Scene { Name = name };
                    scenes.Add(scene);
                    // Each scene is first checked with CanExecuteAddScene and then added, as a
                    // drop onto the package does.
                    Assert.True(browser.CanExecuteAddScene(package, scene));
                    browser.ExecuteAddScene(package, scene);
                }

                // The command only records a "PackageDetails" request. Its arguments are what the
                // details view model is navigated with below.
                browser.ShowPackageOrGroupDetailsCommand.Execute(package);
                var details = new PackageDetailsViewModel(packages, teams, scenes, null, null, new PackageInCalendarRepository(syncService, teams, packages),
                    new TagRepository(syncService), null, null, null, null, null, createUserSettings(application, 30), application, null, null, null,
                    new SpielfeldModelSerializer(), NullLogger.Instance, _localizator, new SceneUtilities(_localizator), syncService, null, null, new EventLogger(Serilog.Core.Logger.None));
                // The details view model gets the recorded arguments, so it opens the package the
                // browser chose.
                details.NavigateTo((name, args) => requests.Add((name, args)), requests.Single(x => x.Name == "PackageDetails").Args);
                Assert.Equal(new[] { "Warm up", "Passing" }, details.ScenesInSelectedPackage.Select(x => x.Name));
                details.SelectedPackage.Description = "Skating day";
                // With no scene selected, moving down changes nothing.
                details.SelectedSceneInPackage = null;
                // Moving down with no selected scene must change nothing, so the order stays Warm
                // up, then Passing.
                details.MoveSceneDownCommand.Execute(null);
                details.SelectedSceneInPackage = details.ScenesInSelectedPackage[1];
                // Moving the second scene up puts Passing first.
                details.MoveSceneUpCommand.Execute(null);
                // The selection still holds Passing after the move, so it gets the 12 minutes.
                details.SelectedSceneInPackage.Minutes = 12;
                bool left = false;
                // Leaving the details saves the description, order and minutes, then calls back,
                // which sets left.
                details.NavigateFrom(() => left = true);

                Assert.True(left);
                Assert.Equal("Skating day", packages.GetById(package.Id).Description);
                var stored = packages.GetAllScenesInPackage(package).ToList();
                Assert.Equal(new[] { "Passing", "Warm up" }, stored.Select(x => x.Name));
                Assert.Equal(new[] { 12, 0 }, stored.Select(x => x.Minutes));
            }
        }

        /// <summary>
        /// With -1 days the licence has expired and the one stored package already meets the limit
        /// of 1, so creating is refused. With 30 days creating goes ahead.
        /// </summary>
        [Theory]
        [InlineData(-1, true)]
        [InlineData(30, false)]
        public void ExpiredCoachAtThePackageLimitIsSentToTheLicenceWindow(int coachLicenceDaysLeft, bool sentToLicence)
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var packages = new PackageRepository(database.CreateSynchronizationService());
                packages.Add(new Package { Name = "Monday" });
                var textInput = new TextInputDialog { Localizator = _localizator };
                var requests = new List<string>();
                var browser = createBrowser(application, packages, textInput, coachLicenceDaysLeft, 1);
                browser.NavigateTo((name, args) => requests.Add(name));

                browser.CreatePackageCommand.Execute(null);

                // The request name is compared exactly as the view model spells it.
                Assert.Equal(sentToLicence ? new[] { "PurchuaseCoachLicenseWindow" } : new string[0], requests);
                // When sent to the licence window, the name dialog is never shown and stays
                // Hidden.
                Assert.Equal(sentToLicence ? Visibility.Hidden : Visibility.Visible, textInput.Visibility);
            }
        }

        private PackageBrowserViewModel createBrowser(IHCVApplication application, IPackageRepository packages, TextInputDialog textInput, int coachLicenceDaysLeft, int maxPackages)
        {
            // Only the coach package limit is set in the configuration the browser reads.
            var configuration = new Configuration { CoachLimitedConfiguration = new CoachLimitedConfiguration { MaxNumberOfCreatedPackages = maxPackages } };
            return new PackageBrowserViewModel(packages, textInput, createUserSettings(application, coachLicenceDaysLeft), _localizator, configuration, null,
                new EventLogger(Serilog.Core.Logger.None));
        }

        private static XMLUserSettings createUserSettings(IHCVApplication application, int coachLicenceDaysLeft)
        {
            // A negative day count puts ExpirationDate in the past, which makes the licence
            // expired.
            return new XMLUserSettings(application) { ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(coachLicenceDaysLeft) };
        }
    }
}
