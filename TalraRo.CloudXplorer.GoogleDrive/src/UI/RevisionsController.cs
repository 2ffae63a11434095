/*
 * Holds the file whose revision history is shown and lists its revisions on a thread-pool task.
 * They come newest first, with the newest revision left out.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
	using GoogleDrive.Infrastructure;

	internal class RevisionsController
	{
		public RevisionsModel Model { get; private set; }

		public RevisionsController(FileItem item) =>
			Model = new RevisionsModel(item);

		public Task<IEnumerable<File>> ListRevisionsAsync(System.Runtime.InteropServices.HandleRef owner)
		{
			var item = Model.Item;
			// After the descending sort, Skip(1) drops the first entry; for revisions dated Mon,
			// Tue and Wed the result is Tue then Mon. Revisions with a null time sort last.
			return Task.Run(async () =>
				(await item.File.ListRevisionsAsync()).OrderByDescending(x => x.Properties.LastModifiedUtc).Skip(1).AsEnumerable());
		}

	}
}
