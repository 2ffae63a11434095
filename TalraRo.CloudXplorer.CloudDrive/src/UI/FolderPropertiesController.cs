/*
 * Builds a folder-properties model from the selected cloud items and sums their sizes in the
 * background. The constructor unwraps each item to its Folder or File and records the first item's
 * parent. CalcLength walks the items on a worker task and adds each positive size to
 * Model.CalcLength through the caller's synchronization context. It calls updateCallback once
 * before the work and once after it.
 */
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; }

        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new System.ArgumentNullException("items");
            }

            Model = new FolderPropertiesModel();

            Model.SetItems(
                items[0].GetParent(),
                items.Select(
                    x => (x is FolderItem) ?
                        (object)((FolderItem)x).Folder :
                        ((FileItem)x).File
                    ).ToArray());
        }

        public async Task CalcLength(HandleRef owner, System.Action updateCallback, System.Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            // This is captured before Task.Run so that the worker can apply totals to the model on
            // the calling thread through Send.
            var context = SynchronizationContext.Current;

            object[] items = Model.Items;
            try
            {
                await Task.Run(async () =>
                {
                    foreach (var item in items)
                    {
                        long length = 0;

                        if (item is File)
                        {
                            var file = (File)item;
                            length = file.Properties.Length.GetValueOrDefault();
                        }
                        else if (item is Folder)
                        {
                            var folder = (Folder)item;
                            // A folder's size is the sum of every file in its hierarchy; entries
                            // that are not File are skipped, and missing lengths count as 0.
                            var allfiles = await folder.ListFilesHierarchyAsync(owner, token.Token);

                            foreach (var file in
                                     allfiles.OfType<File>())
                            {
                                length += file.Properties.Length.GetValueOrDefault();
                            }
                        }

                        // Zero sizes are not sent, so if every item is empty, CalcLength stays
                        // null until finally sets it to 0.
                        if (length > 0)
                        {
                            context.Send(_ =>
                            {
                                if (!token.IsCancellationRequested)
                                {
                                    // A true cancelCallback cancels the token, and the check after
                                    // this block then throws, ending the loop.
                                    if (!cancelCallback() && Model != null)
                                    {
                                        // Null means still calculating, so the first addition
                                        // starts from 0: a 100-byte file followed by a folder
                                        // holding 200 and 300 bytes gives 100, then 600.
                                        if (Model.CalcLength == null)
                                        {
                                            Model.CalcLength = 0;
                                        }

                                        Model.CalcLength += length;
                                    }
                                    else
                                    {
                                        token.Cancel();
                                    }
                                }

                            }, null);
                        }

                        token.Token.ThrowIfCancellationRequested();
                    }
                }, token.Token);
            }
            catch (System.Exception)
            {
            }
            finally
            {
                // After cancellation the final update is skipped, so the owner is not touched;
                // exceptions from the loop, including cancellation, are swallowed by the catch
                // above.
                if (!token.IsCancellationRequested)
                {
                    if (Model.CalcLength == null)
                    {
                        Model.CalcLength = 0;
                    }

                    updateCallback();
                }

                token.Dispose();
            }
        }
    }
}
