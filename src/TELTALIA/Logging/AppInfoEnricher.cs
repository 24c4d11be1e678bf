/*
 * Stamps each log event with application facts, which are read from IHCVApplication each time an
 * event is enriched.
 */
using Serilog.Core;
using Serilog.Events;
using UnityEngine;

namespace TELTALIA.Logging
{
    /// <summary>
    /// Adds the application's version, edition and platform to every log entry.
    /// </summary>
    public class AppInfoEnricher : ILogEventEnricher
    {
        private readonly IHCVApplication _application;

        public AppInfoEnricher(IHCVApplication application)
        {
            _application = application;
        }

        public void Enrich(LogEvent logEvent, ILogEventPropertyFactory propertyFactory)
        {
            // AddPropertyIfAbsent leaves alone any property of the same name already set on the
            // event.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("ApplicationVersion", _application.ApplicationVersion));
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("IsMobileVersion", _application.IsMobileVersion));
            // Platform comes from Unity's Application.platform, not from IHCVApplication.
            logEvent.AddPropertyIfAbsent(propertyFactory.CreateProperty("Platform", Application.platform.ToString()));
        }
    }
}
