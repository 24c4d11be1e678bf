using System.Collections.Generic;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Records usage events (such as "PdfCreated" or "FileShared") by name, with no property, one
    /// property, or a set of properties.
    /// </summary>
    public interface IEventLogger
    {
        void Log(string eventName);
        void Log(string eventName, Dictionary<string, string> properties);
        void Log(string eventName, string propertyName, string propertyValue);
    }
}
