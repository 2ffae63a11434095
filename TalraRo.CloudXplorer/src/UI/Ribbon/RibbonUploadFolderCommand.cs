/*
 * Ribbon button that asks for one local folder and uploads it under the selected hierarchy item.
 * It uses ForceOverwrite, so same-named targets are replaced.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonUploadFolderCommand : RibbonUploadBaseCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUploadFolder; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;

                // Without a selected item nothing is shown; a cancelled dialog likewise uploads
                // nothing.
                if (item != null)
                {
                    // ShowNewFolderButton lets the user create the source folder from within the
                    // dialog.
                    using (var dialog = new FolderBrowserDialog { ShowNewFolderButton = true, UseDescriptionForTitle = true, Description = Properties.Resources.UploadFolder })
                    {
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == System.Windows.Forms.DialogResult.OK)
                        {
                            // The single folder path is wrapped in a one-element array because
                            // UploadAsync takes a list of paths, the same as the file uploads.
                            IoC.Resolve<IStorageManager>(item.StorageAccount.Type).UploadAsync(ApplicationHelper.HandleRef, new[] { dialog.SelectedPath }, item, UploadBehavior.ForceOverwrite);
                        }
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
