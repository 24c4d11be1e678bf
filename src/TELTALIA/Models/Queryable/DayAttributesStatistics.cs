using System;

namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of the view DayAttributesStatistics: the average ratings of one calendar package copy's
    /// scenes on a day, under the original team.
    /// </summary>
    public class DayAttributesStatistics
    {
        public DateTime date { get; set; }
        public string team_id { get; set; }
        public double avarage_technics { get; set; }
        public double avarage_tactics { get; set; }
        public double avarage_fun { get; set; }
        public double avarage_fitness { get; set; }
    }
}
