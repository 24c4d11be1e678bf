/*
 * Lets the user move one package into a group package, or take it out of its current group, and
 * then navigate away. NavigateTo must run first. It stores the package and the navigation
 * callback. It also fills Groups with the group packages, minus the excluded group, adding a
 * home-folder entry at the front when a group is excluded. Binding sets SelectedGroup, which
 * enables AddPackageCommand. Executing that command calls the repository and then requests the
 * "AnyView" navigation.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using TELTALIA.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TELTALIA
{
    public class AddPackageToGroupViewModel : BaseViewModel
    {
        #region Private Attributes

        private IPackageRepository _packageRepository;
        private ObservableCollection<Package> _groups;
        /// <summary>
        /// Set by NavigateTo from parameters[0]. It is null until then, and also null when that
        /// parameter is not a Package.
        /// </summary>
        private Package _packageToMove = null;
        private Package _selectedGroup;
        private ICommand _addPackageCommand;
        /// <summary>
        /// Stored by NavigateTo and invoked after each move, so execute_AddPackage relies on
        /// NavigateTo having run first.
        /// </summary>
        private Action<string, object[]> _navigationRequest;

        #endregion

        #region Public Members

        public ObservableCollection<Package> Groups
        {
            get
            {
                return _groups;
            }

            set
            {
                _groups = value;
                NotifyPropertyChanged("Groups");
            }
        }

        public Package SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }

            set
            {
                _selectedGroup = value;
                NotifyPropertyChanged("SelectedGroup");
            }
        }
        public Localizator Localizator { get; set; }

        #endregion

        #region Commands

        public ICommand AddPackageCommand
        {
            get
            {
                return _addPackageCommand;
            }
        }

        #endregion

        #region Constructor

        public AddPackageToGroupViewModel(IPackageRepository packageRepository, Localizator localizator)
        {
            _packageRepository = packageRepository;
            Localizator = localizator;
            _addPackageCommand = new RelayCommand(execute_AddPackage, canExecute_AddPackage, this);
        }

        #endregion

        #region INavigable Implementation

        private void execute_AddPackage(object o)
        {
            // Guid.Empty marks the synthetic home-folder entry built in NavigateTo. Choosing it
            // removes the package from its group instead of adding it to a group.
            if (SelectedGroup.Id == Guid.Empty)
            {
                _packageRepository.RemovePackageFropGroup(_packageToMove);
            }
            else
            {
                _packageRepository.AddPackageToGroup(SelectedGroup, _packageToMove);
            }

            _navigationRequest("AnyView", null);
        }

        /// <summary>
        /// Gates AddPackageCommand, so the command is enabled only once a group is selected and
        /// execute_AddPackage can dereference SelectedGroup.
        /// </summary>
        private bool canExecute_AddPackage(object o)
        {
            if (SelectedGroup != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// There is nothing to release, so the callback runs at once; a null callback is ignored.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            if (navigationEnded != null)
            {
                navigationEnded();
            }
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            if (navigateFrom != null)
            {
                navigateFrom();
            }
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            // parameters needs at least two elements. parameters[1] is the group to leave out of
            // the list, or null.
            _packageToMove = parameters[0] as Package;
            Package groupToExclude = parameters[1] as Package;
            _navigationRequest = navigationRequest;

            List<Package> lPackages = new List<Package>();

            // The home-folder entry is offered only when there is a group to exclude, and it is
            // added first so that it heads the list.
            if (groupToExclude != null)
            {
                lPackages.Add(new Package()
                {
                    Id = Guid.Empty,
                    Name = Localizator.GetTranslationByKey("Packages_Home_Folder")
                });
            }

            // When groupToExclude is null, each Id is compared with a null Guid?, which no Id
            // equals, so no group is filtered out. The remaining groups are ordered by name with
            // NaturalSortComparer.
            lPackages.AddRange(_packageRepository.GetAll().Where(x => x.Type == PackageType.Group)
                .Where(x => x.Id != groupToExclude?.Id).OrderBy(x => x.Name, new NaturalSortComparer()));

            Groups = new ObservableCollection<Package>(lPackages);
        }

        #endregion
    }
}
