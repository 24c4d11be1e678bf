namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of DownloadedRecievedPackage: the folder, relative to the data folder, a received
    /// package was extracted to.
    /// </summary>
    public class DownloadedRecievedPackage
    {
        public string id { get; set; }
        public string directory_path { get; set; }
    }
}
