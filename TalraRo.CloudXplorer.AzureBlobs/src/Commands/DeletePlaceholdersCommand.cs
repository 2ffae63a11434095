/*
 * Deletes the placeholder blobs beneath the selected items or container and shows progress in a
 * modal operations dialog. ExecuteAsync discovers blobs on a background task, keeps those flagged
 * IsPlaceholder, and deletes them in parallel. Each progress update is posted to the UI thread
 * through the captured SynchronizationContext. There, a cancel in the dialog is turned into
 * cancellation of the shared token. Errors other than cancellation go to a message box.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using Microsoft.WindowsAzure.Storage;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class DeletePlaceholdersCommand : CommandBase
    {
        /// <summary>
        /// Parent is checked first, so a read-only parent account returns false even when the
        /// selection would qualify. For a selection, only the first item is inspected.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                // Single item
                if (state.Parent != null)
                {
                    if (state.Parent.StorageAccount.IsReadOnly)
                    {
                        return false;
                    }

                    if (state.Parent is ContainerItem)
                    {
                        return true;
                    }
                }

                // Multi-select or right panel
                if (state.Items != null && state.Items.Length > 0)
                {
                    if (state.Items[0] != null)
                    {
                        if (!state.Items[0].StorageAccount.IsReadOnly && !(state.Items[0] is AccountItem))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        public async override Task ExecuteAsync(CommandState state)
        {
            if (CanExecute(state))
            {
                // Selected items take priority. With none, the parent becomes the single root: a
                // container chosen in the tree gives a one-item array.
                var items = state.Items != null && state.Items.Length > 0 ? state.Items : new ICloudItem[] { state.Parent };
                // The first item's parent supplies the dialog's source path and is the base for
                // each relative item path.
                var source = items[0].GetParent();
                // Captured on the UI thread before Task.Run, so the worker can marshal dialog
                // updates back with Send.
                var context = SynchronizationContext.Current;

                var dialog = new OperationsProgressDialog()
                {
                    Action = Common.Interop.OperationAction.Deleting,
                    Mode = Common.Interop.OperationMode.Run,
                    ShowsTimeRemaining = false,
                    EstimatesTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}", source.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).GetAbsolutePath(source)),
                };

                dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));

                var handle = dialog.HandleRef;
                var token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // ExpandContainers lets a container root be listed down to its blobs. The
                        // progress callback does nothing here.
                        var workItems = (await new StorageManager().DiscoverAsync(handle, items, ListBehavior.ExpandContainers, token.Token, (inc, incSize) => { })).OfType<ICloudBlobItem>().Where(x => x.IsPlaceholder).ToList();
                        token.Token.ThrowIfCancellationRequested();

                        // Send blocks the worker until the UI thread has set the total, so the
                        // dialog has its range before any item raises Value.
                        context.Send(_ =>
                        {
                            dialog.TotalCount = (ulong)workItems.Count;

                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        try
                        {
                            // The loop runs over indexes; TaskHelper.Dop bounds concurrency and
                            // the token stops it.
                            await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async (idx) =>
                            {
                                var item = workItems[idx] as BlobItem;

                                if (item != null)
                                {
                                    context.Send(_ =>
                                    {
                                        dialog.ItemPath = string.Format(
                                            "{0}:{1}",
                                            source is ContainerItem || source is AccountItem ? Resources.Root : source.Name.FormatEllipsis(10),
                                            new StorageManager().GetRelativePath(item, source));

                                        // Value is raised before the delete call. With three
                                        // placeholders it reaches 3 even if a delete throws a
                                        // StorageException.
                                        dialog.Value++;

                                        if (dialog.IsCancelled)
                                        {
                                            token.Cancel();
                                        }
                                    }, null);

                                    // A cancel seen in the UI callback stops this item before its
                                    // delete is sent.
                                    token.Token.ThrowIfCancellationRequested();

                                    try
                                    {
                                        await item.Blob.DeleteAsync();
                                    }
                                    catch (StorageException)
                                    {
                                    }
                                }
                            }, token.Token);
                        }
                        catch (Exception)
                        {
                        }
                    },
                    token.Token);
                }
                catch (Exception e)
                {
                    // A failed discovery or the cancellation check after it ends up here. A
                    // message is shown only when IsCanceled says the exception is not a
                    // cancellation.
                    if (!e.IsCanceled())
                    {
                        TaskDialogMessageBox.Show(
                            dialog.Handle,
                            e.GetExceptionMessage(),
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // Runs on success, cancellation and error alike.
                    token.Dispose();
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }
    }
}
