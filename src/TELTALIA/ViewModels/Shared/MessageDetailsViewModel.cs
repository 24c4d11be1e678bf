/*
 * Shows one received file, loaded by id on navigation, and offers two confirmed actions: deleting
 * it from the local repository, or downloading and importing it through IShareService. Each action
 * asks through the option dialog and acts only on accept. The import runs inside a non-cancelable
 * progress presenter whose callback may fire several times. Intermediate statuses update the
 * progress text, while success or error navigates away, closes the progress, shows a result dialog
 * and clears Message when that dialog is dismissed. Delete needs Message to be set; download also
 * needs the file to be neither downloaded nor expired.
 */
using TELTALIA.DataAccess;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.Models;
using TELTALIA.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELTALIA.ViewModels.Shared
{
    public class MessageDetailsViewModel : BaseViewModel, INavigationAware
    {
        IRecievedFileRepository _recievedFileRepository;
        IShareService _shareService;
        IOptionDialogPresenter _optionDialog;
        IWarningDialogPresenter _warningDialog;
        IProgressPresenter _progressPresenter;
        IHCVApplication _teltaliaApplication;
        readonly IEventLogger _eventLogger;

        /// <summary>
        /// The file being shown; both commands read it, and it is set to null after an import
        /// result dialog is dismissed.
        /// </summary>
        public RecievedFile Message { get { return _message; } set { _message = value; NotifyPropertyChanged("Message"); } }

        RecievedFile _message;
        /// <summary>
        /// Stored by NavigateTo and used to leave this view after a delete or after an import
        /// finishes.
        /// </summary>
        Action<string, object[]> _navigationRequest;

        public Localizator Localizator { get; private set; }
        public RelayCommand DeleteMessageCommand { get; private set; }
        public RelayCommand DownloadMessageCommand { get; private set; }

        public MessageDetailsViewModel(IRecievedFileRepository recievedFileRepository, IShareService shareService, IUserSettings userSettings, IOptionDialogPresenter optionDialog, IWarningDialogPresenter warningDialog, IProgressPresenter progressPresenter, Localizator localizator, IHCVApplication teltaliaApplication, IEventLogger eventLogger)
        {
            _recievedFileRepository = recievedFileRepository;
            _shareService = shareService;
            _optionDialog = optionDialog;
            _warningDialog = warningDialog;
            _progressPresenter = progressPresenter;
            Localizator = localizator;
            _teltaliaApplication = teltaliaApplication;
            _eventLogger = eventLogger;

            DeleteMessageCommand = new RelayCommand(execute_DeleteMessage, canExecute_DeleteMessage, this);
            DownloadMessageCommand = new RelayCommand(execute_DownloadMessage, canExecute_DownloadMessage, this);
        }

        /// <summary>
        /// Nothing needs waiting for, so the end of navigation is signalled at once.
        /// </summary>
        public void NavigateFrom(Action navigationEnded)
        {
            navigationEnded();
        }

        public void RequestNavigateFrom(Action navigateFrom)
        {

        }

        public void NavigateTo(Action<string, object[]> navigationRequest, params object[] parameters)
        {
            _navigationRequest = navigationRequest;
            // parameters[0] must be a string holding a GUID; new Guid throws on null or malformed
            // text.
            string id = parameters[0] as string;
            Message = _recievedFileRepository.GetById(new Guid(id));
        }

        private void execute_DeleteMessage(object o)
        {
            // Reject and cancel do nothing; only accept deletes.
            _optionDialog.Show(Localizator.GetTranslationByKey("Delete_Imported_File_Title"), Localizator.GetTranslationByKey("Delete_Imported_File_Message"), Localizator.GetTranslationByKey("Yes_Text"), Localizator.GetTranslationByKey("No_Text"), () => // on accept
            {
                // The file is removed before navigating away, so the next view does not see it.
                _recievedFileRepository.Remove(Message);
                _navigationRequest("AnyView", new object[0]);
            },
            () => // on reject
            {
            },
            () => // on cancel
            {
            });
        }

        /// <summary>
        /// Enabled whenever a file is loaded, regardless of its download or expiry state.
        /// </summary>
        private bool canExecute_DeleteMessage(object o)
        {
            if (Message != null)
            {
                return true;
            }

            return false;
        }

        private void execute_DownloadMessage(object o)
        {
            // Kept in a local variable so the callbacks below still reach the file after Message
            // is set to null.
            RecievedFile recievedFile = Message;
            string dialogMessage = "";
            string dialogTitle = "";
            string importingTitle = "";

            // Package and SessionPackage share the package texts; TeamFile and every other type
            // share the file texts.
            switch (recievedFile.FileType)
            {
                case RecievedFileType.Package:
                case RecievedFileType.SessionPackage: 
                {
                    dialogTitle = Localizator.GetTranslationByKey("Download_Recieved_Package_Title");
                    // The uppercased file name fills {0} in the translated message.
                    dialogMessage = string.Format(Localizator.GetTranslationByKey("Download_Recieved_Package_Message"), recievedFile.FileName.ToUpper());
                    importingTitle = Localizator.GetTranslationByKey("Importing_Package_Title");
                    break;
                }
                case RecievedFileType.TeamFile:
                default:
                {
                    dialogTitle = Localizator.GetTranslationByKey("Download_Recieved_File_Title");
                    dialogMessage = string.Format(Localizator.GetTranslationByKey("Download_Recieved_File_Message"), recievedFile.FileName.ToUpper());
                    importingTitle = Localizator.GetTranslationByKey("Importing_File_Title");
                    break;
                }
            }

            _optionDialog.Show(dialogTitle, dialogMessage, Localizator.GetTranslationByKey("Yes_Text"), Localizator.GetTranslationByKey("No_Text"), () => // on accept
            {
                // The import cannot be canceled; completed() is what closes the progress.
                _progressPresenter.Show(new ProgresPresenterOptions() { Title = importingTitle, CanBeCanceled = false }, (cancelationToken, progress, completed) =>
                {
                    progress.Report(Localizator.GetTranslationByKey("Connecting_To_Server_Message"));

                    // This callback may run several times: once per intermediate status, then once
                    // with success or error.
                    _shareService.DownloadAndImportRecievedFile(recievedFile.Id, (status, title, message, data) => // on complete
                    {
                        if (status == ImportingRecievedFileStatus.Succesfull)
                        {
                            // Navigates away and closes the progress before the result dialog is
                            // shown.
                            _navigationRequest("AnyView", null);
                            completed();

                            switch (recievedFile.FileType)
                            {
                                case RecievedFileType.Package:
                                case RecievedFileType.SessionPackage:
                                {
                                    _warningDialog.Show(Localizator.GetTranslationByKey("Imported_Sucesfully_Title").ToUpper(), string.Format(Localizator.GetTranslationByKey("Imported_Package_Sucesfully_Message"), recievedFile.FileName.ToUpper()), () =>
                                    {
                                        // Message is cleared only when the user dismisses the
                                        // result dialog.
                                        Message = null;
                                    });
                                    break;
                                }
                                case RecievedFileType.TeamFile:
                                default:
                                {
                                    // For team files, data is expected to be a HashSet of tags;
                                    // the as-cast yields null for any other type.
                                    HashSet<string> tags = data as HashSet<string>;
                                    string tagsText = string.Format(Localizator.GetTranslationByKey("Imported_File_Sucesfully_Message"), recievedFile.FileName.ToUpper());

                                    // The tag note is added on desktop only, singular for one tag
                                    // and plural for more. Example: 3 tags append the plural text
                                    // with 3 filling {0}; 0 tags append nothing.
                                    if (tags.Count() == 1 && !_teltaliaApplication.IsMobileVersion)
                                    {
                                        tagsText = tagsText + Environment.NewLine + Environment.NewLine + string.Format(Localizator.GetTranslationByKey("Imported_File_Succesfully_New_Tag_Text"), tags.Count);
                                    }
                                    if (tags.Count() > 1 && !_teltaliaApplication.IsMobileVersion)
                                    {
                                        tagsText = tagsText + Environment.NewLine + Environment.NewLine + string.Format(Localizator.GetTranslationByKey("Imported_File_Succesfully_New_Tags_Text"), tags.Count);
                                    }

                                    _warningDialog.Show(Localizator.GetTranslationByKey("Imported_Sucesfully_Title").ToUpper(), tagsText, () =>
                                    {
                                        Message = null;
                                    });
                                    break;
                                }
                            }

                            // Logged only on success, after the dialog is shown, with the file
                            // type name as the value.
                            _eventLogger.Log("ImportedFile", "Type", recievedFile.FileType.ToString());
                        }
                        else if (status == ImportingRecievedFileStatus.Error)
                        {
                            // On error the server's own title and message are shown as they are,
                            // after navigating away and closing the progress.
                            _navigationRequest("AnyView", null);
                            completed();

                            _warningDialog.Show(title, message, () => 
                            {
                                Message = null;
                            });
                        }
                        else
                        {
                            // Any other status is treated as progress, and its message updates the
                            // presenter while it stays open.
                            progress.Report(message);
                        }
                    });
                });
            },
            () => // on reject
            {
            },
            () => // on cancel
            {
            });
        }

        private bool canExecute_DownloadMessage(object o)
        {
            // Download is offered only for a loaded file that is not yet downloaded and not
            // expired.
            if (Message != null && Message.IsDownloaded == false && Message.HasExpired == false)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-evaluates only the delete command; the download command's state is not refreshed
        /// here.
        /// </summary>
        private void messageItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            DeleteMessageCommand.UpdateCanExecute();
        }
    }
}
