/*
 * Adds a command that takes a lease on one selected blob whose lease state is Available. Execute
 * re-checks CanExecute, opens a progress dialog labelled with the account name and blob path, and
 * runs the lease call on a BackgroundWorker. The completion handler closes and disposes the dialog
 * and reports any error in a message box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.WindowsAzure.Commands
{
    [System.ComponentModel.Composition.Export]
    class AcquireLeaseCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any selection other than exactly one BlobItem, or a blob whose lease state is not
            // Available, disables the command.
            return state != null
                && state.Items != null
                && state.Items.Length == 1
                && state.Items[0] is BlobItem
                && ((BlobItem)state.Items[0]).Blob.Properties.LeaseState == WindowsAzure.BlobService.LeaseState.Available;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                BlobItem item = (BlobItem)state.Items[0];

                OperationsProgressDialog dialog = new OperationsProgressDialog();
                dialog.Action = OperationAction.Delete;
                dialog.Mode = OperationMode.Preflight;
                dialog.ShowsTimeRemaining = false;
                dialog.DisplaysTargetPath = false;
                // The source path takes the form account:path, with the path coming from the
                // Windows Azure storage manager resolved through IoC.
                dialog.SourcePath = string.Format("{0}:{1}", item.StorageAccount.AccountInfo.AccountName, 
                    CloudXplorer.Common.IoC.Resolve<IStorageManager>(StorageAccountType.WindowsAzure).GetPath(item));
                dialog.TotalCount = 1;

                BackgroundWorker worker = new BackgroundWorker();
                worker.WorkerSupportsCancellation = true;
                worker.DoWork += (sender, e) =>
                {
                    // Cancellation is checked only before the lease call starts; once AcquireLease
                    // runs, nothing here interrupts it.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    item.Blob.AcquireLease(-1);
                };

                worker.RunWorkerCompleted += (sender, e) =>
                {
                    dialog.CloseDialog();
                    dialog.Dispose();

                    // A cancelled run shows no message even if an error was recorded.
                    if (e.Error != null && !e.Cancelled)
                    {
                        MessageBox.Show(new Win32Window(ApplicationHelper.HandleRef), e.Error.Message,
                            WindowsAzure.Properties.Resources.CloudXplorer, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                };

                dialog.ShowDialog(new Win32Window(ApplicationHelper.HandleRef));
                worker.RunWorkerAsync();
            }
        }
    }
}
