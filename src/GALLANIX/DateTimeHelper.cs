using System;

namespace GALLANIX
{
    /// <summary>
    /// Conversions between DateTime and unix times (seconds or milliseconds since 1970-01-01 UTC).
    /// </summary>
    public static class DateTimeHelper
    {
        private static readonly DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static long ToUnixTimeStampFromUtc(this DateTime utcTime)
        {
            return (long)(utcTime - _epoch).TotalSeconds;
        }

        public static long ToUnixTimeStampInMilisecondsFromUtc(DateTime utcTime)
        {
            return (long)(utcTime - _epoch).TotalMilliseconds;
        }

        public static DateTime FromUnixTimeStampToUtcTime(long seconds)
        {
            return _epoch.AddSeconds(seconds);
        }

        public static DateTime FromUnixTimeStampInMilisecondsToUtcTime(long miliseconds)
        {
            return _epoch.AddMilliseconds(miliseconds);
        }

        /// <summary>
        /// The day of the time, at midnight.
        /// </summary>
        public static DateTime GetDate(this DateTime time)
        {
            return time.Date;
        }
    }
}
