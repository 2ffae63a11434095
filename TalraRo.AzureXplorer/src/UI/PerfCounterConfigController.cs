/*
 * Loads the local machine's performance counter categories, and then the counters of a chosen
 * category. Each load runs on a background worker and is sorted by name. The result is stored in
 * the model only on success, and the callback always gets the error or null.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
	sealed class PerfCounterConfigController
	{
		public PerfCounterConfigController(PerformanceCounterConfiguration counter) {
			this.Model = new PerfCounterConfigModel(counter);
		}

	    public PerfCounterConfigModel Model { get; private set; }

		public void LoadCategories(System.Action<System.Exception> callback) {
			// Cleared first, so until the load completes the model holds no stale category list.
			this.Model.Categories = null;
			var bgWorker = new BackgroundWorker();
			bgWorker.DoWork += (sender, e) => {
				e.Result = PerformanceCounterCategory.GetCategories().OrderBy(x => x.CategoryName).ToArray();
			};
			bgWorker.RunWorkerCompleted += (sender, e) => {
				if (e.Error == null)
					this.Model.Categories = (PerformanceCounterCategory[]) e.Result;
				callback(e.Error);
			};
			bgWorker.RunWorkerAsync();
		}

	    public void LoadNames(PerformanceCounterCategory category, System.Action<System.Exception> callback) {
			this.Model.Counters = null;
			var bgWorker = new BackgroundWorker();
			bgWorker.DoWork += (sender, e) => {
				var instNames = category.GetInstanceNames();
				// For a category that has instances, counter names are read through the first
				// instance returned. A category with no instances is asked for its counters
				// directly.
				var ctrs = instNames.Length > 0 ? category.GetCounters(instNames[0]) : category.GetCounters();
				e.Result = ctrs.OrderBy(x => x.CounterName).ToArray();
			};
			bgWorker.RunWorkerCompleted += (sender, e) => {
				if (e.Error == null)
					this.Model.Counters = (PerformanceCounter[]) e.Result;
				callback(e.Error);
			};
			bgWorker.RunWorkerAsync();
		}
    }
}
