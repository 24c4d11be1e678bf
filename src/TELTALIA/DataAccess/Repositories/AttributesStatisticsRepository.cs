using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Reads the view DayAttributesStatistics. The view has a row per calendar package of a day
    /// (each owns its copy of the team); those rows are averaged into one per day.
    /// </summary>
    public class AttributesStatisticsRepository : IAttributesStatisticsRepository
    {
        private readonly SynchronizationService _syncService;

        public AttributesStatisticsRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
        }

        public DayAttributesStatistics GetStatisticsForDay(DateTime day, Team team)
        {
            return GetStatisticsBetwenDates(day.Date, day.Date, team).FirstOrDefault();
        }

        /// <summary>
        /// Days from the day of fromDate to the day of toDate, both included.
        /// </summary>
        public IEnumerable<DayAttributesStatistics> GetStatisticsBetwenDates(DateTime fromDate, DateTime toDate, Team team)
        {
            return _syncService.Query<Models.Queryable.DayAttributesStatistics>(
                "SELECT * FROM DayAttributesStatistics WHERE date >= @fromDate AND date <= @toDate AND team_id = @teamId",
                new { fromDate = fromDate.Date, toDate = toDate.Date, teamId = team.Id.ToString() })
                .GroupBy(x => x.date)
                .Select(x => new DayAttributesStatistics()
                {
                    Date = x.Key,
                    Technics = Math.Round(x.Average(y => y.avarage_technics)),
                    Tactics = Math.Round(x.Average(y => y.avarage_tactics)),
                    Fun = Math.Round(x.Average(y => y.avarage_fun)),
                    Fitness = Math.Round(x.Average(y => y.avarage_fitness))
                }).ToList();
        }
    }
}
