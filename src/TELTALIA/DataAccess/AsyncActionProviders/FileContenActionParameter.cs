namespace TELTALIA.DataAccess.AsyncActionProviders
{
    /// <summary>
    /// A queued transfer or deletion of a FileContent file. The local file is
    /// files/{FileContentId}{extension of FileName}; ActionType is a FileContentActionType.
    /// </summary>
    public class FileContenActionParameter
    {
        public string FileContentId { get; set; }
        public string FileName { get; set; }
        public int ActionType { get; set; }
    }
}
