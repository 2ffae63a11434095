/*
 * Uploads local files as block blobs into the current container or folder. The command is exported
 * for composition and is enabled under the same rules as the blob creation commands. Execute lets
 * the user pick one or more files, then passes their paths and the target parent to the blob
 * storage manager resolved from IoC.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using System.ComponentModel.Composition;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    [Export]
    internal class UploadBlockBlobCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null)
            {
                if (state.Items == null || state.Items.Length == 0)
                {
                    if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                    {
                        return false;
                    }

                    return state.Parent is ICloudContainerItem || state.Parent is ICloudFolderItem;
                }
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state) && state.Parent != null)
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    // DereferenceLinks set to false returns shortcut files themselves rather than
                    // their targets. SupportMultiDottedExtensions lets multi-dot extensions such
                    // as .tar.gz match the filter.
                    var openDialog = new OpenFileDialog()
                    {
                        Filter = Resources.AllFiles,
                        Title = Resources.UploadBlockBlobs,
                        Multiselect = true,
                        DereferenceLinks = false,
                        SupportMultiDottedExtensions = true,
                    };

                    using (openDialog)
                    {
                        if (openDialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // A cancelled dialog does nothing. On OK the returned task is not
                            // awaited here, so finally clears the wait cursor as soon as the
                            // upload has started.
                            IoC.Resolve<IStorageManager>(StorageAccountType.AzureBlobs).UploadAsync(
                                ApplicationHelper.HandleRef,
                                openDialog.FileNames,
                                state.Parent,
                                UploadBehavior.None,
                                null);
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
}
