/*
 * Wraps one RecievedFile for a list row, copying its sender, name, message, type and download
 * state, and works out the whole days left until expiry along with a localized label.
 */
using GALLANIX;
using GALLANIX.Localization;
using GALLANIX.MVVM;
using TELTALIA.Models;
using System;

namespace TELTALIA.ViewModels.Shared
{
    public class MessageItemViewModel : BaseViewModel
    {
        public string FromEmail { get; set; }
        public int DayUntilExpiration { get; set; }
        public string ExpirationText { get; set; }
        public string Name { get; set; }
        public string Message { get; set; }
        public RecievedFile File { get { return _recievedFile; } }
        /// <summary>
        /// IsDownloaded and IsSelected raise change notifications; the other properties are set
        /// once in the constructor.
        /// </summary>
        public bool IsDownloaded { get { return _isDownloaded; } set { _isDownloaded = value; NotifyPropertyChanged("IsDownloaded"); } }
        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; NotifyPropertyChanged("IsSelected"); } }
        public bool HasExpired { get; set; }
        public RecievedFileType FileType { get; set; }

        RecievedFile _recievedFile;
        bool _isDownloaded;
        bool _isSelected;

        public MessageItemViewModel(RecievedFile recievedFile, Localizator localizator)
        {
            _recievedFile = recievedFile;

            FromEmail = recievedFile.SentFromEmail;
            Message = recievedFile.Message;
            Name = recievedFile.FileName;

            // ExpirationDate is treated as Unix seconds. The gap to now becomes a TimeSpan; for
            // example, 277200 s (3 days 5 hours) gives Days 3.
            TimeSpan timeLeft = new TimeSpan(0, 0, (int)(recievedFile.ExpirationDate - DateTimeHelper.ToUnixTimeStampFromUtc(DateTime.UtcNow)));
            // The stored HasExpired flag takes precedence over the computed time. An unflagged
            // file that is past its date still gets 0, because negative days are clamped.
            if (recievedFile.HasExpired)
            {
                HasExpired = true;
                DayUntilExpiration = 0;
            }
            else
            {
                HasExpired = false;
                if (timeLeft.Days < 0)
                {
                    DayUntilExpiration = 0;
                }
                else
                {
                    DayUntilExpiration = timeLeft.Days;
                }
            }
            ExpirationText = string.Format(localizator.GetTranslationByKey("Days_Until_Expiration_Text"), DayUntilExpiration);
            IsDownloaded = recievedFile.IsDownloaded;
            FileType = recievedFile.FileType;
        }
    }
}
