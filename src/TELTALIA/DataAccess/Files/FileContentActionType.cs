namespace TELTALIA.DataAccess.Files
{
    /// <summary>
    /// What an action does with the file of a FileContent row: upload it, download it, or delete
    /// it on the server or on this device.
    /// </summary>
    public enum FileContentActionType
    {
        AddFile,
        DownloadFile,
        DeleteFileOnServer,
        DeleteLocalFile
    }
}
