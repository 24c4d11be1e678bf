/*
 * Exposes the club icon as bytes, backed by a file on disk and a FileContent row in the
 * synchronized database. Reading looks up the row by its fixed id and returns the file's bytes.
 * Writing replaces the file, then inserts, updates or deletes the row through
 * SynchronizationService. When the service reports a finished async action for this file content,
 * PropertyChanged fires for ClubIcon so bound views read it again.
 */
using System.ComponentModel;
using System.IO;
using System.Linq;
using SqliteExtensions.Synchronization;
using TELTALIA.DataAccess.AsyncActionProviders;
using FileContent = TELTALIA.Models.Queryable.FileContent;

namespace TELTALIA
{
    /// <summary>
    /// User settings kept in the synchronized database, so that every device of the user has them.
    /// The club icon is a FileContent file with a fixed id, which synchronization uploads and downloads.
    /// </summary>
    public class SynchronizedUserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Every device uses the same id, so they all find the same row.
        /// </summary>
        private const string clubIconId = "club-icon";

        private readonly SynchronizationService _syncService;
        private readonly IHCVApplication _application;

        public event PropertyChangedEventHandler PropertyChanged;

        public SynchronizedUserSettings(SynchronizationService syncService, IHCVApplication application)
        {
            _syncService = syncService;
            _application = application;
            // The parameter is cast with as, so actions with other parameter types or other ids
            // are ignored; one for the club icon, such as its download finishing, makes views read
            // the new bytes.
            _syncService.AsyncActionCompleted += (data) =>
            {
                if ((data as FileContenActionParameter)?.FileContentId == clubIconId)
                {
                    notifyPropertyChanged("ClubIcon");
                }
            };
        }

        /// <summary>
        /// The image bytes, or null when there is no icon (or its file is not downloaded yet).
        /// </summary>
        public byte[] ClubIcon
        {
            get
            {
                var row = getRow();
                var path = row == null ? null : getPath(row);
                // Each read goes to disk: no row, or a file not on disk yet, gives null.
                return path != null && File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            set
            {
                var row = getRow();
                // The old file goes first, whether the icon is being replaced or removed.
                if (row != null && File.Exists(getPath(row)))
                {
                    File.Delete(getPath(row));
                }
                if (value == null)
                {
                    if (row != null)
                    {
                        _syncService.Delete(row);
                    }
                }
                else
                {
                    // A fresh row with the fixed id; its name only supplies the .png extension, so
                    // the file is AppDataFolder/files/club-icon.png.
                    var newRow = new FileContent() { id = clubIconId, name = "ClubIcon.png" };
                    // The files folder may not exist yet on the first write.
                    Directory.CreateDirectory(Path.GetDirectoryName(getPath(newRow)));
                    // The bytes are on disk before the row is inserted or updated.
                    File.WriteAllBytes(getPath(newRow), value);
                    // Insert when no row existed, otherwise Update of the row with the same id.
                    if (row == null)
                    {
                        _syncService.Insert(newRow);
                    }
                    else
                    {
                        _syncService.Update(newRow);
                    }
                }
                // Raised for removal too, so views drop the old image.
                notifyPropertyChanged("ClubIcon");
            }
        }

        private FileContent getRow()
        {
            // FirstOrDefault gives null when no icon row exists.
            return _syncService.Query<FileContent>("SELECT * FROM FileContent WHERE id = @id", new { id = clubIconId }).FirstOrDefault();
        }

        private string getPath(FileContent row)
        {
            return Path.Combine(_application.AppDataFolder, "files", row.id + Path.GetExtension(row.name));
        }

        private void notifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
