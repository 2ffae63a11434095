using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.Commands
{
    /// <summary>
    /// Lets the user pick local files and uploads them into the open bucket or folder.
    /// </summary>
    internal class UploadCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            if (state != null && (state.Items == null || state.Items.Length == 0))
            {
                if (state.Parent != null && state.Parent.StorageAccount.IsReadOnly)
                {
                    return false;
                }

                return state.Parent is BucketItem || state.Parent is FolderItem;
            }

            return false;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                using (var openFileDialog = new System.Windows.Forms.OpenFileDialog()
                {
                    Filter = Properties.Resources.AllFiles,
                    Title = Properties.Resources.UploadFiles,
                    Multiselect = true,
                    DereferenceLinks = false,
                    SupportMultiDottedExtensions = true
                })
                {
                    if (openFileDialog.ShowDialog(ApplicationHelper.Owner) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The upload shows its own progress and is not awaited.
                        IoC.Resolve<IStorageManager>(StorageAccountType.BackBlaze).UploadAsync(ApplicationHelper.HandleRef, openFileDialog.FileNames, state.Parent, UploadBehavior.None, null);
                    }
                }
            }
        }
    }
}
