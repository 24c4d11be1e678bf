/*
 * Carries the server's UTC time and a list of logs from a findAll sync response.
 */
using System;
using System.Collections.Generic;

using SqliteExtensions.Logging;

namespace TELTALIA.DataAccess
{
    public class FindAllResponse
    {
        public DateTime UtcTime { get; set; }
        public List<Log> Logs { get; set; }
    }
}
