namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of the view RecievedFileBrowse: a received file, whether its content is stored, and
    /// the folder of a downloaded package.
    /// </summary>
    public class RecievedFileBrowse : RecievedFile
    {
        public int is_downloaded { get; set; }
        public string directory_path { get; set; }
    }
}
