/*
 * Declares storage for calendar packages. AddFromExistingPackage places an existing package on a
 * team's date and returns the new entry, which can then be updated, removed, or found by id or
 * date range.
 */
using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Packages placed on the calendar of a team.
    /// </summary>
    public interface IPackageInCalendarRepository
    {
        PackageInCalendar AddFromExistingPackage(Package package, DateTime date, Team team);
        void Update(PackageInCalendar packageInCalendar);
        void Remove(PackageInCalendar packageInCalendar);
        PackageInCalendar GetById(Guid id);
        List<PackageInCalendar> GetBetwen(DateTime fromDate, DateTime toDate, Team team);
    }
}
