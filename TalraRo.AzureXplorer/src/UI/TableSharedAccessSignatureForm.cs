/*
 * Builds a shared access signature for a table, optionally bound to a stored access policy. Each
 * control writes its value into the controller's model. Every model PropertyChanged then
 * regenerates the signature into the read-only text box. Choosing a policy puts the policy object
 * in policyTextBox.Tag and its Id in the Text. The resulting TextChanged applies the policy,
 * locking the fields it already defines.
 */
using System;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;
using VSXtra.Shell;
using System.Drawing;

namespace TalraRo.AzureXplorer.UI
{
	using AccessPolicy = SharedAccessPolicy;

	internal partial class TableSharedAccessSignatureForm : Form
	{
		/// <summary>
		/// Created in the constructor from the account, table and key range.
		/// </summary>
		public TableSharedAccessSignatureController Controller
		{
			get;
			private set;
		}

		public TableSharedAccessSignatureForm(IStorageAccount account, string table,
			string startPartitionKey, string startRowKey,
			string endPartitionKey, string endRowKey)
		{
			InitializeComponent();
			
			this.Controller = new TableSharedAccessSignatureController(
				account, table, startPartitionKey, startRowKey, endPartitionKey, endRowKey);

			this.Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
		}

		private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
		{
			// Default expiry is one hour ahead in local time, e.g. opened at 14:00, it expires at
			// 15:00.
			// Checked first, so the value's ValueChanged finds the box checked and the expiry
			// reaches the model (Mono's Checked setter raises no ValueChanged).
			expiryDateTimePicker.Checked = true;
			expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);
			// These assignments run before the PropertyChanged subscription, so their writes to
			// the model create no signature.
			startPkTextBox.Text = Controller.Model.StartPartitionKey;
			startRkTextBox.Text = Controller.Model.StartRowKey;
			endPkTextBox.Text = Controller.Model.EndPartitionKey;
			endRkTextBox.Text = Controller.Model.EndRowKey;

			Controller.Model.PropertyChanged += (s, ee) =>
				{
					// DoEvents lets the wait cursor paint before CreateSignature occupies the UI
					// thread.
					this.Cursor = Cursors.WaitCursor;
					Application.DoEvents();

					try
					{
						// When CreateSignature throws InvalidOperationException, the box keeps its
						// previous text.
						signatureTextBox.Text = Controller.CreateSignature();
					}
					catch(InvalidOperationException)
					{
					}
					finally
					{
						this.Cursor = Cursors.Default;
					}
				};

			// Read is checked after subscribing, so this change reaches the model while the
			// handler is attached.
			readCheckBox.Checked = true;
		}

		private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			// An unchecked picker means no start time, so the model gets null instead of the
			// picker's leftover value.
			if(!startDateTimePicker.Checked)
			{
				Controller.Model.StartTime = null;
				return;
			}

			Controller.Model.StartTime = startDateTimePicker.Value;
		}

		private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			if(!expiryDateTimePicker.Checked)
			{
				Controller.Model.ExpiryTime = null;
				return;
			}

			Controller.Model.ExpiryTime = expiryDateTimePicker.Value;
		}

		private void readCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Controller.Model.ReadAccess = readCheckBox.Checked;
		}

		private void addCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Controller.Model.AddAccess = addCheckBox.Checked;
		}

		private void updateCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Controller.Model.UpdateAccess = updateCheckBox.Checked;
		}

		private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			Controller.Model.DeleteAccess = deleteCheckBox.Checked;
		}

		private void policyTextBox_TextChanged(object sender, EventArgs e)
		{
			// The policy object comes from Tag, and Text only shows its Id. Callers therefore set
			// Tag before Text, because the Text change is what runs this handler.
			var policy = (AccessPolicy)policyTextBox.Tag;

			Controller.Model.Policy = policy;

			if(policy == null)
			{
				// With no policy, every field becomes editable again. The checked states are left
				// as they were.
				startLabel.Enabled = startDateTimePicker.Enabled =
					expiryLabel.Enabled = expiryDateTimePicker.Enabled =
					permissionsLabel.Enabled = readCheckBox.Enabled = 
					addCheckBox.Enabled = updateCheckBox.Enabled =
					deleteCheckBox.Enabled = true;

				return;
			}

			// start and expiry
			startLabel.Enabled
				= startDateTimePicker.Enabled
				= !policy.StartTime.HasValue;

			startDateTimePicker.Checked = policy.StartTime.HasValue;
			if(startDateTimePicker.Checked)
			{
				// Setting Value raises ValueChanged when it differs, which writes the policy's
				// time into the model.
				startDateTimePicker.Value = policy.StartTime.Value;
			}

			expiryLabel.Enabled
				= expiryDateTimePicker.Enabled
				= !policy.ExpiryTime.HasValue;

			expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue;
			if (expiryDateTimePicker.Checked)
			{
				expiryDateTimePicker.Value = policy.ExpiryTime.Value;
			}

			// permissions
			bool enabled = !policy.Permissions.Equals(SharedAccessPermissions.None);
			
			permissionsLabel.Enabled = 
				readCheckBox.Enabled = addCheckBox.Enabled = 
				updateCheckBox.Enabled = deleteCheckBox.Enabled = !enabled;

			if(enabled)
			{
				readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
				addCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Add);
				updateCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Update);
				deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
			}
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			using (var form = new TablePolicyForm(null, Controller.Model.Policy, 
				Controller.Model.Account, Controller.Model.Table))
			{
				if(form.ShowDialog() == DialogResult.OK)
				{
					var policy = form.Controller.Model.SelectedPolicy;

					// Tag is set first so the TextChanged raised by the next line reads the new
					// policy.
					policyTextBox.Tag = policy;
					policyTextBox.Text = policy.Id;
				}
			}
		}

		private void clearPolicyButton_Click(object sender, EventArgs e)
		{
			policyTextBox.Tag = null;
			policyTextBox.Text = string.Empty;
		}

		private void copyButton_Click(object sender, EventArgs e)
		{
			try
			{
				// A failed clipboard access is discarded, so the copy then simply does nothing.
				Clipboard.SetText(signatureTextBox.Text);
			}
			catch
			{
				// ignore exceptions
			}
		}

		private void startPkTextBox_TextChanged(object sender, EventArgs e)
		{
			// The keys are trimmed before they reach the model, so surrounding whitespace never
			// enters the signature.
			Controller.Model.StartPartitionKey = startPkTextBox.Text.Trim();
		}

		private void startRkTextBox_TextChanged(object sender, EventArgs e)
		{
			Controller.Model.StartRowKey = startRkTextBox.Text.Trim();
		}

		private void endPkTextBox_TextChanged(object sender, EventArgs e)
		{
			Controller.Model.EndPartitionKey = endPkTextBox.Text.Trim();
		}

		private void endRkTextBox_TextChanged(object sender, EventArgs e)
		{
			Controller.Model.EndRowKey = endRkTextBox.Text.Trim();
		}
	}
}
