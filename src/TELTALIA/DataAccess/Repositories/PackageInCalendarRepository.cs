/*
 * Stores calendar entries for training packages through the synchronization service. Placing a
 * package in the calendar copies the package, its team and its scene links under a new id. A
 * PackageInCalendar row then records the date under that same id. Reads use the
 * PackageInCalendarBrowse view and map rows to models with PackageInCalendarMapper. Dates for new
 * and updated entries must be on a quarter hour with no seconds.
 */
using Microsoft.Data.Sqlite;
using SqliteExtensions.Synchronization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.DataAccess.Repositories
{
    public class PackageInCalendarRepository : IPackageInCalendarRepository
    {
        SynchronizationService _syncService;
        ITeamRepository _teamRepository;
        IPackageRepository _packageRepository;
        TELTALIA.Models.Mappers.PackageInCalendarMapper _picMapper;

        public PackageInCalendarRepository(SynchronizationService syncService, ITeamRepository teamRepository,
            IPackageRepository packageRepository)
        {
            _syncService = syncService;
            _teamRepository = teamRepository;
            _packageRepository = packageRepository;
            _picMapper = new TELTALIA.Models.Mappers.PackageInCalendarMapper();
        }

        /// <summary>
        /// The copy's package id also serves as the calendar entry id. Everything happens in one
        /// ExecuteInTransactionIfAlreadyExists call, and the returned model is built from the
        /// copied values. First throws if no Package row has the given id.
        /// </summary>
        public TELTALIA.Models.PackageInCalendar AddFromExistingPackage(TELTALIA.Models.Package package, DateTime date, TELTALIA.Models.Team team)
        {
            checkDateTime(date);
            TELTALIA.Models.PackageInCalendar packageInCalendar = null;
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                //package
                var originalPackageQueryable = _syncService.Query<TELTALIA.Models.Queryable.Package>(
                    "SELECT * FROM Package WHERE id = @id", new { id = package.Id.ToString() }).First();

                var newPackageQueryable = originalPackageQueryable;
                // The copy gets a fresh id and no group, and is then tied to a clone of the team
                // instead of the original.
                newPackageQueryable.id = Guid.NewGuid().ToString();
                newPackageQueryable.group_id = null;

                //team
                var oldTeam = _teamRepository.Clone(team);
                newPackageQueryable.team_id = oldTeam.Id.ToString();

                //scenes in package
                var sceneInPackageQueryable = _syncService.Query<TELTALIA.Models.Queryable.SceneInPackage>(
                    "SELECT * FROM SceneInPackage WHERE package_id = @package_id", new { package_id = package.Id.ToString() });

                // Scene links read for the source package are repointed at the new id before
                // insertion, so the copy gets its own SceneInPackage rows.
                foreach (var sceneInPackage in sceneInPackageQueryable)
                {
                    sceneInPackage.package_id = newPackageQueryable.id;
                }

                _syncService.Insert(newPackageQueryable);
                _syncService.InsertMany(sceneInPackageQueryable);

                //package in calendar
                var packageInCalendarQueryable = new TELTALIA.Models.Queryable.PackageInCalendar()
                {
                    id = newPackageQueryable.id,
                    date = date
                };
                _syncService.Insert(packageInCalendarQueryable);
                // The returned model carries Uid 0 and type Single, whatever the source package's
                // type was.
                packageInCalendar = new TELTALIA.Models.PackageInCalendar()
                {
                    Id = new Guid(newPackageQueryable.id),
                    Uid = 0,
                    GroupId = null,
                    TeamId = oldTeam.Id,
                    Name = newPackageQueryable.name,
                    Description = newPackageQueryable.description,
                    Keypoints = newPackageQueryable.keypoints,
                    Type = TELTALIA.Models.PackageType.Single,
                    Date = date
                };
            });
            return packageInCalendar;
        }

        /// <summary>
        /// Only the date is written; other fields of the model are not saved by this method.
        /// </summary>
        public void Update(TELTALIA.Models.PackageInCalendar packageInCalendar)
        {
            checkDateTime(packageInCalendar.Date);

            var packageInCalendarQueryable = new TELTALIA.Models.Queryable.PackageInCalendar() 
            {
                id = packageInCalendar.Id.ToString(),
                date = packageInCalendar.Date
            };

            _syncService.Update(packageInCalendarQueryable);
        }

        /// <summary>
        /// Removes the cloned team and the copied package that AddFromExistingPackage created, in
        /// that order. The cast throws if TeamId is null.
        /// </summary>
        public void Remove(TELTALIA.Models.PackageInCalendar packageInCalendar)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                _teamRepository.Remove(_teamRepository.GetById((Guid)packageInCalendar.TeamId));
                _packageRepository.Remove(_packageRepository.GetById(packageInCalendar.Id));
            });
        }

        /// <summary>
        /// Returns null when the browse view has no row with this id.
        /// </summary>
        public TELTALIA.Models.PackageInCalendar GetById(Guid id)
        {
            return _syncService.Query<TELTALIA.Models.Queryable.PackageInCalendarBrowse>(
                "SELECT * FROM PackageInCalendarBrowse WHERE id = @id", new { id = id.ToString() }).Select(x =>
                {
                    return _picMapper.ToEntity(x);
                }).FirstOrDefault();
        }

        /// <summary>
        /// Both bounds are inclusive, and entries are matched by original_team_id against the given
        /// team's id.
        /// </summary>
        public List<TELTALIA.Models.PackageInCalendar> GetBetwen(DateTime fromDate, DateTime toDate, TELTALIA.Models.Team team)
        {
            return _syncService.Query<TELTALIA.Models.Queryable.PackageInCalendarBrowse>(
                "SELECT * FROM PackageInCalendarBrowse WHERE date >= @startDate AND date <= @endDate AND original_team_id=@team_id",
                new { startDate = fromDate, endDate = toDate, team_id = team.Id.ToString() }).Select(x =>
                {
                    return _picMapper.ToEntity(x);
                }).ToList();
        }

        /// <summary>
        /// Throws ArgumentException when the date has nonzero seconds or milliseconds, or a minute
        /// not divisible by 15. Example: 10:45:00 passes, while 10:50:00 and 10:45:30 throw.
        /// </summary>
        private void checkDateTime(DateTime dateTime)
        {
            if (dateTime.Hour < 4 && dateTime.Hour >= 24)
            {
                throw new ArgumentException();
            }

            if (dateTime.Second != 0 || dateTime.Millisecond != 0)
            {
                throw new ArgumentException();
            }

            if (dateTime.Minute % 15 != 0)
            {
                throw new ArgumentException();
            }
        }
    }
}
