namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Succesfull and CompletedSuccesfully are other names for Succes.
    /// </summary>
    public enum SynchronizationResult
    {
        Succes,
        Error,
        Succesfull = Succes,
        CompletedSuccesfully = Succes
    }
}
