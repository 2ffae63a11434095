/*
 * Gives an event-log configuration dialog its own copy of a buffer configuration, so edits made
 * through Config leave the passed object unchanged.
 */
using System.Reflection;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature="properties renaming")]
    internal class WindowsEventLogsConfigModel
    {
        public WindowsEventLogsBufferConfiguration Config { get; private set; }

        public WindowsEventLogsConfigModel(WindowsEventLogsBufferConfiguration config)
        {
            this.Config = new WindowsEventLogsBufferConfiguration()
                              {
                                  BufferQuotaInMB = config.BufferQuotaInMB,
                                  ScheduledTransferPeriod = config.ScheduledTransferPeriod,
                                  ScheduledTransferLogLevelFilter = config.ScheduledTransferLogLevelFilter
                              };

            // Data source names are added one by one into the new instance's collection, so the
            // original list is not shared.
            foreach (string eventLogName in config.DataSources)
            {
                Config.DataSources.Add(eventLogName);
            }
        }
    }
}
