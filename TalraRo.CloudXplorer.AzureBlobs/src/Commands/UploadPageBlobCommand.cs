/*
 * Lets the user pick local files and uploads them as page blobs into the current container or
 * folder. The command is offered only when nothing is selected and the parent is a writable
 * container or folder. Execute shows a multi-select file picker and passes the chosen paths and
 * the parent to the Azure Blobs storage manager with UploadBehavior.PageBlob.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using Resources = TalraRo.CloudXplorer.AzureBlobs.Properties.Resources;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class UploadPageBlobCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any selected item disables the command, so the upload target is always the parent.
            if (state != null && (state.Items == null || state.Items.Length == 0))
            {
                // A null parent falls through to the type tests, which are false for null.
                if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                    return false;
                return state.Parent is ICloudContainerItem || state.Parent is ICloudFolderItem;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state) || state.Parent == null) return;

            // The finally block resets the wait cursor even if the file dialog throws.
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // DereferenceLinks = false returns shortcut files as their own paths instead of
                // their targets.
                using (var openFileDialog = new OpenFileDialog
                {
                    Filter = Resources.AllFiles,
                    Title = Resources.UploadPageBlobs,
                    Multiselect = true,
                    DereferenceLinks = false,
                    SupportMultiDottedExtensions = true
                }) 
                {
                    if (openFileDialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        var manager = IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs);
                        // Execute does not wait on this call's result, so the wait cursor is
                        // cleared once the upload has been started.
                        manager.UploadAsync(ApplicationHelper.HandleRef, openFileDialog.FileNames, state.Parent,
                            UploadBehavior.PageBlob, null);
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
