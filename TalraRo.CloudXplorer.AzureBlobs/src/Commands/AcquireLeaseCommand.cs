/*
 * Takes out a lease on one selected blob container or blob, but only when that item's cached lease
 * state says it is free. CanExecute decides eligibility, and ExecuteAsync checks it again before
 * doing anything. ExecuteAsync then opens a progress dialog and sends the lease request on a
 * background task. Any error that is not a cancellation is shown in a message box owned by that
 * dialog. The dialog is always closed and disposed at the end.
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
    internal class AcquireLeaseCommand : CommandBase
    {
        /// <summary>
        /// Returns true only for exactly one selected item, on a writable account, that is a
        /// ContainerItem or BlobItem whose cached LeaseState is Available. A null state, no
        /// selection, several items or any other item type gives false.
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
                    return ((ContainerItem)state.Items[0]).Container.Properties.LeaseState == LeaseState.Available;
                }
                else if (state.Items[0] is BlobItem)
                {
                    return ((BlobItem)state.Items[0]).Blob.Properties.LeaseState == LeaseState.Available;
                }
            }

            return false;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            // The same eligibility test runs again here, so a direct call with an ineligible state
            // does nothing at all.
            if (CanExecute(state))
            {
                ICloudItem item = state.Items[0];
                SynchronizationContext ui = SynchronizationContext.Current;
                // The dialog labels the single operation with "account:absolute path" of the item,
                // so TotalCount is 1 and no remaining-time display is needed.
                OperationsProgressDialog dialog = new OperationsProgressDialog()
                {
                    Action = OperationAction.ApplyingAttributes,
                    Mode = OperationMode.Run,
                    ShowsTimeRemaining = false,
                    DisplaysTargetPath = false,
                    SourcePath = string.Format("{0}:{1}", item.StorageAccount.AccountInfo, IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).GetAbsolutePath(item)),
                    TotalCount = 1
                };

                dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));

                try
                {
                    // The lease call runs on a thread-pool task and is awaited, so the UI thread
                    // is not held while the storage request is in flight.
                    await Task.Run(async () =>
                    {
                        if (item is ContainerItem)
                        {
                            await ((ContainerItem)item).Container.AcquireLeaseAsync(-1);
                        }
                        else
                        {
                            await ((BlobItem)item).Blob.AcquireLeaseAsync(-1);
                        }
                    });
                }
                catch (Exception ex)
                {
                    // Exceptions that ExceptionHelper classifies as cancellation are dropped
                    // silently; only other failures reach the user.
                    if (!ExceptionHelper.IsCanceled(ex))
                    {
                        TaskDialogMessageBox.Show(dialog.Handle, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
                finally
                {
                    // Runs after both success and failure, so the progress dialog never stays
                    // open.
                    dialog.CloseDialog();
                    dialog.Dispose();
                }
            }
        }
    }
}
