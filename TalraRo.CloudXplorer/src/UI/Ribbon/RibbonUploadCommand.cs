/*
 * Uploads local files that the user picks into the node selected in the tree. Execute opens a
 * multi-select file dialog. It then passes the chosen file names and that item to UploadAsync on
 * the storage manager for the item's account type. Enablement is inherited from
 * RibbonUploadBaseCommand.
 */
using System;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI.Properties;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonUploadCommand : RibbonUploadBaseCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonUpload;
            }
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                ICloudItem parent = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (parent != null)
                {
                    using (OpenFileDialog dialog = new OpenFileDialog())
                    {
                        dialog.Filter = Resources.AllFiles;
                        dialog.Title = Resources.UploadFilesTitle;
                        // With DereferenceLinks false, the dialog returns the paths of shortcut
                        // files themselves rather than their targets, so a .lnk file is uploaded
                        // as itself.
                        dialog.DereferenceLinks = false;
                        dialog.Multiselect = true;
                        // Lets names such as archive.tar.gz match filters by their full multi-part
                        // extension.
                        dialog.SupportMultiDottedExtensions = true;

                        if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // The call is not awaited, so the wait cursor is reset as soon as it
                            // returns.
                            IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).UploadAsync(
                                ApplicationHelper.HandleRef,
                                dialog.FileNames,
                                parent,
                                UploadBehavior.None,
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
    }
}
