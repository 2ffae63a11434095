/*
 * A dialog for choosing one shared access policy of a queue. The controller's model holds the
 * policies in a BindingList, and its ListChanged events drive the list view. Reset rebuilds every
 * row, while add, change and delete update the row at the same index. On load, policies are
 * fetched if the list is empty; otherwise the list is re-bound. The checkboxes act as a single
 * choice: the checked row's policy becomes SelectedPolicy, and OK is enabled only while a row is
 * checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.QueueService;
using VSXtra;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI {
	partial class QueuePolicyForm : Form {

		public QueuePolicyController Controller { get; private set; }

		public QueuePolicyForm(List<SharedAccessPolicy> policies, SharedAccessPolicy selectedPolicy, Queue queue) {
			InitializeComponent();
			Controller = new QueuePolicyController(policies, selectedPolicy, queue);
			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
			Utils.SetExplorerTheme(listView);

			// List view rows stay in the same order as the model, so e.NewIndex indexes
			// listView.Items directly.
			Controller.Model.AllPolicies.ListChanged += (sender, e) => {
				var model = (BindingList<SharedAccessPolicy>)sender;
				switch(e.ListChangedType) {
					case ListChangedType.Reset:
						BindModel(Controller.Model);
						break;
					case ListChangedType.ItemAdded:
						AddListViewItem(model[e.NewIndex]);
						break;
					case ListChangedType.ItemChanged:
						ChangeListViewItem(e.NewIndex, model[e.NewIndex]);
						break;
					case ListChangedType.ItemDeleted:
						listView.Items.RemoveAt(e.NewIndex);
						break;
				}
			};
		}

		void ChangeListViewItem(int index, SharedAccessPolicy policy) {
			ChangeListViewItem(listView.Items[index], policy);
		}

		void ChangeListViewItem(ListViewItem lv, SharedAccessPolicy policy) {
			lv.Tag = policy;
			lv.Text = policy.Id;
			// An unset start or expiry leaves that cell's existing text, which is empty for rows
			// made by AddListViewItem. Set times are shown in local time.
			if(policy.StartTime.HasValue)
				lv.SubItems[1].Text = policy.StartTime.Value.ToLocalTime().ToString();
			if(policy.ExpiryTime.HasValue)
				lv.SubItems[2].Text = policy.ExpiryTime.Value.ToLocalTime().ToString();
			lv.SubItems[3].Text = policy.Permissions.ToString();
		}

		void BindModel(QueuePolicyModel model) {
			listView.BeginUpdate();
			try {
				listView.Items.Clear();
				foreach(var policy in model.AllPolicies) {
					AddListViewItem(policy);
				}
				// Rechecking the row whose policy Equals SelectedPolicy raises
				// listView_ItemChecked, which selects that same policy again.
				if(Controller.Model.SelectedPolicy != null) {
					for(int i = 0; i < model.AllPolicies.Count; i++) {
						if(Controller.Model.SelectedPolicy.Equals(model.AllPolicies[i])) {
							listView.Items[i].Checked = true;
						}
					}
				}
			} finally {
				listView.EndUpdate();
			}
		}

		void AddListViewItem(SharedAccessPolicy policy) {
			// Four empty cells make sure SubItems 1 to 3 exist before ChangeListViewItem writes
			// them.
			var lv = new ListViewItem(new[] { String.Empty, String.Empty, String.Empty, String.Empty });
			ChangeListViewItem(lv, policy);
			listView.Items.Add(lv);
		}

		void EnableOkButton() {
			okButton.Enabled = listView.Items.Count > 0 && listView.CheckedIndices.Count > 0;
		}

		void QueuePolicyForm_Load(object sender, EventArgs e) {
			// On first show with no policies, a fetch starts. Otherwise ResetBindings raises
			// Reset, and BindModel draws the existing list.
			if(Controller.Model.AllPolicies.Count == 0)
				refreshButton_Click(sender, e);
			else
				Controller.Model.AllPolicies.ResetBindings();
		}

		void refreshButton_Click(object sender, EventArgs e) {
			okButton.Enabled = false;
			refreshButton.Enabled = false;
			// Clear raises Reset, which empties the view. Both buttons stay disabled until the
			// load callback runs.
			Controller.Model.AllPolicies.Clear();
			this.Cursor = Cursors.WaitCursor;
			Controller.LoadPolicies(exc => {
				// The callback can arrive after the dialog has closed, so a disposed form is left
				// untouched.
				if(this.IsDisposed) return;

				this.Cursor = Cursors.Default;
				refreshButton.Enabled = true;
				if(exc == null) {
					EnableOkButton();
				}
				else {
					VsMessageBox.Show(String.Format(System.Globalization.CultureInfo.CurrentCulture, Resources.CannotRetrieveQueuePermissions, exc.Message), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			});
		}

		void listView_ItemChecked(object sender, ItemCheckedEventArgs e) {
			// listView.Tag serves as a reentrancy flag. Unchecking the other rows raises
			// ItemChecked again, and those nested calls return at once. The finally block clears
			// the flag.
			if(listView.Tag != null)
				return;
			listView.Tag = new object();
			try {
				for(int i = 0; i < listView.Items.Count; i++)
					if(!Object.ReferenceEquals(e.Item, listView.Items[i]))
						listView.Items[i].Checked = false;
				if(e.Item.Checked) {
					Controller.Model.SelectedPolicy = (SharedAccessPolicy)e.Item.Tag;
				}
				else {
					Controller.Model.SelectedPolicy = null;
				}
				EnableOkButton();
			} finally {
				listView.Tag = null;
			}
		}
	}
}
