/*
 * Creates a new container under the node selected in the tree. CanExecute turns the button off
 * while the list is loading or when the tree has no selection. Otherwise it defers to
 * CanCreateNewContainer on the storage manager for the selected item's account type. Execute
 * passes the window handle and that item to CreateNewContainer.
 */
using System;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using System.Windows.Forms;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonNewContainerCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonNewContainer;
            }
        }
        
        public override bool CanExecute()
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            ICloudItem parent = IoC.Resolve<HierarchyManager>().SelectedItem;
            return parent != null && IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).CanCreateNewContainer(parent);
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // The selection is null-checked again here. With no selected node, nothing is
                // created and only the cursor is toggled.
                ICloudItem parent = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (parent != null)
                {
                    IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).CreateNewContainer(
                        ApplicationHelper.HandleRef,
                        parent);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
