namespace TELTALIA.Models.Queryable
{
    /// <summary>
    /// A row of FileContent, a file of a scene; the extension of name is the extension of the stored file.
    /// </summary>
    public class FileContent
    {
        public string id { get; set; }
        public string name { get; set; }
    }
}
