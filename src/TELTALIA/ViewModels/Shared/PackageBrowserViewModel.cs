/*
 * Drives a browser of packages and package groups that the user opens like folders. SelectedGroup
 * is the group being viewed (null at the top level), and GroupHierarchy is the path of opened
 * groups leading to it. Many commands change these two and then call UpdatePackageList, which
 * reloads Packages from the repository in name order or reversed repository order. Other commands
 * create packages or groups inside the current group, delete groups after a yes/no dialog, or move
 * to other screens through the navigation callback that NavigateTo stores. Editing commands are
 * enabled only while IsEditable is on, and the repository's AddedPackageToGroup event also
 * triggers a reload.
 */
using System;
using TELTALIA.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using System.Linq;
using GALLANIX;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using GALLANIX.Localization;
using TELTALIA.Helpers;
using TELTALIA.Utilities;
using UnityEngine;
using TELTALIA.Logging;

namespace TELTALIA.ViewModels.Shared
{
    public class PackageBrowserViewModel : BaseViewModel
    {
        #region Properties

        ObservableCollection<Package> packages;
        public ObservableCollection<Package> Packages
        {
            get
            {
                return packages;
            }
            set
            {
                packages = value;
				 NotifyPropertyChanged("Packages");
            }
        }

        /// <summary>
        /// Ordered from the first opened group to the current one. In the usual flows its last
        /// entry is SelectedGroup, and it is empty at the top level.
        /// </summary>
        public ObservableCollection<Package> GroupHierarchy { get; set; } = new ObservableCollection<Package>();

        Package _selectedGroup;
        public Package SelectedGroup
        {
            get
            {
                return _selectedGroup;
            }
            // Moves the property-change subscription from the old group to the new one, so only
            // the group being viewed has its renames saved by GroupPropertyChanged.
            set
            {
                if (_selectedGroup != null)
                    _selectedGroup.PropertyChanged -= GroupPropertyChanged;
                _selectedGroup = value;
                if (_selectedGroup != null)
                    _selectedGroup.PropertyChanged += GroupPropertyChanged;
				 NotifyPropertyChanged("SelectedGroup");
            }
        }

        ObservableCollection<OrganizationItemViewModel> organisations;
        public ObservableCollection<OrganizationItemViewModel> Organisations
        {
            get
            {
                return organisations;
            }
            set
            {
                organisations = value;
				 NotifyPropertyChanged("Organisations");
            }
        }

        /// <summary>
        /// Toggled by EditCommand, and checked by the can-execute tests of DeleteGroupCommand and
        /// MovePackageToCommand.
        /// </summary>
        bool _isEditable;

        public bool IsEditable
        {
            get
            {
                return _isEditable;
            }
            set
            {
                _isEditable = value;
				 NotifyPropertyChanged("IsEditable");
            }
        }

        public IUserSettings UserSettings
        {
            get;
            private set;
        }

        public Localizator Localizator
        {
            get;
            private set;
        }

        /// <summary>
        /// Get-only, so it is assigned once in the constructor.
        /// </summary>
        public Configuration Configuration
        {
            get;
        }

        public ICommand CreatePackageCommand
        {
            get;
            private set;
        }

        public ICommand CreateGroupCommand
        {
            get;
            private set;
        }

        public ICommand ShowRecievedPackagesCommand
        {
            get;
            private set;
        }

        public ICommand ShowPurchuasedPackagesCommand
        {
            get;
            private set;
        }

        public ICommand ShowPackageOrGroupDetailsCommand
        {
            get;
            private set;
        }

        public ICommand GoToHomeCommand
        {
            get;
        }

        public  ICommand GoToGroupCommand
        {
			get;
        }

        public ICommand EditCommand
        {
            get;
            private set;
        }

        public ICommand DeleteGroupCommand
        {
            get;
            private set;
        }

        public ICommand MovePackageToCommand
        {
            get;
            private set;
        }

        public ICommand DeleteSelectedGroupCommand
        {
            get;
            private set;
        }

        #endregion

        #region Fields

        readonly IPackageRepository _packageRepository;
        /// <summary>
        /// Null until NavigateTo runs, so commands that navigate must not run before it.
        /// </summary>
        Action<string, object[]> _navigationRequest;
        ITextInputDialogPresenter _textInputPresenter;
        IOptionDialogPresenter _optionDialog;
        IEventLogger _eventLogger;
        #endregion
        #region Constructor

        /// <summary>
        /// Subscribing to AddedPackageToGroup makes the list reload whenever the repository reports
        /// a package added to a group, including additions made from other screens.
        /// </summary>
        public PackageBrowserViewModel(IPackageRepository packageRepository, ITextInputDialogPresenter textInputPresenter, IUserSettings userSettings, Localizator localizator, Configuration applicationConfiguration, IOptionDialogPresenter optionDialog, IEventLogger eventLogger)
		{
			_packageRepository = packageRepository;
            _textInputPresenter = textInputPresenter;
			UserSettings = userSettings;
			Localizator = localizator;
            Configuration = applicationConfiguration;
            _optionDialog = optionDialog;
            _eventLogger = eventLogger;

            packages = new ObservableCollection<Package>();
            organisations = new ObservableCollection<OrganizationItemViewModel>();
            _packageRepository.AddedPackageToGroup += AddedPackageToGroup;

			CreatePackageCommand = new BaseCommand(execute_CreatePackage);
			CreateGroupCommand = new BaseCommand(execute_CreatePackageGroup);
			ShowRecievedPackagesCommand = new BaseCommand(execute_ShowRecievedPackages);
			ShowPurchuasedPackagesCommand = new BaseCommand(execute_ShowPurchuasedPackages);
			ShowPackageOrGroupDetailsCommand = new BaseCommand(execute_ShowPackageOrGroupDetails);
			GoToHomeCommand = new BaseCommand(execute_GoToHome);
			GoToGroupCommand = new RelayCommand(execute_GoToGroup, canExecute_GoToGroup, this);
			EditCommand = new BaseCommand(execute_EditCommand);
            DeleteGroupCommand = new RelayCommand(execute_DeleteGroup, canExecute_DeleteGroup, this);
            MovePackageToCommand = new RelayCommand(execute_MovePackageTo, canExecute_MovePackageTo, this);
            DeleteSelectedGroupCommand = new BaseCommand(execute_DeleteSelectedGroup);
        }

        #endregion

        #region Navigation
        
		/// <summary>
		/// Turns edit mode off and reloads the current level. SelectedGroup and GroupHierarchy are
		/// kept, so coming back shows the group last viewed. Organisation rows are rebuilt from the
		/// settings, and each is given the navigation callback.
		/// </summary>
		public void NavigateTo(Action<string, object[]> requestAnvigation, params object[] parameters)
		{
            _navigationRequest = requestAnvigation;
            IsEditable = false;
            UpdatePackageList();   
			                        
			Organisations = new ObservableCollection<OrganizationItemViewModel>(
                UserSettings.Organisations.Select(x => new OrganizationItemViewModel(x, _navigationRequest))
            );
		}

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom?.Invoke();
        }

        /// <summary>
        /// Invoked directly, so navigationEnded must not be null.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
		{
		    navigationEnded.Invoke();
		}
        #endregion

        #region Commands

        /// <summary>
        /// The new group is stored first. If a group is being viewed, the new group is then added
        /// to it; at the top level it is only stored.
        /// </summary>
        void execute_CreatePackageGroup(object o)
        {
            _textInputPresenter.Show(Localizator.GetTranslationByKey("New_Package_Group_Title"), (groupName) =>
            {
                var group = new Package() { Name = groupName, Type = PackageType.Group};

                _packageRepository.Add(group);

                if (SelectedGroup != null)
                {
                    _packageRepository.AddPackageToGroup(SelectedGroup, group);
                }

                UpdatePackageList();
            }
            );
        }

        /// <summary>
        /// An ExpiredCoach who has reached the configured maximum is sent to the license purchase
        /// screen with a localized reason, and no name prompt is shown. For example, with a limit
        /// of 3 and 3 created packages, 3 &gt;= 3 blocks creation. Users with other rights are not
        /// limited here.
        /// </summary>
        void execute_CreatePackage(object o)
        {
            if (UserSettings.UserRight == UserRight.ExpiredCoach 
                && _packageRepository.GetCreatedPackageCount() >= Configuration.CoachLimitedConfiguration.MaxNumberOfCreatedPackages)
            {
                _navigationRequest.Invoke("PurchuaseCoachLicenseWindow", new object[] {Localizator.GetTranslationByKey("Sales_Screen_Exceeded_Number_Of_Allowed_Packages") }
                );
                return;
            }
            _textInputPresenter.Show(Localizator.GetTranslationByKey("New_Package_Title"), (text) =>
            {
                var package = new Package();
                package.Name = text;
                _packageRepository.Add(package);
                if (SelectedGroup != null)
                {
                    _packageRepository.AddPackageToGroup(SelectedGroup, package);
                }
                UpdatePackageList();
                            // The creation is logged only after the package is stored and the list
                            // reloaded.
                            _eventLogger.Log("PackageCreated",null);
            }
            );
        }

        void execute_ShowRecievedPackages(object o)
		{
			_navigationRequest("RecievedPackageBrowser", new object[0]);
		}

		void execute_ShowPurchuasedPackages(object o)
		{
			_navigationRequest("ArticleBrowser", new object[0]);
		}

		/// <summary>
		/// o must be a Package. Opening a group makes it SelectedGroup, adds it to the path and
		/// shows its contents; any other package opens the details screen.
		/// </summary>
		void execute_ShowPackageOrGroupDetails(object o)
		{
            var package = o as Package;

            if (package.Type == PackageType.Group)
            {
                SelectedGroup = package;
                GroupHierarchy.Add(package);
                UpdatePackageList();
            }
            else
            {
                _navigationRequest("PackageDetails", new object[] { package });
            }
		}
        /// <summary>
        /// Clears the path and the selection, so the list shows the top level again.
        /// </summary>
        void execute_GoToHome(object o)
        {
            GroupHierarchy.Clear();
            SelectedGroup = null;
            UpdatePackageList();
        }

        /// <summary>
        /// Drops path entries from the end until the clicked group is last, comparing with ==. For
        /// example, the path [A, B, C] with A clicked leaves [A]. If the group is not in the path,
        /// the loop empties the path, yet SelectedGroup is still set to that group.
        /// </summary>
        void execute_GoToGroup(object o)
        {
            var package = o as Package;
            while (GroupHierarchy.Count > 0)
            {
                if (GroupHierarchy.Last() == package)
                {
                    break;
                }
                GroupHierarchy.RemoveAt(GroupHierarchy.Count - 1);
            }
            SelectedGroup = package;
            UpdatePackageList();
        }

        /// <summary>
        /// Disabled for the group already being viewed, the last path entry. With an empty path, a
        /// null argument also compares equal to LastOrDefault and is disabled.
        /// </summary>
        bool canExecute_GoToGroup(object o)
        {
            return o as Package != GroupHierarchy.LastOrDefault();
        }

        /// <summary>
        /// Edit mode cannot be toggled while DragDropManager reports Package as a registered type.
        /// </summary>
        void execute_EditCommand(object o)
        {
            if (DragDropManager.Instance.HasRegisteredType(typeof(Package)))
            {
                return;
            }
            IsEditable = !IsEditable;
        }

        /// <summary>
        /// The group is removed only in the dialog callback, after confirmation, and the list is
        /// then reloaded.
        /// </summary>
        void execute_DeleteGroup(object o)
        {
            var group = o as Package;
            _optionDialog.Show(
                Localizator.GetTranslationByKey("Delete_Package_Group_Title"),
                Localizator.GetTranslationByKey("Delete_Package_Group_Message"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                () =>
                {
                    _packageRepository.Remove(group);
                    UpdatePackageList();
                }
            );
        }

        /// <summary>
        /// Enabled only in edit mode and only for a Package of type Group; null fails the is test.
        /// </summary>
        bool canExecute_DeleteGroup(object o)
        {
            if (!IsEditable)
            {
                return false;
             }
            if (!(o is Package))
            {
                return false;
            }
            if ((o as Package).Type != PackageType.Group)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Passes the package and the current group (null at the top level) to the
        /// AddPackageToGroup screen.
        /// </summary>
        void execute_MovePackageTo(object o)
        {
            _navigationRequest("AddPackageToGroup", new object[] { o, SelectedGroup });
        }

        /// <summary>
        /// Enabled only in edit mode and only for a Package of type Single.
        /// </summary>
        bool canExecute_MovePackageTo(object o)
        {
            if (!IsEditable)
            {
                return false;
            }
            if (!(o is Package))
            {
                return false;
            }
            if ((o as Package).Type != PackageType.Single)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// After confirmation the viewed group is removed, taken off the path, and its parent is
        /// shown, or the top level if no parent remains. For example, the path [A, B] while viewing
        /// B ends with the path [A] and SelectedGroup A.
        /// </summary>
        void execute_DeleteSelectedGroup(object o)
        {
            _optionDialog.Show(
                Localizator.GetTranslationByKey("Delete_Package_Group_Title"),
                Localizator.GetTranslationByKey("Delete_Package_Group_Message"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                () =>
                {
                    _packageRepository.Remove(SelectedGroup);
                    var parentGroup = GroupHierarchy.LastOrDefault();
                    if(parentGroup != null)
                    {
                        GroupHierarchy.Remove(parentGroup);
                        parentGroup = GroupHierarchy.LastOrDefault();
                    }
                    SelectedGroup = parentGroup;
                    UpdatePackageList();
                }
            );
        }

        #endregion





        /// <summary>
        /// Only single packages accept scenes; the scene itself is not checked.
        /// </summary>
        public bool CanExecuteAddScene(Package package, Scene scene)
        {
            if (package.Type != PackageType.Single)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the scenes already in the package and lets PackageHelper.AddSceneToPackage build
        /// the update from them. The result is then written back through UpdateSceneInPackage.
        /// </summary>
        public void ExecuteAddScene(Package package, Scene scene)
        {
            IEnumerable<SceneInPackage> foundScenes = _packageRepository.GetAllScenesInPackage(package);
            _packageRepository.UpdateSceneInPackage(package, PackageHelper.AddSceneToPackage(scene, package, foundScenes));
        }

        /// <summary>
        /// Only single packages accept teams; the team itself is not checked.
        /// </summary>
        public bool CanExecuteAddTeam(Package package, Team team)
        {
            if (package.Type != PackageType.Single)
            {
                return false;
            }
            return true;
        }

        public void ExecuteAddTeam(Package package, Team team)
        {
            _packageRepository.AddTeamToPackage(package, team);
        }

        /// <summary>
        /// At the top level only Single and Group packages from GetTopPackages are listed; inside a
        /// group, everything the repository returns for that group is listed. Any order setting
        /// other than ByCreationDate sorts by name with NaturalSortComparer; ByCreationDate
        /// reverses the order the repository returned. Each call replaces Packages with a new
        /// collection, which raises the change notification.
        /// </summary>
        public void UpdatePackageList()
        {
            IEnumerable<Package> packageList;
            if (SelectedGroup == null)
            {
                packageList = _packageRepository.GetTopPackages().Where((x) => x.Type == PackageType.Single || x.Type == PackageType.Group);
            }
            else
            {
                packageList = _packageRepository.GetPackagesInGroup(SelectedGroup);
            }

            IEnumerable<Package> orderedPackages;

            if (UserSettings.PackageListOrder != PackageListOrder.ByCreationDate)
            {
                var byNameOrderedPackages = packageList.OrderBy(x => x.Name, new NaturalSortComparer());
                orderedPackages = byNameOrderedPackages;
            }
            else
            {
                orderedPackages = packageList.Reverse();
            }

            Packages = orderedPackages.ToObservableCollection();
        }

        /// <summary>
        /// Reloads on any addition, whichever package and group are involved.
        /// </summary>
        void AddedPackageToGroup(TELTALIA.Models.Package package, TELTALIA.Models.Package group)
        {
            UpdatePackageList();
        }
        /// <summary>
        /// Only a Name change is saved. It writes SelectedGroup, the one group the setter keeps
        /// subscribed.
        /// </summary>
        void GroupPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                _packageRepository.Update(SelectedGroup);
            }
        }
    }
}
