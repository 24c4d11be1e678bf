/*
 * Builds a PackageInCalendar from a row of the calendar view. PackageMapper.fill supplies the
 * package fields, and this mapper then adds the date and three optional ids.
 */
using System;

namespace TELTALIA.Models.Mappers
{
    /// <summary>
    /// Maps calendar entries from the view PackageInCalendarBrowse.
    /// </summary>
    public class PackageInCalendarMapper : PackageMapper
    {
        public PackageInCalendar ToEntity(Queryable.PackageInCalendarBrowse row)
        {
            var packageInCalendar = fill(new PackageInCalendar(), row);
            packageInCalendar.Date = row.date;
            // Each of the three id columns may be null, which gives a null Guid rather than
            // throwing.
            packageInCalendar.GroupId = row.group_id == null ? (Guid?)null : new Guid(row.group_id);
            packageInCalendar.TeamId = row.team_id == null ? (Guid?)null : new Guid(row.team_id);
            packageInCalendar.OriginalteamId = row.original_team_id == null ? (Guid?)null : new Guid(row.original_team_id);
            return packageInCalendar;
        }
    }
}
