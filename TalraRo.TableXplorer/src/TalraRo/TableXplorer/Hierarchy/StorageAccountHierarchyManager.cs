/*
 * Keeps a tree list of storage accounts in step with AccountManager, optionally limited to one
 * account group, and hides or shows nodes according to the text in a filter box. The public
 * Initialize first runs tree setup, which hooks the tree events, subscribes to AccountsChanged and
 * triggers the first load. It then stores the group name and the filter edit. Loading is queued
 * with BeginInvoke, so it reads GroupName and FilterEdit after they are set. Reset removes the
 * AccountsChanged subscription. Focus and selection changes tell the main form's command manager
 * to re-evaluate which commands are available.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Commands;
using TalraRo.TableXplorer.Infrastructure;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraBars.Ribbon;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Hierarchy
{
	internal class StorageAccountHierarchyManager : HierarchyManager
	{
		public string GroupName { get; private set; }
		public ButtonEdit FilterEdit { get; private set; }

		public void Initialize(ExtendedTreeList treeview, ButtonEdit filterEdit, string groupName)
		{
		    Initialize(treeview);

			GroupName = groupName;

			FilterEdit = filterEdit;
			// The button clears the text, and through EditValueChanged the filter is then applied
			// again with no text.
			FilterEdit.ButtonClick += FilterEdit_ButtonClick;
			FilterEdit.EditValueChanged += FilterEdit_EditValueChanged;
			// Entering either the filter box or the tree selects the first ribbon page.
			FilterEdit.Enter += Hierarchy_Enter;
		}

		protected override void Initialize(ExtendedTreeList treeview)
		{
			base.Initialize(treeview);

			treeview.GotFocus += TreeView_GotFocus;
			treeview.LostFocus += TreeView_LostFocus;
			treeview.FocusedNodeChanged += TreeView_FocusedNodeChanged;
			treeview.KeyDown += TreeView_KeyDown;
			treeview.ShowingEditor += TreeView_ShowingEditor;
			treeview.HiddenEditor += TreeView_HiddenEditor;
			treeview.CreateCustomNode += TreeView_CreateCustomNode;
			treeview.Enter += Hierarchy_Enter;

			IoC.Resolve<AccountManager>().AccountsChanged += AccountsChanged;

			// Setup accounts
			AccountsChanged(this, EventArgs.Empty);
		}

		public override void Reset()
		{
			base.Reset();

			IoC.Resolve<AccountManager>().AccountsChanged -= AccountsChanged;
		}

		void FilterEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
		{
			FilterEdit.EditValue = null;
		}

		void FilterEdit_EditValueChanged(object sender, EventArgs e)
		{
			// EditValue is expected to be a string or null; null passes an empty filter to the
			// operation.
			var filter = (string)FilterEdit.EditValue;

            ApplicationHelper.SetWaitCursor(true);

			// The focused node is captured before filtering so that focus can move to its parent
			// if the filter hides it.
			var currentNode = TreeView.FocusedNode;

			TreeView.BeginUpdate();

			try
			{
				TreeView.NodesIterator.DoOperation(new StorageAccountFilterOperation(filter));
			}
			finally
			{
                // EndUpdate and the cursor reset sit in finally, so drawing resumes and the wait
                // cursor clears even if the filter operation throws.
                TreeView.EndUpdate();

				if (currentNode != null && !currentNode.Visible)
				{
					// For example, a child node hidden by the filter hands focus to its parent;
					// for a hidden root node ParentNode is null, so focus is cleared and
					// MakeNodeVisible is skipped.
					TreeView.FocusedNode = currentNode.ParentNode;
				}

				if (TreeView.FocusedNode != null)
				{
					TreeView.MakeNodeVisible(TreeView.FocusedNode);
				}

                ApplicationHelper.SetWaitCursor(false);
			}
		}

		void Hierarchy_Enter(object sender, EventArgs e)
		{
			var ribbonControl = IoC.Resolve<RibbonManager>().Ribbon;
			ribbonControl.SelectedPage = ribbonControl.Pages[0];
		}

		void TreeView_CreateCustomNode(object sender, CreateCustomNodeEventArgs e)
		{
			e.Node = new StorageAccountTreeListNode(e.NodeID, e.Owner, (TreeNodeData)e.Tag);

		    // Each node is filtered as it is created, so nodes added after the user typed a filter
		    // match the current text.
		    new StorageAccountFilterOperation((string)FilterEdit.EditValue).Execute(e.Node);
		}

		void TreeView_HiddenEditor(object sender, EventArgs e)
		{
			// Editing is turned off again once the in-place editor closes, so each edit must
			// re-enable it.
			TreeView.OptionsBehavior.Editable = false;
		}

		void TreeView_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			var node = TreeView.FocusedNode as CustomTreeListNode;

			if (node != null && node.Is<StorageAccountNode>())
			{
				return;
			}

			// Only nodes holding a StorageAccountNode can be edited; the editor is cancelled for
			// every other node, including a null focus.
			e.Cancel = true;
		}

		void TreeView_KeyDown(object sender, KeyEventArgs e)
		{
			// Keyboard commands are skipped while an in-place editor is open, so keys typed into
			// the editor reach it.
			if (TreeView.ActiveEditor == null)
			{
				if (IoC.Resolve<MainKeyboardCommandManager>().Process(e.KeyData))
				{
					e.Handled = true;
					e.SuppressKeyPress = true;
				}
			}
		}

		void TreeView_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
		    if (TreeView.ActiveEditor != null)
		    {
		        // Moving focus discards an open edit instead of committing it.
		        TreeView.CancelCurrentEdit();
		    }

            var mainForm = ApplicationHelper.MainForm as ICommandManager;
			if (mainForm != null)
			{
				// The main form may not implement ICommandManager; then nothing is notified.
				mainForm.CommandManager.RaiseCanExecuteChanged();
			}
		}

		void TreeView_LostFocus(object sender, EventArgs e)
		{
            var mainForm = ApplicationHelper.MainForm as ICommandManager;
			if (mainForm != null)
			{
				mainForm.CommandManager.RaiseCanExecuteChanged();
			}
		}

		void TreeView_GotFocus(object sender, EventArgs e)
		{
            var mainForm = ApplicationHelper.MainForm as ICommandManager;
			if (mainForm != null)
			{
				mainForm.CommandManager.RaiseCanExecuteChanged();
			}
		}

		void AccountsChanged(object sender, EventArgs e)
		{
			if (TreeView.IsDisposed)
			{
				return;
			}

			if (!TreeView.IsHandleCreated)
			{
				// BeginInvoke needs a window handle, so the control is created first if it has
				// none.
				TreeView.CreateControl();
				TreeView.ForceInitialize();
			}

			TreeView.BeginInvoke((MethodInvoker)(() =>
			{
				ApplicationHelper.SetWaitCursor(true);

				TreeView.BeginUpdate();
				
				try
				{
				    var storageAccounts = IoC.Resolve<AccountManager>().Accounts.OfType<StorageAccount>();
				    if (!string.IsNullOrEmpty(GroupName))
				    {
				        // Groups are matched case-insensitively with the current culture; a null
				        // or empty GroupName keeps every storage account.
				        storageAccounts = storageAccounts.Where(x => GroupName.Equals(x.AccountInfo.GroupName, StringComparison.CurrentCultureIgnoreCase));
				    }

				    var accountList = new List<StorageAccount>(storageAccounts);

					// Remove
					for (int i = TreeView.Nodes.Count - 1; i >= 0; i--)
					{
						var node = (StorageAccountTreeListNode)TreeView.Nodes[i];
						// IndexOf compares accounts through their Equals; the cast assumes every
						// root node is a StorageAccountTreeListNode, which CreateCustomNode
						// produces.
						int index = accountList.IndexOf(node.Cast<StorageAccountNode>().StorageAccount);

						if (index >= 0)
						{
							accountList.RemoveAt(index);
						}
						else
						{
							RemoveNode(node);
						}
					}

					// Add
					foreach (var x in accountList)
					{
						// A null parent adds the account as a root node.
						AddNode(null, new StorageAccountNode(x));
					}
				}
				finally
				{
					TreeView.EndUpdate();
					ApplicationHelper.SetWaitCursor(false);
				}
			}));
		}
    }
}
