namespace TELTALIA.DataAccess
{
    /// <summary>
    /// How importing a received file ended.
    /// </summary>
    public enum ImportingRecievedFileStatus
    {
        Succesfull,
        Error
    }
}
