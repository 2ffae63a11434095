/*
 * Starts in-place label editing to rename an item. With no item list, it edits the current
 * folder's tree node while the tree has focus. Otherwise it edits the focused list item. The
 * storage manager decides whether renaming is allowed, and the rename itself is not performed
 * here.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class RenameCommand : CommandBase
    {
        #region Overrides

        /// <summary>
        /// Determines whether this command can execute.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null) // Parent needs to be renamed?
            {
                ICloudItem parent = state.Parent;
                return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).CanRename(parent);
            }
            else
            {
                // Exactly one item is required, so both an empty selection and a multi-selection
                // disable renaming.
                return state.Items.Length == 1 && IoC.Resolve<IStorageManager>(state.Items[0].StorageAccount.Type).CanRename(state.Items[0]);
            }
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ListManager listManager = IoC.Resolve<ListManager>();

            if (state.Items == null)
            {
                HierarchyManager hierarchyManager = IoC.Resolve<HierarchyManager>();

                // The current folder can only be renamed from the tree. If the tree lacks focus,
                // nothing happens.
                if (hierarchyManager.TreeView.Focused)
                {
                    TreeNode node = hierarchyManager.FindNode(state.Parent, true);
                    if (node != null)
                    {
                        node.BeginEdit();
                    }
                }
            }
            else if (listManager.ListView.FocusedItem != null)
            {
                // LabelEdit is switched on first because ListViewItem.BeginEdit only works when
                // the list view allows label editing.
                listManager.ListView.LabelEdit = true;
                listManager.ListView.FocusedItem.BeginEdit();
            }
        }

        #endregion
    }
}
