/*
 * Dialog for editing the name, key and secondary-endpoint flag of a storage account held in a
 * DevStorageAccountDetailsController model. Load copies the model into the controls, each text
 * change re-evaluates the OK button, and OK checks the key through the controller before writing
 * the trimmed values back and closing with DialogResult.OK.
 */
using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.UI {
	internal partial class DevStorageAccountDetailsForm : DpiAwareForm {
		public DevStorageAccountDetailsController Controller { get; private set; }

		#region Constructors

		/// <summary>
		/// Passes a null account info to the controller, for a dialog opened without an existing
		/// account.
		/// </summary>
		public DevStorageAccountDetailsForm()
			: this(null) {
		}

		public DevStorageAccountDetailsForm(IStorageAccountInfo accountInfo) {
			InitializeComponent();
			this.Font = System.Drawing.SystemFonts.DialogFont;
			this.Controller = new DevStorageAccountDetailsController(accountInfo);
		}

		#endregion
		
		#region Helper Methods
		
		private void EnableOkButton() {
			this.okButton.Enabled = this.accNameTextBox.Text.Trim().Length > 0 &&
									this.accKeyTextBox.Text.Trim().Length > 0;
		}

		#endregion

		#region Event Handlers

		private void AzureDevAccountDetailsForm_Load(object sender, EventArgs e) {
			var model = this.Controller.Model;
			this.accNameTextBox.Text = model.AccountName;
			this.accKeyTextBox.Text = model.AccountKey;
			this.useSecondaryEndpointCheckBox.Checked = model.UseSecondaryEndpoint;

			// A preset name locks the name box, so for an existing account only the key and
			// endpoint flag can change.
			if (this.accNameTextBox.Text.Length > 0) {
				this.accNameTextBox.Enabled = false;
			}

			EnableOkButton();
		}

		private void accNameTextBox_TextChanged(object sender, EventArgs e) {
			EnableOkButton();
		}

		private void accKeyTextBox_TextChanged(object sender, EventArgs e) {
			// Clears the invalid-key icon as soon as the key is edited.
			this.errorProvider.SetError(this.accKeyTextBox, null);
			EnableOkButton();
		}

		/// <summary>
		/// A rejected key leaves the dialog open with an error icon and the model untouched; the
		/// model is written only after the key passes.
		/// </summary>
		private void okButton_Click(object sender, EventArgs e) {
			// validate key
			if (!this.Controller.ValidateKey(this.accKeyTextBox.Text.Trim())) {
				// invalid account key
				this.errorProvider.SetError(this.accKeyTextBox, Error.InvalidAccountKey);
				return;
			}

			// store the account details of this account
			var model = this.Controller.Model;
			model.AccountName = this.accNameTextBox.Text.Trim();
			model.AccountKey = this.accKeyTextBox.Text.Trim();
			model.UseSecondaryEndpoint = this.useSecondaryEndpointCheckBox.Checked;

			// Only this path sets OK, so a caller can tell the model was updated; the cancel
			// button closes with its Cancel result instead.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void cancelButton_Click(object sender, EventArgs e) {
			this.Close();
		}

		#endregion


	}
}
