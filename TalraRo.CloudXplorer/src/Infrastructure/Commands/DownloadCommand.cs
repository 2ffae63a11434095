/*
 * Downloads the selected items, or the current folder, into a local folder the user picks. The
 * command is enabled only when the first item's storage manager supports copying, and the transfer
 * itself is handed to that manager with no special download behavior.
 */
using System.ComponentModel.Composition;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class DownloadCommand : CommandBase
    {
        #region Overrides

        public override bool CanExecute(CommandState state)
        {
            // A null list falls back to the parent. An empty array disables the command.
            ICloudItem[] items = state.Items ?? new[] { state.Parent };

            if (items.Length > 0)
            {
                ICloudItem firstItem = items[0];

                return IoC.Resolve<IStorageManager>(firstItem.StorageAccount.Type).SupportsCopy(firstItem);
            }
            else
            {
                return false;
            }
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ICloudItem[] items = state.Items ?? new[] { state.Parent };

            ApplicationHelper.SetWaitCursor(true);

            try
            {
                using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                {
                    if (dialog.ShowDialog(ApplicationHelper.Owner) == System.Windows.Forms.DialogResult.OK)
                    {
                        // The wait cursor is cleared before the download is handed off. The
                        // finally block clears it again when the dialog is cancelled or an error
                        // occurs.
                        ApplicationHelper.SetWaitCursor(false);

                        IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).DownloadAsync(ApplicationHelper.HandleRef, items, dialog.SelectedPath, DownloadBehavior.None, null);
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        #endregion
    }
}
