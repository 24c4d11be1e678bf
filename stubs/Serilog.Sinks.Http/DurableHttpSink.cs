// Stand-in for Serilog.Sinks.Http's DurableHttpUsingFileSizeRolledBuffers: events are kept in buffer files
// beside bufferBaseFileName and posted every 2 seconds as JSON arrays of at most 1000 events through the given
// IHttpClient. Only a post answered with a success status removes them from the buffer.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using Serilog.Configuration;
using Serilog.Core;
using Serilog.Debugging;
using Serilog.Events;
using Serilog.Formatting.Json;
using Serilog.Sinks.Http;

namespace Serilog
{
    /// <summary>
    /// Adds the durable HTTP sink to a logger configuration.
    /// </summary>
    public static class LoggerSinkConfigurationExtensions
    {
        public static LoggerConfiguration DurableHttpUsingFileSizeRolledBuffers(
            this LoggerSinkConfiguration sinkConfiguration,
            string requestUri,
            string bufferBaseFileName,
            long bufferFileSizeLimitBytes,
            IHttpClient httpClient,
            LogEventLevel restrictedToMinimumLevel = LogEventLevel.Verbose)
        {
            // The library's extension takes many more optional settings, such as batch limits, the
            // period and the formatters. This stub accepts only these and fixes the rest at 1000
            // events per post and a 2-second period.
            return sinkConfiguration.Sink(new DurableHttpSink(requestUri, bufferBaseFileName, bufferFileSizeLimitBytes, httpClient), restrictedToMinimumLevel);
        }
    }
}

namespace Serilog.Sinks.Http
{
    /// <summary>
    /// Appends each event as one JSON line to {base}-NNNNNN.json, starting a new file when the current one
    /// reaches the size limit, and ships the files oldest first.
    /// </summary>
    internal class DurableHttpSink : ILogEventSink, IDisposable
    {
        private const int BatchSize = 1000;
        private static readonly JsonValueFormatter _valueFormatter = new JsonValueFormatter(typeTagName: null);

        private readonly object _sync = new object();
        private readonly string _requestUri;
        private readonly string _folder;
        private readonly string _filePrefix;
        private readonly long _fileSizeLimit;
        private readonly IHttpClient _httpClient;
        private readonly Timer _timer;
        private int _shipping;

        public DurableHttpSink(string requestUri, string bufferBaseFileName, long fileSizeLimit, IHttpClient httpClient)
        {
            _requestUri = requestUri;
            _folder = Path.GetDirectoryName(Path.GetFullPath(bufferBaseFileName));
            _filePrefix = Path.GetFileName(bufferBaseFileName) + "-";
            _fileSizeLimit = fileSizeLimit;
            _httpClient = httpClient;
            Directory.CreateDirectory(_folder);
            _timer = new Timer(_ => ship(), null, TimeSpan.FromSeconds(2), TimeSpan.FromSeconds(2));
        }

        public void Emit(LogEvent logEvent)
        {
            string line = format(logEvent) + "\n";
            lock (_sync)
            {
                string[] files = bufferFiles();
                string file = files.LastOrDefault();
                // Buffer files only roll over here. The library also caps how many buffer files it
                // keeps and deletes the oldest beyond that cap, while this stub keeps every file
                // until its events are posted.
                if (file == null || new FileInfo(file).Length >= _fileSizeLimit)
                {
                    int next = file == null ? 0 : int.Parse(Path.GetFileNameWithoutExtension(file).Substring(_filePrefix.Length)) + 1;
                    file = Path.Combine(_folder, _filePrefix + next.ToString("D6") + ".json");
                }
                File.AppendAllText(file, line);
            }
        }

        /// <summary>
        /// Stops shipping without waiting for a post in flight; whatever was not posted stays in the buffer.
        /// </summary>
        public void Dispose()
        {
            _timer.Dispose();
            _httpClient.Dispose();
        }

        private string[] bufferFiles()
        {
            string[] files = Directory.GetFiles(_folder, _filePrefix + "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            return files;
        }

        /// <summary>
        /// Posts the buffered events; stops at the first failed post and tries again on the next tick.
        /// </summary>
        private void ship()
        {
            if (Interlocked.Exchange(ref _shipping, 1) == 1)
            {
                return;
            }
            try
            {
                string[] files;
                lock (_sync)
                {
                    files = bufferFiles();
                }
                foreach (string file in files)
                {
                    while (true)
                    {
                        List<string> batch;
                        lock (_sync)
                        {
                            batch = File.ReadLines(file).Take(BatchSize).ToList();
                        }
                        if (batch.Count > 0 && !post(batch))
                        {
                            // The library backs off for longer after repeated failures; here the
                            // next try is simply the next tick.
                            return;
                        }
                        lock (_sync)
                        {
                            // Events written meanwhile were appended after the ones just sent.
                            List<string> left = File.ReadLines(file).Skip(batch.Count).ToList();
                            if (left.Count == 0)
                            {
                                File.Delete(file);
                                break;
                            }
                            // The library records how far it has shipped in a separate bookmark
                            // file. This stub instead rewrites the buffer file without the lines
                            // just posted, and deletes the file once no lines are left.
                            File.WriteAllLines(file, left);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                SelfLog.WriteLine("Shipping logs to {0} failed: {1}", _requestUri, exception);
            }
            finally
            {
                Interlocked.Exchange(ref _shipping, 0);
            }
        }

        private bool post(List<string> batch)
        {
            byte[] body = Encoding.UTF8.GetBytes("[" + string.Join(",", batch) + "]");
            using (var content = new MemoryStream(body))
            using (HttpResponseMessage response = _httpClient.PostAsync(_requestUri, content, CancellationToken.None).GetAwaiter().GetResult())
            {
                return response.IsSuccessStatusCode;
            }
        }

        private static string format(LogEvent logEvent)
        {
            var json = new StringWriter();
            json.Write("{\"Timestamp\":\"");
            json.Write(logEvent.Timestamp.ToString("o"));
            json.Write("\",\"Level\":\"");
            json.Write(logEvent.Level);
            json.Write("\",\"MessageTemplate\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.MessageTemplate.Text, json);
            json.Write(",\"RenderedMessage\":");
            JsonValueFormatter.WriteQuotedJsonString(logEvent.RenderMessage(), json);
            if (logEvent.Exception != null)
            {
                json.Write(",\"Exception\":");
                JsonValueFormatter.WriteQuotedJsonString(logEvent.Exception.ToString(), json);
            }
            json.Write(",\"Properties\":{");
            string separator = "";
            foreach (var property in logEvent.Properties)
            {
                json.Write(separator);
                JsonValueFormatter.WriteQuotedJsonString(property.Key, json);
                json.Write(":");
                _valueFormatter.Format(property.Value, json);
                separator = ",";
            }
            json.Write("}}");
            return json.ToString();
        }
    }
}
