using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.Commands
{
    /// <summary>
    /// Uploads the files picked in an open-file dialog into the current bucket or folder.
    /// </summary>
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null && (state.Items == null || state.Items.Length == 0))
            {
                if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                    return false;

                return state.Parent is BucketItem || state.Parent is FolderItem;
            }
            return false;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state))
                return;

            using (var dialog = new OpenFileDialog
            {
                Filter = Resources.AllFiles,
                Title = Resources.UploadFiles,
                Multiselect = true,
                DereferenceLinks = false,
                SupportMultiDottedExtensions = true
            })
            {
                if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                {
                    IoC.Resolve<IStorageManager>(StorageAccountType.AmazonS3).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
                }
            }
        }
    }
}
