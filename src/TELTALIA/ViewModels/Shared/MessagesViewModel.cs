/*
 * Shows the received files as a list of MessageItemViewModel rows and keeps that list in step with
 * the received-file repository and a share service. Navigating to the screen first rebuilds the
 * list from local storage. It then asks the server for files newer than the newest local one, and
 * on success stamps them, stores them and rebuilds the list again. Deletion goes through a yes/no
 * option dialog, either for every row marked IsSelected or for the single SelectedMessage. Each
 * rebuilt row is subscribed so that a change on it re-evaluates the bulk delete command, and
 * settings are saved when the screen is left.
 */
using System;
using System.Collections.Generic;
using GALLANIX;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;
using System.ComponentModel;
using GALLANIX.Localization;
using System.Collections.ObjectModel;
using System.Windows.Input;
using TELTALIA.Helpers;

namespace TELTALIA.ViewModels.Shared
{
    public class MessagesViewModel : BaseViewModel, INavigationAware
	{
		#region Fields

		IRecievedFileRepository _recievedFileRepository;
        IUserSettings _userSettings;
        IShareService _shareService;
        IOptionDialogPresenter _optionDialog;

		/// <summary>
		/// Created once in the constructor and afterwards only cleared and refilled, so views bound
		/// to Messages keep the same collection instance.
		/// </summary>
		ObservableCollection<MessageItemViewModel> _messages;
		MessageItemViewModel _selectedMessage;
        string _connectionMessage;
        bool _connectingToServer;

		#endregion

		#region Properties

		public IUserSettings Settings
		{
			get
			{
				return _userSettings;
			}
			private set
			{
				_userSettings = value;
				 NotifyPropertyChanged("Settings");
			}
		}
  
		public ObservableCollection<MessageItemViewModel> Messages
		{
			get
			{
				return _messages;
			}
			private set
			{
				_messages = value;
				 NotifyPropertyChanged("Messages");
			}
		}

        /// <summary>
        /// Every outcome of the single-delete dialog sets this back to null.
        /// </summary>
        public MessageItemViewModel SelectedMessage
        {
            get
            {
                return _selectedMessage;
            }
            set
            {
                _selectedMessage = value;
				 NotifyPropertyChanged("SelectedMessage");
            }
        }

        /// <summary>
        /// Set to true when a server request starts and back to false in the failure callback or in
        /// an accepted success reply.
        /// </summary>
        public bool ConnectingToServer
        {
            get
            {
                return _connectingToServer;
            }
            private set
            {
                _connectingToServer = value;
				 NotifyPropertyChanged("ConnectingToServer");
            }
        }

        /// <summary>
        /// Null means there is no connection error to show; on a failed request it holds a
        /// localized text.
        /// </summary>
        public string ConnectionMessage
        {
            get
            {
                return _connectionMessage;
            }
            set
            {
                _connectionMessage = value;
				 NotifyPropertyChanged("ConnectionMessage");
            }
        }

        public Localizator Localizator
        {
            get;
            private set;
        }
        #endregion

        #region Commands

        public RelayCommand DeleteCommand
        {
            get;
            private set;
        }

        public ICommand DeleteSelectedMessageCommand
        {
            get;
            private set;
        }

        public ICommand RefreshCommand
        {
            get;
            private set;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Dependencies are stored exactly as given; none is checked for null.
        /// </summary>
        public  MessagesViewModel(IRecievedFileRepository recievedFileRepository, IShareService shareService, IUserSettings userSettings, IOptionDialogPresenter optionDialog, Localizator localizator)
        {
            _recievedFileRepository = recievedFileRepository;
            _userSettings = userSettings;
            _shareService = shareService;
            _optionDialog = optionDialog;
            Localizator = localizator;

            DeleteCommand =  new RelayCommand (execute_Delete, canExecute_Delete);
            DeleteSelectedMessageCommand = new RelayCommand(execute_DeleteSelectedMessage, canExecute_DeleteSelectedMessage, this);
            RefreshCommand = new BaseCommand(execute_Refresh);
            _messages = new ObservableCollection<MessageItemViewModel>();
        }
        #endregion

        public void NavigateFrom(Action navigationEnded)
        {
            Settings.Save();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {

        }

        /// <summary>
        /// Clearing ConnectionMessage keeps an error from an earlier visit from being shown. The
        /// local list appears at once, and the server fetch follows.
        /// </summary>
        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            ConnectionMessage = null;
            UpdateMessageList();
            getMessagesFromServer();
        }

        #region Command Methods

        void execute_Refresh(object o)
        {
            getMessagesFromServer();
        }

        /// <summary>
        /// Only the Yes handler is supplied. On confirmation every row with IsSelected is removed
        /// from the repository, the rows are rebuilt from storage, and the command's availability
        /// is checked again against the new rows.
        /// </summary>
        void execute_Delete(object o)
        {
            _optionDialog.Show(
                Localizator.GetTranslationByKey("Delete_Imported_Files_Title"),
                Localizator.GetTranslationByKey("Delete_Imported_Files_Message"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                leftButtonClick: () => 
                {
                    foreach (var message in Messages)
                    {
                        if (message.IsSelected)
                        {
                            
                            _recievedFileRepository.Remove(message.File);
                        }
                    }
                    UpdateMessageList();
                    DeleteCommand.UpdateCanExecute();
                }
            );
        }

        /// <summary>
        /// Returns true as soon as any row is selected; an empty list gives false.
        /// </summary>
        bool canExecute_Delete(object o)
        {
            for (int i = 0; i < Messages.Count; i++)
            {
                if (Messages[i].IsSelected)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Yes removes the file of SelectedMessage before the list is rebuilt, so SelectedMessage
        /// must still be set when the dialog is confirmed. No and discard only clear the selection.
        /// </summary>
        void execute_DeleteSelectedMessage(object o)
        {
            _optionDialog.Show(
               Localizator.GetTranslationByKey("Delete_Imported_File_Title"),
                Localizator.GetTranslationByKey("Delete_Imported_File_Message"),
                Localizator.GetTranslationByKey("Yes_Text"),
                Localizator.GetTranslationByKey("No_Text"),
                leftButtonClick: () =>
                {
                    _recievedFileRepository.Remove(SelectedMessage.File);
                    UpdateMessageList();
                    SelectedMessage = null;
                },
                rightButtonClick: () =>
                {
                    SelectedMessage = null;
                },
                discard: () =>
                {
                    SelectedMessage = null;
                }
            );
        }

        bool canExecute_DeleteSelectedMessage(object o)
        {
            if (SelectedMessage != null)
            {
                return true;
            }

            return false;
        }
        #endregion

        /// <summary>
        /// Any property change on a row, not only a selection change, re-checks whether the bulk
        /// delete can run.
        /// </summary>
        void messageItem_PropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            DeleteCommand.UpdateCanExecute();
        }

        /// <summary>
        /// Protected virtual, so a subclass can supply other text. It fills the localized template
        /// with the file name in upper case, so FileName must not be null.
        /// </summary>
        protected virtual string getFileDownloadedMessage(RecievedFile recievedFile)
        {
            return string.Format(Localizator.GetTranslationByKey("Importd_File_Succesfully_Message"), recievedFile.FileName.ToUpper());
        }

        void getMessagesFromServer()
        {
            // The server file id of the newest locally stored file is sent as the point after
            // which files are wanted.
            var localLastRecievedServerId = _recievedFileRepository.GetLastRecieved().NullOrServerFileId();
                

            ConnectingToServer = true;
            ConnectionMessage = null;
            _shareService.GetRecievedMessages(_userSettings.UserId, localLastRecievedServerId, 
            filesFromServer =>
            {
                // When the reply arrives, the newest stored id is read again. If it no longer
                // matches the id the request was made with, the reply is ignored, and
                // ConnectingToServer is left unchanged.
                var storedLastRecievedServerId = _recievedFileRepository.GetLastRecieved().NullOrServerFileId();
                if (localLastRecievedServerId == storedLastRecievedServerId)
                {
                ConnectingToServer = false;
                ConnectionMessage = null;
                long storedLastSentTime = long.MinValue;
                foreach (var fileFromServer in filesFromServer)
                {
                    // Each file gets the current UTC time, as a Unix timestamp, as its received
                    // date.
                    fileFromServer.RecievedDate = DateTime.UtcNow.ToUnixTimeStampFromUtc();
                    // An expiration before the send time is replaced by the send time plus 14 days
                    // in seconds: 14 × 86,400 = 1,209,600, so SentDate 1,000,000 gives
                    // ExpirationDate 2,209,600.
                    if (fileFromServer.ExpirationDate < fileFromServer.SentDate)
                    {
                        var duration = new TimeSpan(14, 0, 0, 0);
                        fileFromServer.ExpirationDate = fileFromServer.SentDate + (long)duration.TotalSeconds;
                    }
                    if (fileFromServer.SentDate > storedLastSentTime)
                    {
                        storedLastSentTime = fileFromServer.SentDate;
                    }
                }

                _recievedFileRepository.AddRange(filesFromServer);
                UpdateMessageList();
                }

            }, (code, message) =>
            {
                // Both branches show the same localized no-connection text.
                ConnectingToServer = false;
                if (code == 503)
                    ConnectionMessage = Localizator.GetTranslationByKey("No_Internet_Connection_Message");
                else
                    ConnectionMessage = Localizator.GetTranslationByKey("No_Internet_Connection_Message");
            });

            // Runs right after the request is started, not when it completes.
            DeleteCommand.UpdateCanExecute();
        }

        /// <summary>
        /// Public so other code can force a refresh. Every row is rebuilt from the repository's
        /// non-deleted files, ordered by sent time with the newest first.
        /// </summary>
        public void UpdateMessageList()
        {
            Messages.Clear();

            var recievedFiles = _recievedFileRepository.GetAllNotDeletedBySentTimeDescending();

            foreach (var recievedFile in recievedFiles)
            {
                if (recievedFile.IsDownloaded && !recievedFile.HasExpired && recievedFile.FileType == RecievedFileType.Package &&
                    recievedFile.HasExpired && recievedFile.IsDownloaded)
                {
                    _recievedFileRepository.RemoveDownoadedPackage(recievedFile);
                }

                var messageItem = new MessageItemViewModel(recievedFile, Localizator);

                // Subscribing here is what keeps DeleteCommand's availability in step with row
                // selection.
                messageItem.PropertyChanged += messageItem_PropertyChanged;

                Messages.Add(messageItem);
            }
        }
	}
}
