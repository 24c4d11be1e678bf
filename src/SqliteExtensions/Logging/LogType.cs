namespace SqliteExtensions.Logging
{
    /// <summary>
    /// The kind of change a log entry records. The values are stored in the log tables and read by
    /// raw SQL (0 = insert, 1 = update, 2 = delete); Create is another name for Insert.
    /// </summary>
    public enum LogType
    {
        Insert = 0,
        Update = 1,
        Delete = 2,
        Create = Insert
    }
}
