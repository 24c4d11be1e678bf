/*
 * Edits the list of levels held in LevelRepository. NavigateTo loads all levels, replaces each
 * name with its translation and exposes them in Levels. The add and remove commands change only
 * that in-memory collection. Save compares Levels with a fresh repository read, writes the
 * additions, renames and removals, and then requests the "AnyView" navigation.
 */
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TELTALIA
{
    public class EditLevelsViewModel : BaseViewModel
    {
        #region Private Attributes

        private LevelRepository _levelRepository;
        private ObservableCollection<Level> _levels;
        /// <summary>
        /// Collects removed levels that already have an Id; it is reset on each NavigateTo.
        /// </summary>
        private List<Level> _deletedLevels;
        private ICommand _addLevelCommand;
        private ICommand _removeLevelCommand;
        private ICommand _saveCommand;
        private Action<string, object[]> _navigationRequest;
        #endregion

        #region Public Members

        public ObservableCollection<Level> Levels
        {
            get
            {
                return _levels;
            }

            set
            {
                _levels = value;
                NotifyPropertyChanged("Levels");
            }
        }

        public Localizator Localizator { get; private set; }

        #endregion

        #region Commands

        public ICommand AddLevelCommand { get { return _addLevelCommand; } }

        public ICommand RemoveLevelCommand { get { return _removeLevelCommand; } }

        public ICommand SaveCommand { get { return _saveCommand; } }
        #endregion

        #region Constructror

        public EditLevelsViewModel(LevelRepository levelRepository, Localizator localizator)
        {
            this._levelRepository = levelRepository;
            Localizator = localizator;
            _addLevelCommand = new BaseCommand(execute_AddLevel);
            // Removal is gated per level by canExecute_RemoveLevel, while adding and saving are
            // always available.
            _removeLevelCommand = new RelayCommand(execute_RemoveLevel, canExecute_RemoveLevel);
            _saveCommand = new BaseCommand(execute_Save);
        }


        #endregion

        #region INavigable Implementation

        /// <summary>
        /// The callback is invoked without a null check, so callers must pass one.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {
            navigateFrom();
        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            List<Level> lLevels = new List<Level>(_levelRepository.GetAll());
            for (int i = 0; i < lLevels.Count(); i++)
            {
                // Names are overwritten on the objects GetAll returned, so Levels shows the
                // translated text.
                lLevels[i].Name = Localizator.GetTranslation(lLevels[i].Name);
            }

            Levels = new ObservableCollection<Level>(lLevels);
            _deletedLevels = new List<Level>();
        }
        #endregion


        #region Commands

        /// <summary>
        /// The new level is editable and removable. execute_Save treats any level whose Id is
        /// Guid.Empty as new.
        /// </summary>
        private void execute_AddLevel(object o)
        {
            Levels.Add(new Level()
            {
                CanBeRemoved = true,
                CanBeRenamed = true
            });
        }

        /// <summary>
        /// The level must be in Levels: IndexOf would otherwise return -1 and RemoveAt would throw.
        /// Levels whose Id is Guid.Empty were never stored, so only stored ones are remembered in
        /// _deletedLevels.
        /// </summary>
        private void execute_RemoveLevel(object o)
        {
            var l = o as Level;
            var i = Levels.IndexOf(l);
            Levels.RemoveAt(i);
            if (l.Id != Guid.Empty)
            {
                _deletedLevels.Add(l);
            }
        }

        /// <summary>
        /// The parameter is expected to be a Level. A null argument returns false.
        /// </summary>
        private bool canExecute_RemoveLevel(object o)
        {
            var level = o as Level;
            if (level != null && level.CanBeRemoved)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Diffs Levels against a fresh GetAll by Id. Ids equal to Guid.Empty are added, Ids on
        /// both sides whose names differ are updated, and stored Ids missing from Levels are
        /// removed. Example: stored A and B, with Levels holding A renamed plus a new C, gives Add
        /// C, Update A and Remove B.
        /// </summary>
        private void execute_Save(object o)
        {
            var originalLevels = _levelRepository.GetAll();
            var newLevels = Levels.Where(x => x.Id == Guid.Empty).ToList();
            // Both names go through GetTranslation so they are compared in the same translated
            // form; a level whose text is unchanged is not updated.
            var modifiedLevels = Levels.Where(x => originalLevels.Any(y => y.Id == x.Id && Localizator.GetTranslation(y.Name) != Localizator.GetTranslation(x.Name))).ToList();
            var removedLevels = originalLevels.Where(x => !Levels.Any(y => y.Id == x.Id)).ToList();

            foreach (var l in newLevels)
            {
                _levelRepository.Add(l);
            }

            foreach (var l in modifiedLevels)
            {
                _levelRepository.Update(l);
            }

            foreach (var l in removedLevels)
            {
                _levelRepository.Remove(l);
            }

            // Navigation happens only after all adds, updates and removals have been issued.
            _navigationRequest("AnyView", null);
        }

        #endregion
    }
}
