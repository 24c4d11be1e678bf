using System;

namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of PackageInCalendar; its id is the id of the package copy it places on the calendar.
    /// </summary>
    public class PackageInCalendar
    {
        public string id { get; set; }
        public DateTime date { get; set; }
    }
}
