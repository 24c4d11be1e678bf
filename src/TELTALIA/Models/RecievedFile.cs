using System;

namespace TELTALIA.Models
{
    /// <summary>
    /// A file another user sent to this one. The dates are unix times in seconds (UTC); Id is made
    /// from ServerFileId.
    /// </summary>
    public class RecievedFile
    {
        public Guid Id { get; set; }

        public long ServerFileId { get; set; }

        public string SentFromEmail { get; set; }

        public long SentFromId { get; set; }

        public string Message { get; set; }

        public string FileName { get; set; }

        public long SentDate { get; set; }

        public long RecievedDate { get; set; }

        public long ExpirationDate { get; set; }

        public RecievedFileType FileType { get; set; }

        public Guid? SceneId { get; set; }

        public bool HasExpired { get; set; }

        public bool IsDownloaded { get; set; }

        public string RelativeDirectoryPath { get; set; }
    }
}
