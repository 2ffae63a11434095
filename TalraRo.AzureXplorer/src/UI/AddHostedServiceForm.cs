/*
 * Dialog for creating a hosted service: it collects a name, label, description and URL, plus
 * either a region or an affinity group, and hands them to AddHostedServiceController. On Load it
 * binds the text boxes to the controller's model and starts two background loads that fill the
 * region and affinity-group lists. Picking an entry in one list clears the other, so at most one
 * of them has a selection. OK starts the create call, and the dialog closes with DialogResult.OK
 * only when that call succeeds.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
	sealed partial class AddHostedServiceForm : Form
	{
		public AddHostedServiceForm(ISubscriptionProperties subscription) {
			this.InitializeComponent();
			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
			this.Controller = new AddHostedServiceController(subscription);
		}

		/// <summary>
		/// Reentrancy guard: clearing one combo box raises the other's SelectedIndexChanged, and
		/// this flag stops that handler from clearing the first one back.
		/// </summary>
		private bool Updating { get; set; }

		public AddHostedServiceController Controller { get; private set; }

	    private void EnableOKButton() {
			// The URL box also calls this method, but the rule only needs a non-blank name and a
			// selection in either list.
			this.okButton.Enabled = this.nameTextBox.Text.Trim().Length > 0 && (this.regionComboBox.SelectedIndex >= 0 || this.affinityGroupComboBox.SelectedIndex >= 0);
	    }

		private void HostedServicePropertiesForm_Load(object sender, EventArgs e) {
			// The designer bound the binding source to the model type only, so this points the
			// bindings at the controller's live model instance.
			this.bindingSource.DataSource = this.Controller.Model;

			// Both loads run at once, and whichever callback runs first restores the cursor.
			this.Cursor = Cursors.WaitCursor;
			this.Controller.LoadLocations(exc => {
				// The dialog may already be closed when the background load completes.
				if (this.IsDisposed)
					return;
				this.Cursor = Cursors.Default;
				if (exc == null) {
					this.regionComboBox.DataSource = this.Controller.Model.Locations;
				}
				else {
					VsMessageBox.Show((exc.InnerException ?? exc).Message, icon: MessageBoxIcon.Stop);
				}
			});
			this.Controller.LoadAffinityGroups(exc => {
				if (this.IsDisposed)
					return;
				this.Cursor = Cursors.Default;
				if (exc == null) {
					this.affinityGroupComboBox.DataSource = this.Controller.Model.AffinityGroups;
				}
				else {
					VsMessageBox.Show((exc.InnerException ?? exc).Message, icon: MessageBoxIcon.Stop);
				}
			});
		}

		private void nameTextBox_TextChanged(object sender, EventArgs e) {
			this.EnableOKButton();
		}

		private void regionComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.Updating)
				return;

			this.Updating = true;
			try {
				// A region and an affinity group exclude each other, so choosing a region clears
				// the affinity group.
				this.affinityGroupComboBox.SelectedIndex = -1;
				this.EnableOKButton();
			}
			finally {
				this.Updating = false;
			}
		}

		private void affinityGroupComboBox_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.Updating)
				return;

			this.Updating = true;
			try {
				this.regionComboBox.SelectedIndex = -1;
				this.EnableOKButton();
			}
			finally {
				this.Updating = false;
			}
		}

		private void okButton_Click(object sender, EventArgs e) {
			// The unselected list yields a null SelectedItem, so one of these two model fields
			// stays null.
			this.Controller.Model.SelectedAffinityGroup = (AffinityGroup) this.affinityGroupComboBox.SelectedItem;
			this.Controller.Model.SelectedLocation = (Location) this.regionComboBox.SelectedItem;
			// Disabled so another click cannot start a second create while this one runs.
			this.okButton.Enabled = false;
			this.Cursor = Cursors.WaitCursor;

			this.Controller.CreateHostedService(exc => {
				if (this.IsDisposed)
					return;
				this.Cursor = Cursors.Default;
				this.EnableOKButton();

				if (exc == null) {
					this.DialogResult = DialogResult.OK;
					this.Close();
					return;
				}

				var msg = (exc.InnerException ?? exc).Message;
				// When the service returns extended error details, their message replaces the
				// exception text.
				if (exc is AzureClientException && ((AzureClientException) exc).ExtendedErrorInformation != null) {
					msg = ((AzureClientException) exc).ExtendedErrorInformation.ErrorMessage;
				}
				VsMessageBox.Show(msg, icon: MessageBoxIcon.Stop);
			});
		}

		private void urlTextBox_TextChanged(object sender, EventArgs e) {
			this.EnableOKButton();
		}
	}
}
