using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A package placed on the calendar: a copy of a package with its own copy of a team.
    /// OriginalteamId is the team the copy was made from.
    /// </summary>
    public class PackageInCalendar : Package
    {
        public DateTime Date { get; set; }

        public Guid? GroupId { get; set; }

        public Guid? TeamId { get; set; }

        public Guid? OriginalteamId { get; set; }
    }
}
