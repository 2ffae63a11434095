using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;

namespace TalraRo.TableXplorer.Common.Logging
{
    /// <summary>
    /// The application's log: messages, errors and the HTTP requests and responses of the storage
    /// clients, kept in memory (the newest MaxLines lines) for the request log form and written to
    /// the trace listeners.
    /// </summary>
    public class LoggingManager : ILog
    {
        public const int MaxLines = 5000;

        private readonly LinkedList<string> m_lines = new LinkedList<string>();

        public void Info(string message)
        {
            Add("INFO", message);
        }

        public void Warning(string message)
        {
            Add("WARNING", message);
        }

        public void Error(string message)
        {
            Add("ERROR", message);
        }

        public void Exception(Exception exception)
        {
            Add("EXCEPTION", exception == null ? string.Empty : exception.ToString());
        }

        public void LogRequest(WebRequest request)
        {
            if (request == null)
            {
                return;
            }
            var lines = new List<string> { string.Format(CultureInfo.InvariantCulture, "{0} {1}", request.Method, request.RequestUri) };
            AddHeaders(lines, request.Headers);
            Add("REQUEST", string.Join(Environment.NewLine, lines));
        }

        public void LogRequest(string method, Uri uri, IDictionary<string, string> headers)
        {
            var lines = new List<string> { string.Format(CultureInfo.InvariantCulture, "{0} {1}", method, uri) };
            lines.AddRange(headers.Select(h => string.Format(CultureInfo.InvariantCulture, "  {0}: {1}", h.Key, h.Value)));
            Add("REQUEST", string.Join(Environment.NewLine, lines));
        }

        public void LogResponse(WebResponse response)
        {
            if (response == null)
            {
                return;
            }
            var http = response as HttpWebResponse;
            var lines = new List<string> { http != null
                ? string.Format(CultureInfo.InvariantCulture, "{0} {1} {2}", (int)http.StatusCode, http.StatusDescription, http.ResponseUri)
                : response.ResponseUri.ToString() };
            AddHeaders(lines, response.Headers);
            Add("RESPONSE", string.Join(Environment.NewLine, lines));
        }

        /// <summary>
        /// A copy of the kept lines, oldest first.
        /// </summary>
        public IList<string> GetLoggingLines()
        {
            lock (m_lines)
            {
                return new List<string>(m_lines);
            }
        }

        private static void AddHeaders(List<string> lines, WebHeaderCollection headers)
        {
            if (headers == null)
            {
                return;
            }
            foreach (string key in headers.AllKeys)
            {
                // The shared key signature is not written to the log.
                lines.Add(string.Format(CultureInfo.InvariantCulture, "  {0}: {1}", key,
                    string.Equals(key, "Authorization", StringComparison.OrdinalIgnoreCase) ? "..." : headers[key]));
            }
        }

        private void Add(string level, string message)
        {
            var text = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2}", DateTime.Now, level, message);
            System.Diagnostics.Trace.WriteLine(text);
            lock (m_lines)
            {
                foreach (var line in text.Split(new[] { Environment.NewLine, "\n" }, StringSplitOptions.None))
                {
                    m_lines.AddLast(line);
                }
                while (m_lines.Count > MaxLines)
                {
                    m_lines.RemoveFirst();
                }
            }
        }
    }
}
