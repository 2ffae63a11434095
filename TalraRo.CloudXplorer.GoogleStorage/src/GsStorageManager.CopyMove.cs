/*
 * Copies, moves or renames one entry of the shared workItems list from the source container to the
 * target, and is run once per index. Progress updates and prompts are sent to the UI thread
 * through dataContext.Context.Send. The calls for all items share TokenSource for cancellation,
 * the itemsSoFar counter, and the overwriteAll and skipAll flags. A 409 conflict asks the user to
 * skip or overwrite, and that answer can apply to every remaining item. For Move and Rename the
 * source object is deleted once the copy succeeds.
 */
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using System;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage
{
	using TalraRo.CloudXplorer.Common;
	using TalraRo.CloudXplorer.Common.Infrastructure;
	using TalraRo.CloudXplorer.Common.Interop;
	using TalraRo.CloudXplorer.Common.Logging;
	using TalraRo.CloudXplorer.Common.UI;
	using TalraRo.CloudXplorer.GoogleStorage.Helpers;
	using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
	using TalraRo.CloudXplorer.GoogleStorage.Properties;
	using System.IO;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;

	public partial class GsStorageManager : IStorageManager
	{
		#region Private Members

		private async Task CopyObjectsInternalAsyncCore(int index)
		{
			var dataContext = DataContext;
			var request = dataContext.Dialog;
			var item = (ObjectItem)workItems[index];
			// A placeholder that is moved or renamed changes its parent's listing, so the parent
			// is refreshed at once.
			if (item.IsPlaceholder && dataContext.OperationType != StorageOperationType.Copy)
				NotificationManager.ChangeNotify(NotificationEvent.ChildrenChanged, item.GetParent());

			var relativeName = GetRelativePath(item, dataContext.Source);
			// Copying into the same container adds the Copy resource string to the name, e.g.
			// "a.txt" becomes "a - " + Resources.Copy + ".txt".
			if (dataContext.Source.Equals(dataContext.Target))
				relativeName = string.Format("{0} - {1}{2}", Path.GetFileNameWithoutExtension(relativeName), Resources.Copy, Path.GetExtension(relativeName));

			if (!item.IsPlaceholder)
			{
				dataContext.Context.Send(o =>
					{
						// The dialog shows "prefix:relativeName". The prefix is the Root resource
						// for a bucket source, otherwise the source name shortened by
						// FormatEllipsis(…, 10).
						request.ItemPath = string.Format("{0}:{1}", dataContext.Source is BucketItem ? Resources.Root : FormatHelper.FormatEllipsis(dataContext.Source.Name, 10), relativeName);
						if (request.IsCancelled)
							TokenSource.Cancel();
					}, null);
			}
			else if (dataContext.OperationType != StorageOperationType.Rename)
				NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new FolderItem(ObjectHelper.GetTargetFolder(dataContext.Target, relativeName)));

			// Stop before any network call if the dialog was cancelled.
			TokenSource.Token.ThrowIfCancellationRequested();
			GsObject target = null;

			try
			{
				target = ObjectHelper.GetTargetObject(dataContext.Target, relativeName);
				// The first attempt passes true only for a real object when "overwrite all" is not
				// set. Each retry after a conflict passes false.
				var overwrite = !item.IsPlaceholder && !overwriteAll;

				while (true)
				{
					try
					{
						await target.CopyFromAsync(item.Object, overwrite);
						break;
					}
					catch (GoogleStorageException exc)
					{
						Log.Exception(exc);
						// 409 -> target already exists
						if (exc.HttpErrorCode == (int)HttpStatusCode.Conflict)
						{
							if (skipAll)
							{
								// Skipped items still count as processed so the progress can reach
								// the total.
								Interlocked.Increment(ref itemsSoFar);
								return;
							}
							else if (!overwriteAll)
							{
								var skip = false;
								// The lock lets only one item prompt at a time. Inside the prompt
								// the flags are checked again because another item's prompt may
								// have set them.
								lock (dataContext.Context)
								{
									dataContext.Context.Send(o =>
										{
											bool result = false;
											if (TokenSource.IsCancellationRequested || overwriteAll || skipAll)
												return;
											switch (TaskDialogHelper.RequestOverwriteObject(request.Handle, relativeName, out result))
											{
												case DialogResult.Cancel:
													TokenSource.Cancel();
													break;
												case DialogResult.Ignore:
													skip = true;
													break;
											}
											// The out value is the "apply to all" choice. With
											// Ignore it sets skipAll, with any other answer it
											// sets overwriteAll. Cancel is handled by the throw
											// just below.
											skipAll = skip & result;
											overwriteAll = !skip & result;
										}, null);
								}
								TokenSource.Token.ThrowIfCancellationRequested();

								if (skip || skipAll)
								{
									Interlocked.Increment(ref itemsSoFar);
									return;
								}
							}

							overwrite = false;
							continue;
						}

						// Errors other than a conflict go to the outer catch.
						throw;
					}
				}

				dataContext.Context.Send(o =>
					{
						// CompareExchange with 0/0 is an atomic read. This item is not counted
						// yet, so with 3 of 12 done the value is 25.
						request.Count = (ulong)Interlocked.CompareExchange(ref itemsSoFar, 0, 0);
						request.Value = request.Count * 100 / (ulong)workItems.Count;
						// An item with no size adds 0.
						request.Size += (ulong)item.Size.GetValueOrDefault();
						if (request.IsCancelled)
							TokenSource.Cancel();
					}, null);
				if (!item.IsPlaceholder)
					NotificationManager.ChangeNotify(NotificationEvent.ItemCreated, new ObjectItem(target));

				// A failed delete is only logged, so a move can leave the source in place.
				if (dataContext.OperationType != StorageOperationType.Copy)
				{
					try
					{
						await item.Object.DeleteAsync(false);
						if (!item.IsPlaceholder)
							NotificationManager.ChangeNotify(NotificationEvent.ItemDeleted, item);
					}
					catch (GoogleStorageException exc)
					{
						Log.Exception(exc);
					}
				}

				TokenSource.Token.ThrowIfCancellationRequested();
			}
			catch (Exception exc)
			{
				Log.Exception(exc);
				// A cancellation is rethrown as OperationCanceledException if the token is
				// cancelled; other errors are reported below.
				if (ExceptionHelper.IsCanceled(exc))
					TokenSource.Token.ThrowIfCancellationRequested();

				// Errors on placeholders are only logged.
				if (!item.IsPlaceholder)
				{
					lock (dataContext.Context)
					{
						// With several items the user picks Yes to go on or No to cancel the rest.
						// A single item only gets an OK message box. The timer is suspended while
						// the dialog is open.
						if (workItems.Count > 1)
						{
							dataContext.Context.Send(o =>
								{
									if (TokenSource.IsCancellationRequested)
										return;
									request.Mode = OperationMode.ErrorsHalted;
									request.SuspendTimer();
									if (TaskDialogMessageBox.Show(request.Handle, string.Format(Error.Continue, ExceptionHelper.GetExceptionMessage(exc), item.Object.Path), Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Hand) != DialogResult.Yes)
										TokenSource.Cancel();
									request.ResumeTimer();
									request.Mode = OperationMode.Run;
								}, null);
							TokenSource.Token.ThrowIfCancellationRequested();
						}
						else
						{
							dataContext.Context.Send(o =>
								{
									request.Mode = OperationMode.ErrorsHalted;
									request.SuspendTimer();
									TaskDialogMessageBox.Show(request.Handle, ExceptionHelper.GetExceptionMessage(exc), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Hand);
									request.ResumeTimer();
									request.Mode = OperationMode.Run;
								}, null);
						}
					}
				}
			}

			// Reached after a success or after an error was reported, so each item is counted
			// once.
			Interlocked.Increment(ref itemsSoFar);
		}
		#endregion
		#region Options

		/// <summary>
		/// Copy keeps the source. Move and Rename delete it after copying, and Rename also skips
		/// the ItemCreated notice for placeholders.
		/// </summary>
		internal enum StorageOperationType
		{
			Copy,
			Move,
			Rename
		}
		#endregion
	}
}
