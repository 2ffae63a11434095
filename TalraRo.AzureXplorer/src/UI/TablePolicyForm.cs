/*
 * A dialog that lists a table's shared access policies with checkboxes and lets the user pick at
 * most one. The controller owns the model, and the form mirrors Model.AllPolicies into the list
 * view through a ListChanged handler, so list rows and policy indexes must stay aligned. On load,
 * an empty policy list triggers a fetch; otherwise a reset rebuilds the view. Checking a row
 * unchecks the others and stores its policy in Model.SelectedPolicy.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI {

	internal partial class TablePolicyForm : Form {

		public TablePolicyController Controller{get; private set;}
		
		public TablePolicyForm(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, IStorageAccount account, string tableName) {

			InitializeComponent();

			Controller = new TablePolicyController(policies, selectedPolicy, account, tableName);
			Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;

			Utils.SetExplorerTheme(listView);

            // Each kind of change maps to one list-view edit at the same index; for example,
            // deleting policy 2 removes row 2.
            Controller.Model.AllPolicies.ListChanged += (sender, e) => {

                var list = (BindingList<SharedAccessPolicy>) sender;

                switch (e.ListChangedType) {
                    case ListChangedType.Reset:
                        BindModel(Controller.Model);
                        break;
                    case ListChangedType.ItemAdded:
                        AddListViewItem(list[e.NewIndex]);
                        break;
                    case ListChangedType.ItemChanged:
                        ChangeListViewItem(e.NewIndex, list[e.NewIndex]);
                        break;
                    case ListChangedType.ItemDeleted:
                        listView.Items.RemoveAt(e.NewIndex);
                        break;
                }
            };
		}

		private void ChangeListViewItem(int index, SharedAccessPolicy policy) {
			ChangeListViewItem(listView.Items[index], policy);
		}

		private void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy) {

			lv.Tag = policy;
			lv.Text = policy.Id;

			if (policy.StartTime != null) {
				// Times are shown in local time; a null start or expiry leaves the cell as it was,
				// which is empty for new rows.
				lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString();
			}

			if (policy.ExpiryTime != null) {
				lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString();
			}

			lv.SubItems[3].Text = policy.Permissions.ToString();
		}

		private void BindModel(TablePolicyModel model) {

			listView.BeginUpdate();
		    try {

		        listView.Items.Clear();

		        foreach (var policy in model.AllPolicies) {
		            AddListViewItem(policy);
		        }

		        // Rows are matched to the selection by Equals, relying on row order matching
		        // AllPolicies.
		        if (Controller.Model.SelectedPolicy != null) {

		            for (int i = 0; i < model.AllPolicies.Count; i++) {

		                if (Controller.Model.SelectedPolicy.Equals(model.AllPolicies[i])) {
		                    listView.Items[i].Checked = true;
		                }
		            }
		        }
		    }
		    finally {
				listView.EndUpdate();
			}
		}

		private void AddListViewItem(SharedAccessPolicy policy) {

			// Four empty cells are created first so that ChangeListViewItem can write SubItems 1
			// to 3.
			var item = new ListViewItem(new string[] {string.Empty, string.Empty, string.Empty, string.Empty});
			ChangeListViewItem(item, policy);
			listView.Items.Add(item);
		}

		private void EnableOkButton() {
			okButton.Enabled = listView.Items.Count > 0 && listView.CheckedIndices.Count > 0;
		}

		private void TablePolicyForm_Load(object sender, EventArgs e) {

		    // With no cached policies, the first fetch runs as if Refresh were clicked; otherwise
		    // ResetBindings raises a Reset that BindModel handles.
		    if (Controller.Model.AllPolicies.Count == 0) {
		        refreshButton_Click(sender, e);
		        return;
            }

		    Controller.Model.AllPolicies.ResetBindings();
		}

		private void refreshButton_Click(object sender, EventArgs e) { 

			okButton.Enabled = false;
			refreshButton.Enabled = false;
			// Clearing the BindingList raises a Reset, so the view empties before the fetch
			// starts.
			Controller.Model.AllPolicies.Clear();
			Cursor = Cursors.WaitCursor;

			// The callback may arrive after the dialog has closed, so it stops once the form is
			// disposed; exc is null on success.
			Controller.LoadPolicies(exc => {

				if (IsDisposed) {
					return;
				}

				Cursor = Cursors.Default;
				refreshButton.Enabled = true;

				if (exc == null) {
					EnableOkButton();
					return;
				}				
				VSXtra.Shell.VsMessageBox.Show(string.Format(CultureInfo.CurrentCulture, Resources.CannotRetrieveTablePermissions, exc.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
			});		
		}

		private void listView_ItemChecked(object sender, ItemCheckedEventArgs e) {

			if (listView.Tag != null) {
				return;
			}

			listView.Tag = new object(); // flag to prevent re-entrant ItemChecked handling

			try {

				// Unchecking the other rows raises nested ItemChecked events, which the Tag flag
				// turns away, so only this call updates the selection.
				for (int i = 0; i < listView.Items.Count; i++) {
					if (!ReferenceEquals(e.Item, listView.Items[i])) {
						listView.Items[i].Checked = false;
					}
				}

				// Unchecking the only checked item clears SelectedPolicy.
				if (e.Item.Checked) {
					Controller.Model.SelectedPolicy = (SharedAccessPolicy) e.Item.Tag;
				}
				else {
					Controller.Model.SelectedPolicy = null;
				}
				EnableOkButton();
			}
			finally {
				// Clearing the flag in finally keeps later clicks working even if a step throws.
				listView.Tag = null;
			}
		}
	}
}
