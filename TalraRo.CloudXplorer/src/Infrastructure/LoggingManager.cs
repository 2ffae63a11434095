using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Net;

using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer
{
    /// <summary>
    /// Keeps the most recent log lines in memory for the log viewer.
    /// </summary>
    [Export(typeof(ILog))]
    [Export]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class LoggingManager : ILog
    {
        private const int MaxLines = 5000;

        private readonly Queue<string> lines = new Queue<string>();

        public IEnumerable<string> GetLoggingLines()
        {
            lock (this.lines)
            {
                return this.lines.ToArray();
            }
        }

        public void Info(string message)
        {
            this.Add("INFO", message);
        }

        public void Warning(string message)
        {
            this.Add("WARNING", message);
        }

        public void Error(string message)
        {
            this.Add("ERROR", message);
        }

        public void Exception(Exception exception)
        {
            this.Add("EXCEPTION", exception.ToString());
        }

        public void LogRequest(WebRequest request)
        {
            this.Add("REQUEST", request.Method + " " + request.RequestUri);
        }

        public void LogResponse(WebResponse response)
        {
            var http = response as HttpWebResponse;
            this.Add("RESPONSE", (http != null ? (int)http.StatusCode + " " : string.Empty) + response.ResponseUri);
        }

        private void Add(string level, string message)
        {
            var line = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss} {1}: {2}", DateTime.Now, level, message);
            lock (this.lines)
            {
                this.lines.Enqueue(line);
                while (this.lines.Count > MaxLines)
                {
                    this.lines.Dequeue();
                }
            }
        }
    }
}
