/*
 * Downloads the selected cloud items to a local folder that the user picks. Items come from the
 * focused tree node or else from the list selection, and the button is enabled by the same
 * SupportsCopy test that the copy command uses. Once the folder dialog returns OK, all items, the
 * chosen path and DownloadBehavior.None are passed to DownloadAsync on the storage manager for the
 * first item's account type.
 */
using System;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI.Properties;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.UI;
using FolderBrowserDialog = TalraRo.CloudXplorer.Common.UI.FolderBrowserDialog;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonDownloadCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonDownload;
            }
        }

        /// <summary>
        /// Only the first list item is checked. The tree is consulted only while it has focus and
        /// has a selected node.
        /// </summary>
        public override bool CanExecute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCopy(item);
                }
            }

            ICloudItem[] items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                ICloudItem item = items[0];
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCopy(item);
            }

            return false;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                ICloudItem[] cloudItems = null;

                if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
                {
                    ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                    if (item != null)
                    {
                        cloudItems = new ICloudItem[] { item };
                    }
                }
                else
                {
                    cloudItems = IoC.Resolve<ListManager>().SelectedItems;
                }

                if (cloudItems != null && cloudItems.Length > 0)
                {
                    // This is the application's own FolderBrowserDialog, brought in by the using
                    // alias. It is disposed after use whether or not the user confirms.
                    using (FolderBrowserDialog dialog = new FolderBrowserDialog())
                    {
                        if (dialog.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                        {
                            // Nothing this call returns is kept or awaited, so the finally block
                            // resets the wait cursor as soon as the call returns.
                            IoC.Resolve<IStorageManager>(cloudItems[0].StorageAccount.Type).DownloadAsync(
                                ApplicationHelper.HandleRef,
                                cloudItems,
                                dialog.SelectedPath,
                                DownloadBehavior.None,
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
