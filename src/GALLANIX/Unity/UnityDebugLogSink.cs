/*
 * Serilog sink that renders each log event and writes it to the Unity console at a matching
 * severity.
 */
using System;
using UnityEngine;
using Serilog.Core;
using Serilog.Events;

namespace GALLANIX.Unity
{
    public class UnityDebugLogSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            if (logEvent == null)
                throw new ArgumentNullException("logEvent");

            // Renders the message template with its property values. An attached exception is then
            // appended in full on its own line.
            var message = logEvent.RenderMessage(formatProvider: null);

            if (logEvent.Exception != null)
            {
                message += string.Format("\nException: {0}", logEvent.Exception);
            }

            // Verbose, Debug and Information go to Debug.Log, Warning to Debug.LogWarning, and
            // Error and Fatal to Debug.LogError. Any other level value falls back to Debug.Log.
            switch (logEvent.Level)
            {
                case LogEventLevel.Verbose:
                case LogEventLevel.Debug:
                case LogEventLevel.Information:
                    Debug.Log(message);
                    break;
                case LogEventLevel.Warning:
                    Debug.LogWarning(message);
                    break;
                case LogEventLevel.Error:
                case LogEventLevel.Fatal:
                    Debug.LogError(message);
                    break;
                default:
                    Debug.Log(message);
                    break;
            }
        }
    }
}
