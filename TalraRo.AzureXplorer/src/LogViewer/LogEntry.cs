/*
 * Holds one diagnostic log row as plain settable properties: the two table keys, an event tick
 * count, the provider, an optional event id, the message, a numeric level, and the source and
 * source role.
 */
namespace TalraRo.AzureXplorer.LogViewer
{
    using TalraRo.AzureXplorer.Services;
    using Microsoft.WindowsAzure.Diagnostics;

    /// <summary>
    /// A representation of a diagnostic entry.
    /// </summary>
    internal class LogEntry
    {
        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public long EventTickCount { get; set; }

        public string ProviderName { get; set; }

        public int? EventId { get; set; }

        public string Message { get; set; }

        public int Level { get; set; }

        public string Source { get; set; }

        public string SourceRole { get; set; }
    }
}
