using System.Collections.Generic;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Records what the user does (a named event with optional properties) for the server's
    /// event log.
    /// </summary>
    public interface IEventLogger
    {
        void Log(string eventName, Dictionary<string, string> properties = null);

        void Log(string eventName, string propertyName, string propertyValue);
    }
}
