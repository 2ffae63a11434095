/*
 * Lists and empties the trash of one storage account for TrashForm. ListAsync asks the account's
 * root folder for its trashed entries, wraps each one as a FolderItem or FileItem, and returns
 * them sorted by name. EmptyTrashAsync passes the request straight to the root folder.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal class TrashController
    {
        public TrashController(IStorageAccount account)
        {
            this.Model = new TrashModel(account);
        }

        public TrashModel Model { get; private set; }

        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef view)
        {
            var result = new List<ICloudItem>();

            foreach (var file in await Model.Account.RootFolder.ListTrashAsync(TaskHelper.Dop))
            {
                // Entries not flagged as folders are cast to Infrastructure.File, so the result
                // holds only FolderItem and FileItem, which TrashForm depends on.
                if (file.IsFolder)
                {
                    result.Add(new FolderItem(Model.Account, (Folder)file));
                }
                else
                {
                    result.Add(new FileItem(Model.Account, (Infrastructure.File)file));
                }
            }

            // Sorting uses string.CompareTo, a current-culture comparison, so the form shows rows
            // in name order.
            result.Sort(delegate(ICloudItem x, ICloudItem y)
                        {
                            return x.Name.CompareTo(y.Name);
                        });

            return result;
        }

        public async Task EmptyTrashAsync(HandleRef view)
        {
            await Model.Account.RootFolder.EmptyTrashAsync();
        }
    }
}
