using System;

namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of the view PackageInCalendarBrowse: a package on the calendar, its date, and the
    /// original team of its team.
    /// </summary>
    public class PackageInCalendarBrowse : Package
    {
        public DateTime date { get; set; }
        public string original_team_id { get; set; }
    }
}
