/*
 * Lets the user pick one or more local files and passes them to the Azure Data Lake storage
 * manager, which uploads them into the parent account or folder. Uploading is allowed only when
 * nothing is selected and the parent is an account or folder item whose storage account is not
 * read-only. The wait cursor is shown while the file dialog is prepared and cleared before the
 * upload is handed off.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

using TalraRo.CloudXplorer.Azure.DataLake.Properties;

using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Azure.DataLake.Commands
{
    class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // A null state or any selected item disables the command; a null parent skips the
            // read-only check and then fails both type checks, so it also returns false.
            if ((state != null) && (state.Items == null || state.Items.Length == 0))
            {
                if ((state.Parent != null) && (state.Parent.StorageAccount.IsReadOnly))
                {
                    return false;
                }

                return (state.Parent is ICloudAccountItem || state.Parent is ICloudFolderItem);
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
                    // the files they point to.
                    var dialog = new OpenFileDialog()
                    {
                        Filter = Resources.AllFiles,
                        Title = Resources.UploadFiles,
                        Multiselect = true,
                        DereferenceLinks = false,
                        SupportMultiDottedExtensions = true
                    };

                    using (dialog)
                    {
                        // Cancelling the dialog uploads nothing.
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // The cursor is restored before the upload is started, so the upload
                            // does not run under the wait cursor; the finally block clearing it
                            // again has no further effect.
                            ApplicationHelper.SetWaitCursor(false);

                            IoC.Resolve<IStorageManager>(StorageAccountType.AzureDataLake)
                                .UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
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
