/*
 * Lists and empties the trash of one storage account. Each call builds a new GoogleDriveStorage
 * over the account and runs on the thread pool.
 */
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	using Target = Task<IEnumerable<ICloudItem>>;

	internal class TrashController
	{
		public TrashModel Model { get; private set; }

		public TrashController(IStorageAccount account)
		{
			this.Model = new TrashModel(account);
		}

		public Task EmptyTrashAsync(HandleRef owner)
		{
			var acc = this.Model.Account;
			return Task.Run(async () =>
			{
				await new GoogleDriveStorage(acc).EmptyTrashAsync(owner);
			});
		}

		public Target ListAsync(HandleRef owner)
		{
			var acc = this.Model.Account;
			// Folders become FolderItem and every other entry is cast to File and wrapped in
			// FileItem. The items are sorted by name and materialized with ToList, so the caller
			// gets a finished list.
			return Task.Run(async () =>
				(await new GoogleDriveStorage(acc).ListTrashedAsync(owner)).Select(
						x =>
						{
							if (x is Folder)
							{
								return (ICloudItem)new FolderItem((Folder)x);
							}
							else
							{
								return new FileItem((File)x);
							}
						}).OrderBy(x => x.Name).ToList() as IEnumerable<ICloudItem>);
		}
	}
}
