/*
 * Wraps a performance counters buffer configuration in a PerfCountersConfigModel exposed through
 * Model.
 */
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    internal class PerfCountersConfigController
    {
        public PerfCountersConfigModel Model { get; private set; }

        public PerfCountersConfigController(PerformanceCountersBufferConfiguration config)
        {
            Model = new PerfCountersConfigModel(config);
        }
    }
}
