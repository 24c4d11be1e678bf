using System;
using System.Collections.ObjectModel;
using GALLANIX;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// One day of the calendar: its date, the packages and notes planned that day for the team,
    /// and the day's attribute statistics, shown when ShowStatistics is on.
    /// </summary>
    public class CalendarDayViewModel : BaseViewModel
    {
        private readonly IAttributesStatisticsRepository _attributesStatisticsRepository;

        private DateTime _date;
        private bool _isCurrentDay;
        private bool _showStatistics;
        private DayAttributesStatistics _attributesStatistics;
        private ObservableCollection<PackageInCalendar> _packages = new ObservableCollection<PackageInCalendar>();
        private ObservableCollection<Note> _notes = new ObservableCollection<Note>();

        public DateTime Date
        {
            get { return _date; }
            private set
            {
                _date = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsCurrentDay
        {
            get { return _isCurrentDay; }
            private set
            {
                _isCurrentDay = value;
                NotifyPropertyChanged();
            }
        }

        public bool ShowStatistics
        {
            get { return _showStatistics; }
            set
            {
                _showStatistics = value;
                NotifyPropertyChanged();
            }
        }

        public DayAttributesStatistics AttributesStatistics
        {
            get { return _attributesStatistics; }
            set
            {
                _attributesStatistics = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<PackageInCalendar> Packages
        {
            get { return _packages; }
            set
            {
                _packages = value;
                NotifyPropertyChanged();
            }
        }

        public ObservableCollection<Note> Notes
        {
            get { return _notes; }
            set
            {
                _notes = value;
                NotifyPropertyChanged();
            }
        }

        public CalendarDayViewModel(IAttributesStatisticsRepository attributesStatisticsRepository)
        {
            _attributesStatisticsRepository = attributesStatisticsRepository;
        }

        public CalendarDayViewModel(IAttributesStatisticsRepository attributesStatisticsRepository, DateTime date, DateTime month, Team team)
            : this(attributesStatisticsRepository)
        {
            SetData(date, month, team);
        }

        /// <summary>
        /// Moves the cell to another date of the shown month: its packages and notes are emptied
        /// and its statistics are those of the team on that day (none without a team).
        /// </summary>
        public void SetData(DateTime date, DateTime month, Team team)
        {
            Date = date;
            IsCurrentDay = date == DateTime.Now.GetDate();
            Packages = new ObservableCollection<PackageInCalendar>();
            Notes = new ObservableCollection<Note>();
            AttributesStatistics = team == null ? null : _attributesStatisticsRepository.GetStatisticsForDay(date, team);
        }
    }
}
