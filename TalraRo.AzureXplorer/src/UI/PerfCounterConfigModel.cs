using System.Diagnostics;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
    internal class PerfCounterConfigModel
    {
        public PerfCounterConfigModel(PerformanceCounterConfiguration counter)
        {
            this.Counter = counter ?? new PerformanceCounterConfiguration();
        }

        /// <summary>
        /// The counter being edited; the dialog writes its specifier and sample rate on OK.
        /// </summary>
        public PerformanceCounterConfiguration Counter { get; private set; }

        /// <summary>
        /// The machine's counter categories; null until loaded.
        /// </summary>
        public PerformanceCounterCategory[] Categories { get; set; }

        /// <summary>
        /// The counters of the chosen category; null until loaded.
        /// </summary>
        public PerformanceCounter[] Counters { get; set; }
    }
}
