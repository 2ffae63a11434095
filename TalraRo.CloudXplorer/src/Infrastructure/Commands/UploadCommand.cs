/*
 * Lets the user pick one or more local files and starts an asynchronous upload of them into the
 * current parent item. The command is enabled only while the list is idle and the parent's storage
 * manager supports pasting into it. Execute repeats that check before showing the file dialog, and
 * shows a wait cursor around the dialog.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            ICloudItem parentFolder = state.Parent;

            // A null parent disables the command instead of throwing.
            return (parentFolder != null)
                ? IoC.Resolve<IStorageManager>(parentFolder.StorageAccount.Type).SupportsPaste(parentFolder)
                : false;
        }

        public override void Execute(CommandState state)
        {
            if (!this.CanExecute(state))
            {
                return;
            }

            ICloudItem parentFolder = state.Parent;
            if (parentFolder == null)
            {
                return;
            }

            ApplicationHelper.SetWaitCursor(true);

            try
            {
                using (OpenFileDialog dialog = new OpenFileDialog
                {
                    Filter = "All files|*.*",
                    Title = "Upload block blob",
                    Multiselect = true,
                    SupportMultiDottedExtensions = true
                })
                {
                    if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // The wait cursor is cleared before the upload starts because UploadAsync
                        // is not awaited here; the finally block clears it again on cancel or on
                        // an exception.
                        ApplicationHelper.SetWaitCursor(false);

                        // All selected paths go to the storage manager in a single call.
                        IoC
                            .Resolve<IStorageManager>(parentFolder.StorageAccount.Type)
                            .UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, parentFolder, UploadBehavior.None, false);
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
