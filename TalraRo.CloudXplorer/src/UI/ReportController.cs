/*
 * Fills a ReportModel with storage items and writes its results to a CSV file. The listing methods
 * clear the model, then list and sort inside Task.Run, and add to the model's lists only after the
 * await returns. Each call resolves the storage manager or item factory for the account's type
 * through IoC. ExportAsync writes whatever ListBlobsAsync last put into Model.Result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI
{
	internal class ReportController
	{
		public ReportController()
		{
			Model = new ReportModel();
		}

		public ReportModel Model { get; private set; }


		public async Task ExportAsync(string fileName)
		{
			// Copies the result list so the background writer walks a snapshot that later clearing
			// or filling of Model.Result cannot change.
			var items = new List<ICloudItem>(Model.Result);

			await Task.Run(() =>
			{
				using (var w = new StreamWriter(fileName, false, Encoding.UTF8))
				{
					w.WriteLine("sep=,");

					w.WriteLine("Path,Size,\"Date modified\",Type");

					foreach (var item in items)
					{
						var path = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);

						w.Write("\"{0}\"", path);
						w.Write(",");
						// A missing size or date leaves an empty field, so every row still has
						// four columns.
						if (item.Size.HasValue)
							w.Write(item.Size.Value);
						w.Write(",");
						if (item.LastModifiedUtc.HasValue)
							w.Write(item.LastModifiedUtc.Value.ToString("yyyy-MM-dd HH:mm:ss"));
						w.Write(",");
						// The type name is looked up once and cached in item.Tag, so later exports
						// of the same item reuse it.
						if (item.Tag == null)
						{
							var info = ListManager.GetShellInfo(item, false, false, false);
							item.Tag = info.TypeName;
						}
						w.Write(item.Tag as string);
						w.WriteLine();
					}
				}
			});
		}


		public async Task ListBlobsAsync(System.Runtime.InteropServices.HandleRef owner, StorageAccount account, ICloudItem container,
			CancellationToken token)
		{
			Model.Result.Clear();

			// Since we don't want to continously update the view, it's enough to take 
			// the sort value only once, when we start the operation.
			var sortIndex = Model.SortIndex;
			var sortDescending = Model.SortDescending;

			try
			{
				var files = await Task.Run(async () =>
				{
					var result = new List<ICloudItem>();

					foreach (var item in await IoC.Resolve<IStorageManager>(account.Type).ListAsync(owner, container, ListBehavior.Files | ListBehavior.FlattenHierarchy, token))
					{
						result.Add(item);
						// Cancellation is checked after each item; the catch below swallows it,
						// which leaves Model.Result empty because it was cleared above.
						token.ThrowIfCancellationRequested();
					}

					result.Sort(new ListItemComparer(sortIndex, sortDescending, true));

					return result;
				});

				Model.Result.AddRange(files);
			}
			catch (OperationCanceledException)
			{
			}
		}


		public async Task ListContainersAsync(System.Runtime.InteropServices.HandleRef owner, StorageAccount account)
		{
			Model.Result.Clear();
			Model.Containers.Clear();

			try
			{
				var accItem = IoC.Resolve<ICloudItemFactory>(account.Type).CreateAccountItem(account);

				var containers = await Task.Run(async () =>
				{
					// An account without containers gets one root container item named from the
					// resources, so a successful call never leaves Containers empty.
					if (IoC.Resolve<IStorageManager>(account.Type).SupportsContainers())
						return
							(await IoC.Resolve<IStorageManager>(account.Type).ListAsync(owner, accItem,
								 ListBehavior.None, CancellationToken.None)).OfType<ICloudContainerItem>()
								 .Cast<ICloudItem>()
								 .ToList();
					return
						new List<ICloudItem>{
							IoC.Resolve<ICloudItemFactory>(account.Type).CreateContainerItem(account, Properties.Resources.Root)
						};
				});

				Model.Containers.AddRange(containers);
			}
			catch (OperationCanceledException)
			{
			}
		}
	}
}
