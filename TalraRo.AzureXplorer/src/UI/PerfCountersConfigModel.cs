/*
 * Wraps a working copy of a performance-counter buffer configuration, so edits made to Config
 * leave the configuration passed in unchanged.
 */
using System.Reflection;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class PerfCountersConfigModel
    {
        public PerformanceCountersBufferConfiguration Config { get; private set; }

        public PerfCountersConfigModel(PerformanceCountersBufferConfiguration config)
        {
            // Only the buffer quota and transfer period are copied from the given settings.
            this.Config = new PerformanceCountersBufferConfiguration 
            { 
                BufferQuotaInMB = config.BufferQuotaInMB,
                ScheduledTransferPeriod = config.ScheduledTransferPeriod
            };

            // make a copy so we don't change the settings when cancelling!
            foreach (var m in config.DataSources)
            {
                // Only the counter specifier and sample rate are carried into each new entry.
                this.Config.DataSources.Add(new PerformanceCounterConfiguration
                    {
                        CounterSpecifier = m.CounterSpecifier,
                        SampleRate = m.SampleRate
                    });
            }
        }
    }
}
