using System.Collections.Generic;
using Serilog;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Writes each event as one Information entry of its own logger, with EventName and the
    /// event's properties as properties of the entry.
    /// </summary>
    public class EventLogger : IEventLogger
    {
        private readonly ILogger _logger;

        public EventLogger(ILogger logger)
        {
            _logger = logger;
        }

        public void Log(string eventName, Dictionary<string, string> properties = null)
        {
            var logger = _logger;
            foreach (var property in properties ?? new Dictionary<string, string>())
            {
                logger = logger.ForContext(property.Key, property.Value);
            }
            logger.Information("{EventName}", eventName);
        }

        public void Log(string eventName, string propertyName, string propertyValue)
        {
            Log(eventName, new Dictionary<string, string>() { { propertyName, propertyValue } });
        }
    }
}
