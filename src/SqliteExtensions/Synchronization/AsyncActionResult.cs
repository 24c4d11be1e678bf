namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Succesfull and Sucess are other names for Succes.
    /// </summary>
    public enum AsyncActionResult
    {
        Succes,
        Error,
        Succesfull = Succes,
        Sucess = Succes
    }
}
