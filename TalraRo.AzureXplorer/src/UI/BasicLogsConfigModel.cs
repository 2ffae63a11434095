/*
 * Holds an editable copy of a basic logs buffer configuration. The constructor copies the quota,
 * transfer period and log level filter into a new object, so changes to Config leave the passed
 * object as it was. A null argument throws.
 */
using System.Reflection;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class BasicLogsConfigModel
    {
        public BasicLogsBufferConfiguration Config { get; private set; }

        public BasicLogsConfigModel(BasicLogsBufferConfiguration config)
        {
            var bufferConfig = new BasicLogsBufferConfiguration
            {
                BufferQuotaInMB = config.BufferQuotaInMB,
                ScheduledTransferPeriod = config.ScheduledTransferPeriod,
                ScheduledTransferLogLevelFilter = config.ScheduledTransferLogLevelFilter,
            };
            Config = bufferConfig;
        }
    }
}
