using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.Commands
{
    /// <summary>
    /// Picks local files and uploads them into the bucket or folder shown.
    /// </summary>
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state.Items != null && state.Items.Length != 0) return false;

            var parent = state.Parent;
            if (parent != null && parent.StorageAccount.IsReadOnly) return false;

            return parent is BucketItem || parent is FolderItem;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            using (var dialog = new OpenFileDialog { Filter = Resources.AllFiles, Title = Resources.UploadFiles, Multiselect = true })
            {
                if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                {
                    IoC.Resolve<IStorageManager>(StorageAccountType.GoogleStorage).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, state.Parent, UploadBehavior.None, null);
                }
            }
        }
    }
}
