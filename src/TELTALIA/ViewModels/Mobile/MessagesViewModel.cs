/*
 * Mobile messages screen that reuses the shared view model and only rewords the note shown after a
 * received file is downloaded, naming the file in upper case.
 */
using System;
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.DataAccess;
using TELTALIA.Models;

namespace TELTALIA.ViewModels.Mobile
{
    public class MessagesViewModel : Shared.MessagesViewModel
    {
        public MessagesViewModel(IRecievedFileRepository recievedFileRepository, IShareService shareService, IUserSettings userSettings,
        IOptionDialogPresenter optionDialog, Localizator localizator)
        : base(recievedFileRepository, shareService, userSettings, optionDialog, localizator)
        {
        }

        protected override string getFileDownloadedMessage(RecievedFile recievedFile)
        {
            // Example: a file named drill.pdf gives "The file DRILL.PDF is now in your filelist."
            return $"The file {recievedFile.FileName.ToUpper()} is now in your filelist.";
        }
    }
}
