using System;
using System.Windows.Input;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Coach
{
    /// <summary>
    /// Edits a calendar note. A new note (empty Id) is added on saving, a stored one is updated or
    /// deleted; the calendar hears of it through the repository. Saving and deleting close the
    /// window.
    /// </summary>
    public class EditNoteViewModel : BaseViewModel
    {
        /// <summary>
        /// The colour a new note gets until another is chosen (a note must have one).
        /// </summary>
        private const string DefaultColor = "#FFBC2F2F";

        private readonly INoteRepository _noteRepository;
        private Note _note;
        private Action<string, object[]> _navigationRequest;

        public Note Note
        {
            get { return _note; }
            private set
            {
                _note = value;
                NotifyPropertyChanged();
            }
        }

        public ICommand SaveCommand { get; private set; }
        public ICommand DeleteNoteCommand { get; private set; }

        public EditNoteViewModel(INoteRepository noteRepository)
        {
            _noteRepository = noteRepository;
            SaveCommand = new BaseCommand(execute_Save);
            DeleteNoteCommand = new RelayCommand(execute_DeleteNote, o => Note != null && Note.Id != Guid.Empty, this);
        }

        /// <summary>
        /// Expects parameters[0] to be the note.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            var note = parameters[0] as Note;
            if (string.IsNullOrEmpty(note.Color))
            {
                note.Color = DefaultColor;
            }
            Note = note;
        }

        private void execute_Save(object o)
        {
            if (Note.Id == Guid.Empty)
            {
                _noteRepository.Add(Note);
            }
            else
            {
                _noteRepository.Update(Note);
            }

            _navigationRequest("AnyView", null);
        }

        private void execute_DeleteNote(object o)
        {
            _noteRepository.Remove(Note);
            _navigationRequest("AnyView", null);
        }
    }
}
