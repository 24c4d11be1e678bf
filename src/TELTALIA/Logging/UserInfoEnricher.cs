using Serilog.Core;
using Serilog.Events;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Adds the signed-in user's id to every log entry; with no UserSettings (nobody signed in) it
    /// adds nothing.
    /// </summary>
    public class UserInfoEnricher : ILogEventEnricher
    {
        public IUserSettings UserSettings { get; set; }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            var userSettings = UserSettings;
            if (userSettings != null)
            {
                logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("UserId", userSettings.UserId));
            }
        }
    }
}
