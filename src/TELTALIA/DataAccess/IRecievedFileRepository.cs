using System;
using System.Collections.Generic;
using TELTALIA.Models;

namespace TELTALIA.DataAccess
{
    /// <summary>
    /// The files other users sent, and the packages among them that were downloaded.
    /// </summary>
    public interface IRecievedFileRepository
    {
        void AddRange(IEnumerable<RecievedFile> files);
        void Update(RecievedFile file);
        void Remove(RecievedFile file);
        RecievedFile GetById(Guid id);
        IEnumerable<RecievedFile> GetAllNotDeletedBySentTimeDescending();
        IEnumerable<RecievedFile> GetAllDownloadedPackageBySentTime();
        RecievedFile GetLastRecieved();

        /// <summary>
        /// Extracts the archive; null on success, else a message.
        /// </summary>
        string AddDownoadedPackage(RecievedFile recievedFile, string archiveFilePath);
        void RemoveDownoadedPackage(RecievedFile recievedFile);
    }
}
