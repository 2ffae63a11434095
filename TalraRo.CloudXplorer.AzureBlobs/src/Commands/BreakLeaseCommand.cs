/*
 * Breaks the lease on one selected container or blob after the user confirms. The work runs on a
 * background task that calls back into the UI thread through the captured SynchronizationContext.
 * It uses those calls to ask for confirmation, update the progress dialog and read its cancel
 * flag. A shared CancellationTokenSource carries the user's choices to the worker, which throws at
 * fixed checkpoints. After the break, an item whose cached state reads Broken is quickly leased
 * and released so it is no longer left broken.
 */
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class BreakLeaseCommand : CommandBase
    {
        /// <summary>
        /// Eligible only for a single item on a writable account whose cached LeaseState is Leased;
        /// every other case returns false.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state != null && state.Items != null && state.Items.Length == 1)
            {
                if (state.Items[0].StorageAccount.IsReadOnly)
                {
                    return false;
                }

                if (state.Items[0] is ContainerItem)
                {
                    return ((ContainerItem)state.Items[0]).Container.Properties.LeaseState == LeaseState.Leased;
                }
                else if (state.Items[0] is BlobItem)
                {
                    return ((BlobItem)state.Items[0]).Blob.Properties.LeaseState == LeaseState.Leased;
                }
            }

            return false;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (CanExecute(state))
            {
                ICloudItem item = state.Items[0];
                SynchronizationContext ui = SynchronizationContext.Current;

                // The parent item supplies the dialog's source path and the prefix of the item
                // label shown later.
                ICloudItem source = item.GetParent();
                OperationsProgressDialog dialog = new OperationsProgressDialog()
                {
                    Action = OperationAction.None,
                    Mode = OperationMode.Run,
                    ShowsTimeRemaining = false,
                    EstimatesTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}", item.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).GetAbsolutePath(source))
                };

                dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
                // Both the UI callbacks and the worker use this one token; cancelling it makes the
                // next ThrowIfCancellationRequested throw an OperationCanceledException.
                CancellationTokenSource token = new CancellationTokenSource();

                try
                {
                    await Task.Run(async () =>
                    {
                        // Send runs the prompt synchronously on the UI thread and blocks the
                        // worker until the user answers, so the following check already sees the
                        // decision.
                        ui.Send(_ =>
                        {
                            if (TaskDialogMessageBox.Show(dialog.Handle, Resources.ReallyBreakLease, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                            {
                                token.Cancel();
                            }
                        }, null);

                        // Any answer other than Yes stops here, before the lease is touched; the
                        // exception reaches the catch and is dropped as a cancellation.
                        token.Token.ThrowIfCancellationRequested();

                        ui.Send(_ =>
                        {
                            // For a blob directly under a container the label is the Root resource
                            // text, a colon and the item name. Otherwise it is the parent name
                            // passed through FormatEllipsis with limit 10, a colon and the item
                            // name.
                            dialog.ItemPath = string.Format("{0}:{1}", source is ContainerItem ? Resources.Root : FormatHelper.FormatEllipsis(source.Name, 10), item.Name);
                            dialog.TotalCount = 1;
                            // The dialog's cancel flag can only be read on the UI thread, so it is
                            // polled inside the callback and turned into a token cancellation.
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        if (item is ContainerItem)
                        {
                            await ((ContainerItem)item).Container.BreakLeaseAsync();
                        }
                        else
                        {
                            await ((BlobItem)item).Blob.BreakLeaseAsync();
                        }

                        // A cancel requested before the break call only takes effect here, after
                        // the break has already been sent.
                        token.Token.ThrowIfCancellationRequested();

                        ui.Send(_ =>
                        {
                            // Marks the single operation as done (1 of TotalCount 1).
                            dialog.Value = 1;
                            if (dialog.IsCancelled)
                            {
                                token.Cancel();
                            }
                        }, null);

                        string leaseId;
                        if (item is ContainerItem)
                        {
                            Container container = ((ContainerItem)item).Container;
                            // This only runs when the cached properties report Broken. A lease is
                            // then acquired with duration 60 and released at once, because a
                            // released lease leaves the item Available rather than Broken.
                            if (container.Properties.LeaseState == LeaseState.Broken)
                            {
                                leaseId = await container.AcquireLeaseAsync(60);
                                // The release needs the lease id returned by the acquire, so it is
                                // skipped when none came back.
                                if (!string.IsNullOrEmpty(leaseId))
                                {
                                    await container.ReleaseLeaseAsync(leaseId);
                                }
                            }
                        }
                        else
                        {
                            Blob blob = ((BlobItem)item).Blob;
                            if (blob.Properties.LeaseState == LeaseState.Broken)
                            {
                                leaseId = await blob.AcquireLeaseAsync(60);
                                if (!string.IsNullOrEmpty(leaseId))
                                {
                                    await blob.ReleaseLeaseAsync(leaseId);
                                }
                            }
                        }
                    }, token.Token);
                }
                catch (Exception ex)
                {
                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // Disposed only after the awaited task has finished, so no callback can still
                    // be using the token.
                    token.Dispose();
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }
    }
}
