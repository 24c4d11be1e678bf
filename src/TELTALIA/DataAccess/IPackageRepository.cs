using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// Packages and groups of packages, their scenes and their team. The lists leave out the copies
    /// that the calendar owns.
    /// </summary>
    public interface IPackageRepository
    {
        /// <summary>
        /// (added, updated, removed); each raise sets one of them.
        /// </summary>
        event Action<Package, Package, Package> PackagesChanged;
        event Action<Package, IEnumerable<SceneInPackage>> UpdatedScenesInPackage;

        /// <summary>
        /// (package, group).
        /// </summary>
        event Action<Package, Package> AddedPackageToGroup;

        IEnumerable<Package> GetAll();
        IEnumerable<Package> GetTopPackages();
        IEnumerable<Package> GetPackagesInGroup(Package group);
        Package GetById(Guid id);
        Package GetByUid(long uid);
        int GetCreatedPackageCount();
        IEnumerable<SceneInPackage> GetAllScenesInPackage(Package package);
        IEnumerable<SceneInPackage> GetAllScenesInPackagesByUids(IEnumerable<Guid> packageIds);
        Team GetTeamInPackage(Package package);

        void Add(Package package);
        void Update(Package package);
        void Remove(Package package);
        void AddPackageToGroup(Package group, Package package);
        void RemovePackageFropGroup(Package package);
        void AddTeamToPackage(Package package, Team team);
        void RemoveTeamFromPackage(Package package);
        void UpdateSceneInPackage(Package package, IEnumerable<SceneInPackage> scenes);
        void CloneAsLocalPackage(Package package);
    }
}
