/*
 * Drives CalendarViewModel with real repositories on a migrated test database and records each
 * navigation request instead of opening windows. With a valid licence, a package is planned on the
 * selected day at 19:00 and a note is saved through EditNoteViewModel. The month is then paged
 * forward and back, so both are read again. With an expired licence, both actions ask for the
 * licence purchase window and nothing is planned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GALLANIX.Localization;
using TELTALIA.DataAccess.Repositories;
using TELTALIA.Logging;
using TELTALIA.Models;
using TELTALIA.ViewModels.Coach;
using Xunit;

namespace TELTALIA.Tests
{
    /// <summary>
    /// A team's calendar: packages planned on days and notes, as CalendarView drives it.
    /// </summary>
    public class CalendarTests
    {
        /// <summary>
        /// The days shift ExpirationDate from now: 30 days ahead gives a valid licence, while -1
        /// makes it one that ran out a day ago.
        /// </summary>
        [Theory]
        [InlineData(30, true)]
        [InlineData(-1, false)]
        public void PackagePlannedOnADayAndANoteAppearInThatDayForACoachWithALicence(int licenceDaysLeft, bool planned)
        {
            using (var database = new TestDatabase())
            using (database.Migrate())
            using (var application = new TestApplication())
            {
                var syncService = database.CreateSynchronizationService();
                var teams = new TeamRepository(syncService);
                var packages = new PackageRepository(syncService);
                var notes = new NoteRepository(syncService);
                teams.Add(new Team { Name = "U12" });
                var package = new Package { Name = "Monday" };
                packages.Add(package);
                var userSettings = new XMLUserSettings(application) { ApplicationType = ApplicationType.Coach, ExpirationDate = DateTime.Now.AddDays(licenceDaysLeft) };
                var viewModel = new CalendarViewModel(teams, new PackageInCalendarRepository(syncService, teams, packages), packages, notes,
                    new AttributesStatisticsRepository(syncService), userSettings, new Localizator("Localization/KeyTranslations", "Localization/TextTranslations", "****"), new EventLogger(Serilog.Core.Logger.None), syncService);
                // Each request is kept with its name and arguments in call order, for the
                // assertions below.
                var requests = new List<(string Name, object[] Args)>();
                viewModel.NavigateTo((name, args) => requests.Add((name, args)));
                var today = viewModel.SelectedCalendarDay.Date;

                // AddPackage reports whether the package was planned, which the licence decides.
                Assert.Equal(planned, viewModel.AddPackage(package, today.AddHours(19)));
                viewModel.AddNoteCommand.Execute(null);
                if (!planned)
                {
                    // The package and the note each produce one purchase request, so both actions
                    // are refused in the same way.
                    Assert.Equal(new[] { "PurchuaseCoachLicenseWindow", "PurchuaseCoachLicenseWindow" }, requests.Select(x => x.Name));
                    Assert.Empty(viewModel.CurrentCalendarDay.Packages);
                    return;
                }
                // The note window (EditNoteWindow) saves the new note and closes.
                Assert.Equal("EditCalendarEvent", requests.Single().Name);
                var editNote = new EditNoteViewModel(notes);
                // The editor gets the arguments of the EditCalendarEvent request, as the note
                // window would.
                editNote.NavigateTo((name, args) => requests.Add((name, args)), requests.Single().Args);
                editNote.Note.Title = "Ice booked";
                editNote.SaveCommand.Execute(null);
                // Saving the note ends with a navigation request named AnyView.
                Assert.Equal("AnyView", requests.Last().Name);

                // Paging away and back reads the month again from the database. A note added two
                // months on is for the day the calendar still shows.
                viewModel.NextCommand.Execute(null);
                viewModel.NextCommand.Execute(null);
                viewModel.AddNoteCommand.Execute(null);
                // After paging two months on, the new note still takes the selected day's date,
                // not a day in the month shown.
                Assert.Equal(today, ((Note)requests.Last().Args[0]).Date);
                viewModel.PreviousCommand.Execute(null);
                viewModel.PreviousCommand.Execute(null);
                var day = viewModel.CalendarDays.Single(x => x.Date == today);
                // The reloaded package keeps the 19:00 time it was planned at.
                Assert.Equal(today.AddHours(19), day.Packages.Single(x => x.Name == "Monday").Date);
                Assert.Equal("Ice booked", day.Notes.Single().Title);
                // The note shows both in the day grid and in CurrentCalendarDay after the month is
                // read again.
                Assert.Equal("Ice booked", viewModel.CurrentCalendarDay.Notes.Single().Title);
            }
        }
    }
}
