/*
 * Reads and writes packages, groups, team links and scene links through the synchronization
 * service, and raises an event after each change. Packages are mapped with PackageMapper and scene
 * rows with SceneMapper, while SceneDetails fills in tags and levels. Most writes load the stored
 * row with getRow and change it, so the package must already exist. Removals and scene-list
 * replacements run their deletes and inserts inside one ExecuteInTransactionIfAlreadyExists block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.Models;
using TELTALIA.Models.Mappers;
using PackageQueryable = TELTALIA.Models.Queryable.Package;
using SceneInPackageQueryable = TELTALIA.Models.Queryable.SceneInPackage;

namespace TELTALIA.DataAccess.Repositories
{
    /// <summary>
    /// Stores packages and groups in Package and their scenes in SceneInPackage. A package downloaded
    /// for an article takes the article's id. Packages owned by the calendar are left out of the
    /// lists; the lists keep the order of creation.
    /// </summary>
    public class PackageRepository : IPackageRepository
    {
        /// <summary>
        /// Subquery shared by the list queries; it drops every package whose id has a
        /// PackageInCalendar row.
        /// </summary>
        private const string notInCalendar = "id NOT IN (SELECT id FROM PackageInCalendar)";

        private readonly SynchronizationService _syncService;
        private readonly PackageMapper _packageMapper;
        private readonly SceneMapper _sceneMapper;

        /// <summary>
        /// The arguments are the added, updated and removed package; each call sets just one of
        /// them.
        /// </summary>
        public event Action<Package, Package, Package> PackagesChanged;
        public event Action<Package, IEnumerable<SceneInPackage>> UpdatedScenesInPackage;
        /// <summary>
        /// Called with the package first and the group second, the reverse of AddPackageToGroup's
        /// parameters.
        /// </summary>
        public event Action<Package, Package> AddedPackageToGroup;

        public PackageRepository(SynchronizationService syncService)
        {
            _syncService = syncService;
            _packageMapper = new PackageMapper();
            _sceneMapper = new SceneMapper();
        }

        public IEnumerable<Package> GetAll()
        {
            return query("SELECT * FROM Package WHERE " + notInCalendar + " ORDER BY rowid", null);
        }

        public IEnumerable<Package> GetTopPackages()
        {
            return query("SELECT * FROM Package WHERE group_id IS NULL AND " + notInCalendar + " ORDER BY rowid", null);
        }

        public IEnumerable<Package> GetPackagesInGroup(Package group)
        {
            // Unlike the other lists, this query has no calendar filter, so it returns every
            // package with this group_id.
            return query("SELECT * FROM Package WHERE group_id = @id ORDER BY rowid", new { id = group.Id.ToString() });
        }

        /// <summary>
        /// Null when no package has this id; finds calendar copies too.
        /// </summary>
        public Package GetById(Guid id)
        {
            return query("SELECT * FROM Package WHERE id = @id", new { id = id.ToString() }).FirstOrDefault();
        }

        public Package GetByUid(long uid)
        {
            return GetById(PackageMapper.UidToId(uid));
        }

        /// <summary>
        /// The user's own single packages, which an expired coach's licence limits.
        /// </summary>
        public int GetCreatedPackageCount()
        {
            // All matching rows are loaded and counted in memory; the type is matched by the enum
            // name stored as text.
            return _syncService.Query<PackageQueryable>("SELECT * FROM Package WHERE package_type = @type AND " + notInCalendar,
                new { type = PackageType.Single.ToString() }).Count;
        }

        /// <summary>
        /// In package order, hidden scenes included.
        /// </summary>
        public IEnumerable<SceneInPackage> GetAllScenesInPackage(Package package)
        {
            // The view supplies both the scene columns and the link's minutes and inner_order, so
            // one query yields ready SceneInPackage objects.
            var scenes = _syncService.Query<Models.Queryable.SceneinPackageBrowse>(
                "SELECT * FROM SceneinPackageBrowse WHERE package_id = @id ORDER BY inner_order", new { id = package.Id.ToString() })
                .Select(x =>
                {
                    var scene = _sceneMapper.ToEntity<SceneInPackage>(x);
                    scene.Minutes = x.minutes;
                    scene.Order = x.inner_order;
                    scene.PackageId = package.Id;
                    return scene;
                }).ToList();
            // The list is materialised before Fill, so the tags and levels it sets land on the
            // same objects that are returned.
            SceneDetails.Fill(_syncService, scenes);
            return scenes;
        }

        public IEnumerable<SceneInPackage> GetAllScenesInPackagesByUids(IEnumerable<Guid> packageIds)
        {
            // Each id gets a stub package holding only that id. Every stub runs its own query and
            // Fill, which reads the whole tag and level tables again, and the results are joined
            // in the order of the ids.
            return packageIds.SelectMany(id => GetAllScenesInPackage(new Package() { Id = id })).ToList();
        }

        /// <summary>
        /// The team without its players and lines, or null.
        /// </summary>
        public Team GetTeamInPackage(Package package)
        {
            // The inner join returns nothing when team_id is null or names no team, so
            // FirstOrDefault yields null.
            return _syncService.Query<Models.Queryable.Team>(
                "SELECT t.* FROM Team t INNER JOIN Package p ON p.team_id = t.id WHERE p.id = @id", new { id = package.Id.ToString() })
                .Select(x => new TeamMapper().ToEntity(x)).FirstOrDefault();
        }

        public void Add(Package package)
        {
            package.Id = package.Uid != 0 ? PackageMapper.UidToId(package.Uid) : Guid.NewGuid();
            // The row is built on an empty PackageQueryable once the id has been set from Uid or a
            // new Guid, and the caller's package keeps that id.
            _syncService.Insert(_packageMapper.ToQueryable(package, new PackageQueryable()));
            PackagesChanged?.Invoke(package, null, null);
        }

        public void Update(Package package)
        {
            // Mapping onto the stored row keeps any column the mapper does not set; getRow uses
            // First, so an unknown package throws.
            _syncService.Update(_packageMapper.ToQueryable(package, getRow(package)));
            PackagesChanged?.Invoke(null, package, null);
        }

        /// <summary>
        /// Removes the package with its scene links and its calendar entry. The packages of a
        /// removed group move to the top level.
        /// </summary>
        public void Remove(Package package)
        {
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                var id = package.Id.ToString();
                // Packages grouped under this one move to the top level when their group_id is
                // cleared, before the package itself goes.
                var children = _syncService.Query<PackageQueryable>("SELECT * FROM Package WHERE group_id = @id", new { id = id });
                children.ForEach(x => x.group_id = null);
                _syncService.UpdateMany(children);
                // Scene links and the calendar entry are deleted before the package row, so
                // nothing is left pointing at a missing package; the scenes themselves stay.
                _syncService.DeleteMany(_syncService.Query<SceneInPackageQueryable>("SELECT * FROM SceneInPackage WHERE package_id = @id", new { id = id }));
                _syncService.DeleteMany(_syncService.Query<Models.Queryable.PackageInCalendar>("SELECT * FROM PackageInCalendar WHERE id = @id", new { id = id }));
                _syncService.Delete(getRow(package));
            });
            PackagesChanged?.Invoke(null, null, package);
        }

        public void AddPackageToGroup(Package group, Package package)
        {
            var row = getRow(package);
            // This overwrites any earlier group, so moving a package between groups needs no
            // removal first.
            row.group_id = group.Id.ToString();
            _syncService.Update(row);
            AddedPackageToGroup?.Invoke(package, group);
        }

        public void RemovePackageFropGroup(Package package)
        {
            var row = getRow(package);
            row.group_id = null;
            _syncService.Update(row);
            // Leaving a group is reported as an update through PackagesChanged, not through
            // AddedPackageToGroup.
            PackagesChanged?.Invoke(null, package, null);
        }

        public void AddTeamToPackage(Package package, Team team)
        {
            var row = getRow(package);
            row.team_id = team.Id.ToString();
            _syncService.Update(row);
            PackagesChanged?.Invoke(null, package, null);
        }

        public void RemoveTeamFromPackage(Package package)
        {
            var row = getRow(package);
            row.team_id = null;
            _syncService.Update(row);
            PackagesChanged?.Invoke(null, package, null);
        }

        /// <summary>
        /// Replaces the package's scene links with the given scenes, each at its Order with its Minutes.
        /// </summary>
        public void UpdateSceneInPackage(Package package, IEnumerable<SceneInPackage> scenes)
        {
            var id = package.Id.ToString();
            // Rows are built before the transaction, with each scene's Id as scene_id; a scene
            // listed twice gets two link rows.
            var rows = scenes.Select(x => new SceneInPackageQueryable()
            {
                scene_id = x.Id.ToString(),
                package_id = id,
                minutes = x.Minutes,
                inner_order = x.Order
            }).ToList();
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                // All old links go before the new ones are inserted, so an empty list leaves the
                // package without scenes.
                _syncService.DeleteMany(_syncService.Query<SceneInPackageQueryable>("SELECT * FROM SceneInPackage WHERE package_id = @id", new { id = id }));
                _syncService.InsertMany(rows);
            });
            UpdatedScenesInPackage?.Invoke(package, scenes);
        }

        /// <summary>
        /// A local Single copy of the package with the same scenes, outside any group.
        /// </summary>
        public void CloneAsLocalPackage(Package package)
        {
            // Only name, description and keypoints are copied; with Uid left at 0, Add gives the
            // copy a new Guid.
            var copy = new Package()
            {
                Name = package.Name,
                Description = package.Description,
                Keypoints = package.Keypoints,
                Type = PackageType.Single
            };
            _syncService.ExecuteInTransactionIfAlreadyExists((transaction) =>
            {
                // Scenes are read before the copy exists and keep their Order and Minutes, so the
                // copy lists them in the same places; Add and UpdateSceneInPackage each raise
                // their own event.
                var scenes = GetAllScenesInPackage(package).ToList();
                Add(copy);
                UpdateSceneInPackage(copy, scenes);
            });
        }

        private PackageQueryable getRow(Package package)
        {
            // First throws when the package has no row, so every caller needs a stored package.
            return _syncService.Query<PackageQueryable>("SELECT * FROM Package WHERE id = @id", new { id = package.Id.ToString() }).First();
        }

        private List<Package> query(string sql, object parameters)
        {
            var rows = parameters == null ? _syncService.Query<PackageQueryable>(sql) : _syncService.Query<PackageQueryable>(sql, parameters);
            return rows.Select(x => _packageMapper.ToEntity(x)).ToList();
        }
    }
}
