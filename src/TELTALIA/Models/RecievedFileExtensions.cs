namespace TELTALIA.Models
{
    /// <summary>
    /// Helpers for received files.
    /// </summary>
    public static class RecievedFileExtensions
    {
        /// <summary>
        /// The server id of the file, or null when there is no file.
        /// </summary>
        public static long? NullOrServerFileId(this RecievedFile recievedFile)
        {
            return recievedFile?.ServerFileId;
        }
    }
}
