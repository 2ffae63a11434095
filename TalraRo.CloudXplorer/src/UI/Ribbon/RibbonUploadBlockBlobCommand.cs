/*
 * Ribbon button that lets the user pick any number of local files and uploads them as block blobs
 * into the selected hierarchy item. The storage manager for the item's account type receives the
 * chosen paths. ForceOverwrite is always passed, so existing targets with the same name are
 * replaced.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    internal class RibbonUploadBlockBlobCommand : RibbonUploadBaseCommand
    {
        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUploadBlockBlob; }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;

                // With no selected item nothing happens and no dialog is shown.
                if (item != null)
                {
                    // With DereferenceLinks off, a chosen shortcut comes back as the .lnk file
                    // path itself rather than its target.
                    using (
                        var dialog = new System.Windows.Forms.OpenFileDialog
                                         {
                                             Filter = Properties.Resources.AllFiles,
                                             Title = Properties.Resources.UploadBlockBlobs,
                                             DereferenceLinks = false,
                                             Multiselect = true,
                                             SupportMultiDottedExtensions = true
                                         })
                    {
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == System.Windows.Forms.DialogResult.OK)
                        {
                            // The call is not awaited, so the wait cursor is reset once the upload
                            // has been started, not when it finishes.
                            IoC.Resolve<IStorageManager>(item.StorageAccount.Type).UploadAsync(ApplicationHelper.HandleRef, dialog.FileNames, item, UploadBehavior.ForceOverwrite);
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
