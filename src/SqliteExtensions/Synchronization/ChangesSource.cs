namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Where new changes were made: on this device or on the server.
    /// </summary>
    public enum ChangesSource
    {
        Local,
        Server
    }
}
