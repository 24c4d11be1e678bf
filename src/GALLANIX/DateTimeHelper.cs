using System;

namespace GALLANIX
{
    /// <summary>
    /// Conversions between UTC times and Unix time stamps (seconds or milliseconds since
    /// 1970-01-01 UTC), and the date part of a time.
    /// </summary>
    public static class DateTimeHelper
    {
        public static DateTime FromUnixTimeStampToUtcTime(long seconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(seconds).UtcDateTime;
        }

        public static DateTime FromUnixTimeStampInMilisecondsToUtcTime(long miliseconds)
        {
            return DateTimeOffset.FromUnixTimeMilliseconds(miliseconds).UtcDateTime;
        }

        public static long ToUnixTimeStampFromUtc(this DateTime utcTime)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc)).ToUnixTimeSeconds();
        }

        public static long ToUnixTimeStampInMilisecondsFromUtc(DateTime utcTime)
        {
            return new DateTimeOffset(DateTime.SpecifyKind(utcTime, DateTimeKind.Utc)).ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// The same day at midnight, so times of one day compare equal.
        /// </summary>
        public static DateTime GetDate(this DateTime value)
        {
            return value.Date;
        }
    }
}
