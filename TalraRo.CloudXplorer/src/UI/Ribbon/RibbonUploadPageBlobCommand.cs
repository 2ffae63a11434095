/*
 * Ribbon command that uploads one or more local files as page blobs into the item selected in the
 * hierarchy. It does nothing when no item is selected or when the file dialog is cancelled. The
 * upload goes to the storage manager resolved for the selected item's storage account type, and
 * the call is not waited on.
 */
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonUploadPageBlobCommand Class

    internal class RibbonUploadPageBlobCommand : RibbonUploadBaseCommand
    {
        # region RibbonUploadPageBlobCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUploadPageBlob; }
        }

        # endregion

        # region RibbonUploadPageBlobCommand Methods

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    // Multiselect allows several files in one upload. DereferenceLinks set to
                    // false returns shortcut files themselves rather than their targets.
                    using (var form = new OpenFileDialog
                                          {
                                              Filter = Resources.AllFiles,
                                              Title = Resources.UploadPageBlobs,
                                              Multiselect = true,
                                              DereferenceLinks = false,
                                              SupportMultiDottedExtensions = true
                                          })
                    {
                        if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // Passes the parent window handle, the chosen paths, the target item
                            // and the PageBlob behavior. The result is not awaited, so the wait
                            // cursor clears while the upload may still be running.
                            IoC.Resolve<IStorageManager>(item.StorageAccount.Type).UploadAsync(
                                ApplicationHelper.HandleRef,
                                form.FileNames,
                                item,
                                UploadBehavior.PageBlob,
                                null);
                        }
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        # endregion
    }

    # endregion

    # endregion
}
