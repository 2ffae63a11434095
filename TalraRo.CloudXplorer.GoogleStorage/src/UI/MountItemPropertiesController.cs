/*
 * Sums the sizes and stored sizes of the selected mount items on a worker task. Each partial total
 * is reported to the UI through the captured synchronization context. The caller's cancel check
 * stops the work.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	internal class MountItemPropertiesController {
		public MountItemPropertiesModel Model { get; private set; }

		public MountItemPropertiesController(ICloudItem[] items) {
			Model = new MountItemPropertiesModel(items);
		}

		/// <summary>
		/// Totals restart at 0, so the size texts leave the calculating state at once. For example,
		/// blobs of 100 and 200 bytes give a CalcLength of 300.
		/// </summary>
		public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback) {
			Model.CalcLength = 0;
			Model.StoredCalcLength = 0;

			ICloudItem[] items = Model.Items;
			var context = SynchronizationContext.Current;

			var token = new CancellationTokenSource();
			// Send runs on the caller's context and blocks the worker until the model is updated.
			// After cancellation, further reports are dropped.
			Action<long, long> progressCallback = (size, sizeOnDisk) => context.Send(_ => {
				if (token.IsCancellationRequested) {
					return;
				}
				if (cancelCallback() || Model == null) {
					token.Cancel();
					return;
				}
				Model.CalcLength = Model.CalcLength + size;
				Model.StoredCalcLength = Model.StoredCalcLength + sizeOnDisk;
				updateCallback();
			}, null);

			try {
				await Task.Run(async () => {
					foreach (ICloudItem item in items) {
						IMountItem mountItem = (IMountItem)item;
						if (item is ICloudBlobItem) {
							progressCallback(item.Size.GetValueOrDefault(), mountItem.MountInfo.StoredSize.GetValueOrDefault());
							token.Token.ThrowIfCancellationRequested();
						}
						else if (item is ICloudFolderItem) {
							long size = 0;
							long sizeOnDisk = 0;
							// Each folder is listed flat under its prefix and reported once as a
							// single sum. The report is skipped when both sums are 0.
							foreach (ICloudItem childItem in await mountItem.GetMountPoint().ListAsync(mountItem.MountInfo.Prefix, ListBehavior.Files | ListBehavior.FlattenHierarchy, token.Token)) {
								size += childItem.Size ?? 0;
								sizeOnDisk += ((IMountItem)childItem).MountInfo.StoredSize ?? 0;
							}
							if (size > 0 || sizeOnDisk > 0) {
								progressCallback(size, sizeOnDisk);
								token.Token.ThrowIfCancellationRequested();
							}
						}
					}
				}, token.Token);
			}
			catch (Exception) { }
			finally {
				if (!token.IsCancellationRequested) {
					updateCallback();
				}
				token.Dispose();
			}
		}
	}
}
