/*
 * Runs a five-week coach calendar for one selected team. A fixed grid of 35 day view models is
 * refilled for each month with calendar packages, notes and attribute statistics, while
 * CurrentCalendarDay holds a separate copy of the selected day for the detail view. NavigateTo
 * must run first: it picks the month, stores the navigation callback the commands use, loads teams
 * and subscribes to repository and synchronization events, which NavigateFrom unsubscribes. User
 * edits and repository change events are written into the matching grid cells and the detail copy
 * through getCalendarDaysForDate, and users with the ExpiredCoach right are sent to a purchase
 * screen instead.
 */
using GALLANIX;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Logging;
using TELTALIA.Models;
using SqliteExtensions.Synchronization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TELTALIA.ViewModels.Coach
{
    public class CalendarViewModel : BaseViewModel
    {
        private readonly ITeamRepository _teamRepository;
        private readonly IPackageInCalendarRepository _packageInCalendarRepository;
        private readonly IPackageRepository _packageRepository;
        private readonly INoteRepository _calendarEventRepository;
        private readonly IAttributesStatisticsRepository _attributesStatisticsRepository;
        private readonly IUserSettings _userSettings;
        private readonly IEventLogger _eventLogger;
        private readonly SynchronizationService _synchronizationService;

        /// <summary>
        /// Always the first day of the month the grid shows; setMonth reads this field, not its own
        /// argument, to lay out the cells.
        /// </summary>
        private DateTime _currentMonth;
        /// <summary>
        /// Holds exactly 35 cells (five rows of seven days, Monday first), created once in the
        /// constructor and refilled in place by setMonth.
        /// </summary>
        private List<CalendarDayViewModel> _calendarDays;
        private ObservableCollection<Team> _teams;
        private CalendarDayViewModel _selectedCalendarDay;
        /// <summary>
        /// A detached copy of the selected cell, not an element of CalendarDays, so every update
        /// must touch both the cell and this copy.
        /// </summary>
        private CalendarDayViewModel _currentCalendarDay;
        private Team _selectedTeam;
        private bool _showStatistics;
        /// <summary>
        /// Assigned in NavigateTo; every command and the license checks call it, so invoking them
        /// before NavigateTo throws a NullReferenceException.
        /// </summary>
        private Action<string, object[]> _navigationRequest;

        public List<CalendarDayViewModel> CalendarDays
        {
            get { return _calendarDays; }
            set
            {
                _calendarDays = value;
                NotifyPropertyChanged();
            }
        }
        public CalendarDayViewModel SelectedCalendarDay
        {
            get { return _selectedCalendarDay; }
            set
            {
                _selectedCalendarDay = value;

                // A null selection leaves CurrentCalendarDay unchanged, so the detail view keeps
                // the last selected day.
                if (_selectedCalendarDay != null)
                {
                    // The detail day gets new collections copied from the cell, so removing from
                    // one later does not remove from the other.
                    CurrentCalendarDay = new CalendarDayViewModel(_attributesStatisticsRepository, _selectedCalendarDay.Date, DateTime.Now, SelectedTeam);
                    CurrentCalendarDay.Packages = new ObservableCollection<PackageInCalendar>(_selectedCalendarDay.Packages);
                    CurrentCalendarDay.Notes = new ObservableCollection<Note>(_selectedCalendarDay.Notes);
                }
                NotifyPropertyChanged();
            }
        }
        public CalendarDayViewModel CurrentCalendarDay
        {
            get { return _currentCalendarDay; }
            set
            {
                _currentCalendarDay = value;
                NotifyPropertyChanged();
            }
        }
        public ObservableCollection<Team> Teams
        {
            get { return _teams; }
            set
            {
                _teams = value;
                NotifyPropertyChanged();
            }
        }
        public Team SelectedTeam
        {
            get { return _selectedTeam; }
            set
            {
                _selectedTeam = value;

                // Switching team refills the whole grid with that team's data before the selection
                // is restored.
                setMonth(CurrentMonth);

                if (SelectedCalendarDay == null)
                {
                    SelectedCalendarDay = CalendarDays.FirstOrDefault(x => x.Date == DateTime.Now.GetDate());
                }
                else
                {
                    // Keeps the same date selected after the refill; the old cell's Date is read
                    // before the new selection is assigned.
                    SelectedCalendarDay = CalendarDays.FirstOrDefault(x => x.Date == SelectedCalendarDay.Date);
                }

                NotifyPropertyChanged();
            }
        }
        public DateTime CurrentMonth
        {
            get { return _currentMonth; }
            set
            {
                _currentMonth = value;
                NotifyPropertyChanged();
            }
        }
        public bool ShowStatistics
        {
            get { return _showStatistics; }
            set
            {
                _showStatistics = value;

                // Pushes the flag into every cell; CalendarDays must already exist, which the
                // constructor guarantees.
                foreach (var calendarDay in CalendarDays)
                {
                    calendarDay.ShowStatistics = value;
                }

                NotifyPropertyChanged();
            }
        }
        public GALLANIX.Localization.Localizator Localizator { get; set; }
        public ICommand PreviousCommand { get; private set; }
        public ICommand NextCommand { get; private set; }
        public ICommand OpenPackageDetailsCommand { get; private set; }
        public ICommand AddNoteCommand { get; private set; }
        public ICommand EditNoteCommand { get; private set; }

        public CalendarViewModel(ITeamRepository teamRepository, IPackageInCalendarRepository packageInCalendarRepository,
            IPackageRepository packageRepository, INoteRepository calendarEventRepository,
            IAttributesStatisticsRepository attributesStatisticsRepository, IUserSettings userSettings,
            GALLANIX.Localization.Localizator localizator, IEventLogger eventLogger, SynchronizationService synchronizationService) : base()
        {
            _teamRepository = teamRepository;
            _packageInCalendarRepository = packageInCalendarRepository;
            _packageRepository = packageRepository;
            _calendarEventRepository = calendarEventRepository;
            _attributesStatisticsRepository = attributesStatisticsRepository;
            _userSettings = userSettings;
            this.Localizator = localizator;
            _eventLogger = eventLogger;
            _synchronizationService = synchronizationService;

            var calendarDays = new List<CalendarDayViewModel>();
            // 35 cells cover five full weeks; a month needing a sixth row loses its last days,
            // which NavigateTo allows for with willDayFitInMonth.
            for (int i = 0; i < 35; i++)
            {
                calendarDays.Add(new CalendarDayViewModel(_attributesStatisticsRepository));
            }
            this.CalendarDays = calendarDays;
            this.Teams = new ObservableCollection<Team>();
            PreviousCommand = new BaseCommand(execute_Previous);
            NextCommand = new BaseCommand(execute_Next);
            OpenPackageDetailsCommand = new BaseCommand(execute_OpenPackageDetails);
            AddNoteCommand = new BaseCommand(execute_AddNote);
            EditNoteCommand = new BaseCommand(execute_EditNote);
        }

        public void NavigateFrom(Action navigationEnded)
        {
            // Unsubscribes the same handlers NavigateTo attached, so a later NavigateTo does not
            // register them twice.
            _packageRepository.PackagesChanged -= packages_Changed;
            _calendarEventRepository.CalendarEventsChanged -= calendarEvents_Changed;
            _synchronizationService.SynchronizationCompleted -= synchronizationService_SynchronizationCompleted;

            if (SelectedTeam != null)
            {
                // Stores the team id as a string; NavigateTo reads this key back and
                // updateCalendar matches it against each team's Id.ToString().
                _userSettings.Preferences["SelectedTeamInCalendar"] = SelectedTeam.Id.ToString();
                _userSettings.Save();
            }

            navigationEnded();
        }
        public void RequestNavigateFrom(Action navigateFrom)
        {
        }
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _eventLogger.Log("OpenCalendar", null);
            _navigationRequest = navigationRequest;
            // Starts at the first of today's month; if today would fall past cell 35, the next
            // month is shown instead, whose leading cells carry today's date.
            CurrentMonth = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
            if (!willDayFitInMonth(CurrentMonth, DateTime.Now))
            {
                CurrentMonth = CurrentMonth.AddMonths(1);
            }
            // Resets the statistics overlay on every cell each time the calendar is opened.
            ShowStatistics = false;

            string teamId = null;
            _userSettings.Preferences.TryGetValue("SelectedTeamInCalendar", out teamId);
            // Loads teams and selects the saved one, or the first team when the id is missing or
            // unknown; this also fills the grid.
            updateCalendar(teamId);
            _packageRepository.PackagesChanged += packages_Changed;
            _calendarEventRepository.CalendarEventsChanged += calendarEvents_Changed;
            _synchronizationService.SynchronizationCompleted += synchronizationService_SynchronizationCompleted;

            // First throws if today is not in the grid; the month adjustment above is what keeps
            // today among the 35 cells.
            SelectedCalendarDay = CalendarDays.First(x => x.Date == new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day));
        }

        private void execute_EditNote(object o)
        {
            var calendarEvent = o as Note;

            _navigationRequest("EditCalendarEvent", new object[] { calendarEvent });
        }
        private void execute_Next(object o)
        {
            // CurrentMonth must change before setMonth, because setMonth lays out cells from
            // _currentMonth.
            CurrentMonth = CurrentMonth.AddMonths(1);

            setMonth(_currentMonth);
            // Looks for the previously selected date in the new grid; it is found only when it
            // lies in the overlapping edge weeks, otherwise the selection becomes null and the
            // detail day stays as it was.
            SelectedCalendarDay = CalendarDays.FirstOrDefault(x => x.Date == CurrentCalendarDay.Date);
        }
        private void execute_Previous(object o)
        {
            CurrentMonth = _currentMonth.AddMonths(-1);

            setMonth(CurrentMonth);
            SelectedCalendarDay = CalendarDays.FirstOrDefault(x => x.Date == CurrentCalendarDay.Date);
        }
        private void execute_OpenPackageDetails(object o)
        {
            var package = o as PackageInCalendar;

            // The calendar entry shares its Id with the full Package, which is loaded here for the
            // details screen.
            var p = _packageRepository.GetById(package.Id);

            _navigationRequest("PackageDetails", new object[] { p });
        }
        private void execute_AddNote(object o)
        {
            if (_userSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigationRequest("PurchuaseCoachLicenseWindow", new object[] {
                    Localizator.GetTranslationByKey("Sales_Screen_Calendar_Notes_Allowed_Only_For_Paid_Coach_Users")
                });
            }
            else
            {
                // The new note is prefilled with the detail day's date and the selected team;
                // SelectedTeam must not be null here.
                _navigationRequest("EditCalendarEvent", new object[] { new Note { Date = CurrentCalendarDay.Date, TeamId = SelectedTeam.Id } });
            }
        }

        public bool AddPackage(Package package, DateTime date)
        {
            // Returns false without touching the repository, so callers can tell the drop was
            // refused.
            if (_userSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigationRequest("PurchuaseCoachLicenseWindow", new object[] {
                    Localizator.GetTranslationByKey("Sales_Screen_Calendar_Moving_Packages_Allowed_Only_For_Paid_Coach_Users")
                });
                return false;
            }

            var createdPackageInCalendar = _packageInCalendarRepository.AddFromExistingPackage(package, date, SelectedTeam);
            // Updates the grid cell and, when it shows the same date, the detail copy; both have
            // their packages re-sorted by Date and their statistics reloaded.
            foreach (var calendarDayVm in getCalendarDaysForDate(date.GetDate()))
            {
                calendarDayVm.Packages = new ObservableCollection<PackageInCalendar>(calendarDayVm.Packages.Union(createdPackageInCalendar).OrderBy(x => x.Date));
                calendarDayVm.AttributesStatistics = _attributesStatisticsRepository.GetStatisticsForDay(calendarDayVm.Date, SelectedTeam);
            }

            return true;
        }
        public bool UpdatePackageInCalendar(PackageInCalendar package, DateTime dateTime)
        {
            if (_userSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigationRequest("PurchuaseCoachLicenseWindow", new object[] {
                    Localizator.GetTranslationByKey("Sales_Screen_Calendar_Moving_Packages_Allowed_Only_For_Paid_Coach_Users")
                });
                return false;
            }

            // Old and new dates are cut to midnight before package.Date is overwritten, so the
            // source cell can still be found; First throws if either date is outside the 35
            // visible cells.
            var oldDate = new DateTime(package.Date.Year, package.Date.Month, package.Date.Day);
            var newDate = new DateTime(dateTime.Year, dateTime.Month, dateTime.Day);
            var oldCalendarDay = CalendarDays.First(x => x.Date == oldDate);
            var newCalendarDay = CalendarDays.First(x => x.Date == newDate);

            package.Date = dateTime;
            _packageInCalendarRepository.Update(package);

            // The package is removed from the old cell by Id and added to the new one; statistics
            // are reloaded only for the destination cell.
            oldCalendarDay.Packages.Remove(oldCalendarDay.Packages.First(x => x.Id == package.Id));
            newCalendarDay.Packages = new ObservableCollection<PackageInCalendar>(newCalendarDay.Packages.Union(package).OrderBy(x => x.Date));
            newCalendarDay.AttributesStatistics = _attributesStatisticsRepository.GetStatisticsForDay(newCalendarDay.Date, SelectedTeam);

            // The detail copy has separate collections, so it is updated by hand when it shows
            // either date.
            if (CurrentCalendarDay.Date == oldDate)
            {
                CurrentCalendarDay.Packages.Remove(CurrentCalendarDay.Packages.First(x => x.Id == package.Id));
            }
            if (CurrentCalendarDay.Date == newDate)
            {
                CurrentCalendarDay.Packages = new ObservableCollection<PackageInCalendar>(CurrentCalendarDay.Packages.Union(package).OrderBy(x => x.Date));
            }

            return true;
        }

        public bool UpdateCalendarEvent(Note calendarEvent, DateTime dateTime)
        {
            if (_userSettings.UserRight == UserRight.ExpiredCoach)
            {
                _navigationRequest("PurchuaseCoachLicenseWindow", new object[] {
                    Localizator.GetTranslationByKey("Sales_Screen_Calendar_Notes_Allowed_Only_For_Paid_Coach_Users")
                });
                return false;
            }

            // Only the repository is written; this method itself changes no grid cell.
            calendarEvent.Date = dateTime;
            _calendarEventRepository.Update(calendarEvent);
            return true;
        }

        private void packages_Changed(Package added, Package updated, Package removed)
        {
            if (added != null)
            {
                // The added Package's Id is used to find its calendar entry; a null result means
                // it is not placed in the calendar and nothing is shown.
                var package = _packageInCalendarRepository.GetById(added.Id);

                if (package != null)
                {
                    foreach (var calendarDayVm in getCalendarDaysForDate(package.Date.GetDate()))
                    {
                        calendarDayVm.Packages = new ObservableCollection<PackageInCalendar>(calendarDayVm.Packages.Union(package).OrderBy(x => x.Date));
                    }
                }
            }

            if (updated != null)
            {
                var package = _packageInCalendarRepository.GetById(updated.Id);

                if (package != null)
                {
                    // Removes the old entry from every cell and the detail copy first, so a
                    // package whose date moved does not stay on its old day.
                    foreach (var calendarDayVm in _calendarDays.Union(CurrentCalendarDay))
                    {
                        var p = calendarDayVm.Packages.FirstOrDefault(x => x.Id == updated.Id);
                        if (p != null)
                        {
                            calendarDayVm.Packages.Remove(p);
                        }
                    }
                    // The entry is put back only when it belongs to the selected team; otherwise
                    // the update just removes it from view.
                    if (package.OriginalteamId == SelectedTeam.Id)
                    {
                        foreach (var calendarDayVm in getCalendarDaysForDate(package.Date.GetDate()))
                        {
                            calendarDayVm.Packages = new ObservableCollection<PackageInCalendar>(calendarDayVm.Packages.Union(package).OrderBy(x => x.Date));
                        }
                    }
                }
            }

            if (removed != null)
            {
                // A removed package is searched for by Id in every cell, because its date is not
                // looked up.
                foreach (var calendarDayVm in _calendarDays.Union(CurrentCalendarDay))
                {
                    var package = calendarDayVm.Packages.FirstOrDefault(x => x.Id == removed.Id);
                    if (package != null)
                    {
                        calendarDayVm.Packages.Remove(package);
                    }
                }
            }
        }
        private void calendarEvents_Changed(Note added, Note updated, Note removed)
        {
            if (added != null)
            {
                foreach (var calendarDayVm in getCalendarDaysForDate(added.Date.GetDate()))
                {
                    calendarDayVm.Notes = new ObservableCollection<Note>(calendarDayVm.Notes.Union(added).OrderBy(x => x.Date));
                }
            }

            if (updated != null)
            {
                // Clears the note from every cell before adding it back at its current date, which
                // handles a note moved to another day.
                foreach (var calendarDayVm in _calendarDays.Union(CurrentCalendarDay))
                {
                    var calendarEvent = calendarDayVm.Notes.FirstOrDefault(x => x.Id == updated.Id);
                    if (calendarEvent != null)
                    {
                        calendarDayVm.Notes.Remove(calendarEvent);
                    }
                }

                foreach (var calendarDayVm in getCalendarDaysForDate(updated.Date.GetDate()))
                {
                    calendarDayVm.Notes = new ObservableCollection<Note>(calendarDayVm.Notes.Union(updated).OrderBy(x => x.Date));
                }
            }

            if (removed != null)
            {
                foreach (var calendarDayVm in getCalendarDaysForDate(removed.Date.GetDate()))
                {
                    // A removed note missing from a matching cell is skipped.
                    calendarDayVm.Notes.Remove(calendarDayVm.Notes.FirstOrDefault(x => x.Id == removed.Id));
                }
            }
        }

        private void synchronizationService_SynchronizationCompleted(SynchronizationResults changesSource)
        {
            // Reloads teams and the grid after a sync, keeping the current team if its id still
            // exists, else falling back to the first team.
            updateCalendar(SelectedTeam?.Id.ToString());
        }

        private void setMonth(DateTime date)
        {
            var prevDate = date.AddMonths(-1);
            var nextDate = date.AddMonths(1);

            // Weekday of the 1st, Monday = 1 to Sunday = 7; it is also the grid position where day
            // 1 goes.
            var dayOfTheWeek = dayOfTheWeekToInt(new DateTime(_currentMonth.Year, _currentMonth.Month, 1).DayOfWeek);
            var monthLength = DateTime.DaysInMonth(_currentMonth.Year, _currentMonth.Month);

            // The day before the first grid cell. Example: the 1st falls on Wednesday (3) and the
            // previous month has 30 days, so this is the 28th and cells 0 and 1 get the 29th and
            // 30th.
            var lastMonthDay = new DateTime(prevDate.Year, prevDate.Month, DateTime.DaysInMonth(prevDate.Year, prevDate.Month) - dayOfTheWeek + 1);

            //Заполнение полей с датами конца предыдущего месяца.
            for (int i = 1; i < dayOfTheWeek; i++)
            {
                var date2 = lastMonthDay.AddDays(i);
                CalendarDays[i - 1].SetData(date2, date, SelectedTeam);
            }
            //Заполнение полей за текущий месяц.
            for (int i = dayOfTheWeek; i <= Math.Min(35, monthLength + (dayOfTheWeek - 1)); i++)
            {
                // Day number is position minus the leading cells: with Wednesday (3), position 3
                // is day 1 and position 33 is day 31 of a 31-day month.
                var date2 = new DateTime(_currentMonth.Year, _currentMonth.Month, i - (dayOfTheWeek - 1));
                CalendarDays[i - 1].SetData(date2, date, SelectedTeam);
            }
            //Заполнение полей с датами начала следующего месяца.
            for (int i = 1; i <= (35 - monthLength) - (dayOfTheWeek - 1); i++)
            {
                var date2 = new DateTime(nextDate.Year, nextDate.Month, i);
                // Fills the remaining cells with the next month from day 1; with 31 days starting
                // Wednesday that is (35 - 31) - 2 = 2 cells, and a negative count gives no cells.
                CalendarDays[(monthLength + (dayOfTheWeek - 1) + i) - 1].SetData(date2, date, SelectedTeam);
            }

            if (SelectedTeam != null)
            {
                // Loads 36 days from the day before the first cell in one query each, then splits
                // them per cell below.
                var packages = _packageInCalendarRepository.GetBetwen(lastMonthDay, lastMonthDay.AddDays(36), SelectedTeam);
                var events = _calendarEventRepository.GetBetwen(lastMonthDay, lastMonthDay.AddDays(36), SelectedTeam);
                var statistics = _attributesStatisticsRepository.GetStatisticsBetwenDates(lastMonthDay, lastMonthDay.AddDays(36), SelectedTeam).ToList();

                foreach (var calendarDayVm in CalendarDays)
                {
                    calendarDayVm.Packages = new ObservableCollection<PackageInCalendar>(getPackagesOnDate(packages, calendarDayVm.Date).OrderBy(x => x.Date));
                    calendarDayVm.Notes = new ObservableCollection<Note>(getEventsOnDate(events, calendarDayVm.Date).OrderBy(x => x.Date));
                    calendarDayVm.AttributesStatistics = statistics.FirstOrDefault(x => x.Date == calendarDayVm.Date);

                    // Only switches statistics on; switching them off is done by the
                    // ShowStatistics setter.
                    if (ShowStatistics)
                    {
                        calendarDayVm.ShowStatistics = true;
                    }
                }
            }
        }
        private List<PackageInCalendar> getPackagesOnDate(List<PackageInCalendar> packages, DateTime date)
        {
            // Matches the half-open day [midnight, next midnight), so an entry at 23:59 stays on
            // its day and one at 00:00 goes to the next.
            var beginDate = new DateTime(date.Year, date.Month, date.Day);
            var endDate = beginDate.AddDays(1);
            return packages.Where(x => x.Date >= beginDate && x.Date < endDate).ToList();
        }
        private List<Note> getEventsOnDate(List<Note> events, DateTime date)
        {
            var beginDate = new DateTime(date.Year, date.Month, date.Day);
            var endDate = beginDate.AddDays(1);
            return events.Where(x => x.Date >= beginDate && x.Date < endDate).ToList();
        }
        private bool willDayFitInMonth(DateTime month, DateTime day)
        {
            // Requires the day to be in the given month; any other pair throws.
            if (month.Year != day.Year || month.Month != day.Month)
                throw new Exception();

            // Grid position of the day must be at most 35. Example: the 1st on Sunday (7) and day
            // 30 gives 7 + 30 - 1 = 36, so it does not fit.
            if (dayOfTheWeekToInt(new DateTime(month.Year, month.Month, 1).DayOfWeek) + day.Day - 1 <= 35)
                return true;

            return false;
        }
        private int dayOfTheWeekToInt(DayOfWeek dayofWeek)
        {
            // Monday-first numbering so that the value is also the 1-based grid column of the
            // month's first day.
            switch (dayofWeek)
            {
                case DayOfWeek.Monday: return 1;
                case DayOfWeek.Tuesday: return 2;
                case DayOfWeek.Wednesday: return 3;
                case DayOfWeek.Thursday: return 4;
                case DayOfWeek.Friday: return 5;
                case DayOfWeek.Saturday: return 6;
                case DayOfWeek.Sunday: return 7;
                default: return 1;
            }
        }

        private IEnumerable<CalendarDayViewModel> getCalendarDaysForDate(DateTime date)
        {
            var result = CalendarDays.Where(x => x.Date == date);

            // Adds the detail copy when it shows the same date, so callers update both views with
            // one loop.
            if (CurrentCalendarDay.Date == date)
            {
                result = result.Union(CurrentCalendarDay);
            }

            return result;
        }

        private void updateCalendar(string teamId)
        {
            Teams = _teamRepository.GetAll().ToObservableCollection();
            // Falls back to the first team when the saved id matches none; with no teams
            // SelectedTeam becomes null and cells get dates but no data.
            SelectedTeam = Teams.FirstOrDefault(x => x.Id.ToString() == teamId) ?? Teams.FirstOrDefault();
            // The SelectedTeam setter above has already refilled the grid; this call fills it once
            // more for the same month.
            setMonth(CurrentMonth);
        }
    }
}
