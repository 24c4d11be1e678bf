using System;

namespace SqliteExtensions.Synchronization
{
    /// <summary>
    /// Represents the response when assyncronous synchronization logs are requested
    /// </summary>
    public class GetLogsResponse
    {
        /// <summary>
        /// Represents the date of the last restore point of the database on server
        /// </summary>
        public DateTime ServerTime { get; set; }
    }
}
