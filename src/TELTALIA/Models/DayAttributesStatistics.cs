using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// The average ratings of the scenes a team trains on one day of the calendar.
    /// </summary>
    public class DayAttributesStatistics : PackageAttributesStatistics
    {
        public DateTime Date { get; set; }
    }
}
