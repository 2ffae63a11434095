/*
 * Lets the user pick local files and hands them to the Azure Files storage manager for upload into
 * the current share or folder. CanExecute requires a non-null state with no selected items, and a
 * parent that is a container or folder item on a writable account. Execute rechecks this before it
 * shows a multi-select file dialog.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    [Export]
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Items == null || (state.Items.Length == 0))
                {
                    if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                        return false;

                    return (state.Parent is ICloudContainerItem) || (state.Parent is ICloudFolderItem);
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state) || (state.Parent == null))
                return;

            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // With DereferenceLinks off, shortcut files are returned as themselves rather than
                // their targets.
                using (var dialog = new OpenFileDialog
                           {Filter = Resources.AllFiles, 
                            Title = Resources.UploadFiles,
                            Multiselect = true, 
                            DereferenceLinks = false, 
                            SupportMultiDottedExtensions = true})
                {
                    if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // The wait cursor is cleared before the upload call is made. The finally
                        // block clears it again if the dialog is cancelled or throws.
                        ApplicationHelper.SetWaitCursor(false);

                        var source = IoC.Resolve<IStorageManager>(StorageAccountType.AzureFiles);

                        source.UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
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
