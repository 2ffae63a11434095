using System;
using System.Collections.Generic;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.LogViewer
{
    /// <summary>
    /// Reads one kind of diagnostics log of a deployment between From and To, page by page,
    /// handing each page to ProgressCallback until it returns false.
    /// </summary>
    internal abstract class LogLoaderBase
    {
        private readonly Dictionary<string, string> cache = new Dictionary<string, string>(StringComparer.Ordinal);

        public IStorageAccount Account { get; set; }

        public Deployment Deployment { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }

        public Func<List<LogEntry>, bool> ProgressCallback { get; set; }

        public abstract void Execute();

        /// <summary>
        /// Gives one shared instance per distinct value, so the many repeated role and instance
        /// names of a log are held once.
        /// </summary>
        protected string GetCachedValue(string value)
        {
            if (value == null)
            {
                return null;
            }
            string cached;
            if (!cache.TryGetValue(value, out cached))
            {
                cache[value] = cached = value;
            }
            return cached;
        }
    }
}
