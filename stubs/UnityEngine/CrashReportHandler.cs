// Stand-in for Unity's crash reporting (UnityEngine.CrashReportHandler): it keeps the metadata a report would carry.
using System.Collections.Generic;

namespace UnityEngine.CrashReportHandler
{
    /// <summary>Metadata for crash reports; no report is sent from here.</summary>
    public static class CrashReportHandler
    {
        private static readonly Dictionary<string, string> _userMetadata = new Dictionary<string, string>();

        public static void SetUserMetadata(string key, string value)
        {
            _userMetadata[key] = value;
        }
    }
}
