using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using Xunit;

namespace CloudXplorer.Tests
{
	/// <summary>
	/// The one WinForms thread of a test run, with a main window as the program has. Mono marshals
	/// every WinForms synchronization context to the first UI thread of the process, so jobs that
	/// await on a second UI thread never resume: every test runs its UI jobs here.
	/// </summary>
	internal static class UiThread
	{
		private static Form main;

		public static void Run(Func<HandleRef, Task> job)
		{
			lock (typeof(UiThread))
			{
				if (main == null)
				{
					var ready = new ManualResetEvent(false);
					var thread = new Thread(() =>
					{
						main = new Form { Text = "main", ShowInTaskbar = false };
						main.Load += (s, e) => { ApplicationHelper.Initialize(main.Handle); ready.Set(); };
						Application.Run(main);
					}) { IsBackground = true };
					thread.SetApartmentState(ApartmentState.STA);
					thread.Start();
					ready.WaitOne();
				}
			}

			var done = new TaskCompletionSource<bool>();
			main.BeginInvoke((Action)(async () =>
			{
				try { await job(new HandleRef(main, main.Handle)); done.SetResult(true); }
				catch (Exception ex) { done.SetException(ex); }
			}));
			Assert.True(done.Task.Wait(TimeSpan.FromMinutes(2)));
		}
	}
}
