/*
 * Supplies degrees of parallelism for uploads, downloads and deletes, taken from user preferences
 * or capped by the processor count. It also holds a stream copy buffer size and a way to drop a
 * task without observing its failure.
 */
using System;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Infrastructure;

namespace TalraRo.CloudXplorer.Common
{
	public static class TaskHelper
	{
		public static int UploadDop
		{
			// When multiple threads are enabled, the preference multiplies the processor count, so
			// 8 processors with a setting of 2 give 16. Otherwise items go one at a time.
			get => IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForUploads
				? Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismUploads
				: 1;
		}

		public static int DownloadDop
		{
			get => IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForDownloads
				? Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismDownloads
				: 1;
		}

		/// <summary>
		/// This is the processor count, capped at 16.
		/// </summary>
		public static int Dop => Math.Min(Environment.ProcessorCount, 16);

		public static int DeleteDop => Dop;

		/// <summary>Bytes copied per read when a stream is copied by hand.</summary>
		public const int BufferSize = 81920;

		/// <summary>
		/// The method is async void, so the caller cannot await it. Any exception from the task is
		/// caught and discarded.
		/// </summary>
		public static async void Forget(this Task task)
		{
			try
			{
				await task.ConfigureAwait(false);
			}
			catch (Exception)
			{
			}
		}
	}
}
