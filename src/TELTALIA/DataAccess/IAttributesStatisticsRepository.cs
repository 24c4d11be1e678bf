using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The average ratings of the scenes a team trains per calendar day.
    /// </summary>
    public interface IAttributesStatisticsRepository
    {
        /// <summary>
        /// Null when the team trains nothing that day.
        /// </summary>
        DayAttributesStatistics GetStatisticsForDay(DateTime day, Team team);
        IEnumerable<DayAttributesStatistics> GetStatisticsBetwenDates(DateTime fromDate, DateTime toDate, Team team);
    }
}
