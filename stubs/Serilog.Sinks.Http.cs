// Replaces Serilog.Sinks.Http, which no registry here serves: batches of events POSTed as one JSON array.
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Serilog.Configuration;
using Serilog.Events;
using Serilog.Formatting.Json;
using Serilog.Sinks.PeriodicBatching;

namespace Serilog.Sinks.Http
{
    public static class HttpSinkExtensions
    {
        /// <summary>
        /// Only the URI is taken; the real Http() also accepts the period, formatters, minimum
        /// level and HttpClient, which stay fixed here.
        /// </summary>
        public static LoggerConfiguration Http(this LoggerSinkConfiguration loggerConfiguration, string requestUri)
        {
            return loggerConfiguration.Sink(new PeriodicBatchingSink(new HttpSink(requestUri), new PeriodicBatchingSinkOptions()));
        }
    }

    public sealed class HttpSink : IBatchedLogEventSink
    {
        private static readonly HttpClient Client = new HttpClient();

        private readonly JsonFormatter formatter = new JsonFormatter(renderMessage: true);

        private readonly string requestUri;

        public HttpSink(string requestUri)
        {
            this.requestUri = requestUri;
        }

        public async Task EmitBatchAsync(IEnumerable<LogEvent> batch)
        {
            var json = new StringWriter();
            var separator = "[";
            foreach (var logEvent in batch)
            {
                json.Write(separator);
                formatter.Format(logEvent, json);
                separator = ",";
            }

            json.Write("]");
            var response = await Client.PostAsync(requestUri, new StringContent(json.ToString(), Encoding.UTF8, "application/json"));
            response.EnsureSuccessStatusCode();
        }

        public Task OnEmptyBatchAsync()
        {
            return Task.CompletedTask;
        }
    }
}
