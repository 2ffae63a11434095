/*
 * Lets the user build shared access signatures for the given containers or blobs and shows them in
 * a grid. Each control's change handler copies that control's state into Controller.Model. The
 * model's PropertyChanged event, hooked in the Load handler, rebuilds the rows through
 * Controller.CreateSignatures. A stored access policy picked with the browse button is carried in
 * the policy text box's Tag. The text box's TextChanged handler then fills in and locks the
 * controls that the policy already sets.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using BlobService = TalraRo.AzureXplorer.Services.BlobService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
	[System.Reflection.Obfuscation(Feature = "renaming")]
	internal partial class BlobSharedAccessSignatureForm : Form
	{
		/// <summary>
		/// Limits the grid to its designer columns and binds it to the binding source. It then
		/// builds the controller whose model every handler writes to. The shell font is used when
		/// there is one, otherwise the dialog font.
		/// </summary>
		public BlobSharedAccessSignatureForm(object[] items, BlobService.BlobSharedAccessSignatureObjectType objectType)
		{
			InitializeComponent();
			
			// setup data grid view columns
			this.signaturesGridView.AutoGenerateColumns = false;
			this.signaturesGridView.DataSource = this.bindingSource;

			Controller = new BlobSharedAccessSignatureController(items, objectType);
			
			Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
		}

		public BlobSharedAccessSignatureController Controller { get; private set; }

		private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
		{
			// List permission is offered only when the object type is not Blob.
			this.listCheckBox.Enabled = this.Controller.Model.ObjectType != BlobService.BlobSharedAccessSignatureObjectType.Blob;
			
			// Attached before the defaults below are set, so the model changes they cause already
			// refresh the grid. The old rows are cleared before the new signature list becomes the
			// data source.
			this.Controller.Model.PropertyChanged += delegate
			{
				this.Cursor = Cursors.WaitCursor;
				// Lets the wait cursor appear before signature creation runs.
				Application.DoEvents();
				try
				{
					try
					{
						this.bindingSource.Clear();
						this.bindingSource.DataSource = this.Controller.CreateSignatures();
					}
					catch (InvalidOperationException)
					{
						// when the stored access policy has expired, InvalidOperationException will be thrown 
						// when creating a shared access signature. just fail silently and don't display any results
					}
				}
				finally
				{
					// Restores the cursor whether or not creation throws.
					this.Cursor = Cursors.Default;
				}
			};

			// The default expiry is one hour after the dialog opens, in local time. For example,
			// opened at 14:00, it expires at 15:00. Set once ticked and handled, its change event
			// reaches the model.
			expiryDateTimePicker.Checked = true;
			this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);
			// Setting Checked raises CheckedChanged, which passes the default read permission to
			// the model.
			readCheckBox.Checked = true;
		}

		/// <summary>
		/// An unchecked picker means no start time, so the model gets null rather than the picker's
		/// Value, which is still set.
		/// </summary>
		private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			if (!this.startDateTimePicker.Checked)
			{
				this.Controller.Model.StartTime = null;
			}
			else
			{
				this.Controller.Model.StartTime = this.startDateTimePicker.Value;
			}
		}

		/// <summary>
		/// Same rule as the start picker: unchecked clears ExpiryTime in the model.
		/// </summary>
		private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
		{
			if (!this.expiryDateTimePicker.Checked)
			{
				this.Controller.Model.ExpiryTime = null;
			}
			else
			{
				this.Controller.Model.ExpiryTime = this.expiryDateTimePicker.Value;
			}
		}

		private void readCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.Controller.Model.ReadAccess = this.readCheckBox.Checked;
		}

		private void writeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.Controller.Model.WriteAccess = this.writeCheckBox.Checked;
		}

		private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.Controller.Model.DeleteAccess = this.deleteCheckBox.Checked;
		}

		private void listCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			this.Controller.Model.ListAccess = this.listCheckBox.Checked;
		}

		/// <summary>
		/// Reads the policy from Tag, so callers must set Tag before they change Text. With no
		/// policy, every field can be edited again, except that List stays disabled and unchecked
		/// for blobs.
		/// </summary>
		private void policyTextBox_TextChanged(object sender, EventArgs e)
		{
			SharedAccessPolicy policy = (SharedAccessPolicy)this.policyTextBox.Tag;
			this.Controller.Model.Policy = policy;
			
			if (policy == null)
			{
				this.startLabel.Enabled = this.startDateTimePicker.Enabled = true;
				this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = true;
				this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = this.deleteCheckBox.Enabled = true;
				this.listCheckBox.Enabled = this.Controller.Model.ObjectType != BlobService.BlobSharedAccessSignatureObjectType.Blob;
				if (!this.listCheckBox.Enabled)
				{
					this.listCheckBox.Checked = false;
				}
			}
			else
			{
				// Both Shared Access Policy start and expiry times are optional 
				this.startLabel.Enabled = this.startDateTimePicker.Enabled = !policy.StartTime.HasValue;
				// A time that the policy sets is shown with the policy's value and locked. A time
				// that the policy leaves open is unlocked and unchecked, so the user can fill it
				// in.
				this.startDateTimePicker.Checked = policy.StartTime.HasValue;
				if (this.startDateTimePicker.Checked)
				{
					this.startDateTimePicker.Value = policy.StartTime.Value;
				}

				this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = !policy.ExpiryTime.HasValue;
				this.expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue;
				if (this.expiryDateTimePicker.Checked)
				{
					this.expiryDateTimePicker.Value = policy.ExpiryTime.Value;
				}

				// Permissions are all or nothing: any permission in the policy locks every
				// checkbox and copies the policy's flags into them. For example, a policy with
				// only Read leaves Read checked and the other three unchecked. Each change raises
				// CheckedChanged, so the model follows.
				bool hasPermissions = policy.Permissions != SharedAccessPermissions.None;
				
				this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = this.deleteCheckBox.Enabled = !hasPermissions;
				this.listCheckBox.Enabled = !hasPermissions && this.Controller.Model.ObjectType != BlobService.BlobSharedAccessSignatureObjectType.Blob;
				if (hasPermissions)
				{
					this.readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
					this.writeCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Write);
					this.deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
					this.listCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.List);
				}
				else if (!this.listCheckBox.Enabled)
				{
					this.listCheckBox.Checked = false;
				}
			}
		}

		/// <summary>
		/// Policies come from the container of the first item: the item itself if it is a
		/// container, otherwise the blob's container. The model's current policy is passed along as
		/// well.
		/// </summary>
		private void browseButton_Click(object sender, EventArgs e)
		{
			object item = this.Controller.Model.Items[0];

			using (ContainerPolicyForm form = new ContainerPolicyForm(null, this.Controller.Model.Policy,
				item is BlobService.Container ? (BlobService.Container)item :
                ((BlobService.Blob)item).Container))
			{
				if (form.ShowDialog() == DialogResult.OK)
				{
					SharedAccessPolicy policy = form.Controller.Model.SelectedPolicy;
					// Tag is set before Text because setting Text raises TextChanged, which reads
					// Tag.
					this.policyTextBox.Tag = policy;
					this.policyTextBox.Text = policy.Id;
				}
			}
		}

		private void clearPolicyButton_Click(object sender, EventArgs e)
		{
			// Same order as in browseButton_Click: Tag goes first, so the TextChanged handler sees
			// no policy and unlocks the fields.
			this.policyTextBox.Tag = null;
			
			this.policyTextBox.Text = string.Empty;
		}

		private void signaturesGridView_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Right)
			{
				// The menu opens at the click point, given in grid coordinates.
				this.contextMenu.Show(this.signaturesGridView, new System.Drawing.Point(e.X, e.Y));
			}
		}

		private void copyMenuItem_Click(object sender, EventArgs e)
		{
			// Copies the selected content, without header text as the designer sets, and only when
			// the grid returns something to copy.
			var dataObject = this.signaturesGridView.GetClipboardContent();
			if (dataObject != null)
			{
				Clipboard.SetDataObject(dataObject);
			}
		}

		private void signaturesGridView_KeyUp(object sender, KeyEventArgs e)
		{
			// The context-menu key has no mouse position, so the menu opens at the first selected
			// row, or failing that at the first selected cell.
			if (e.KeyData == Keys.Apps)
			{
				if (this.signaturesGridView.SelectedCells.Count > 0
					|| this.signaturesGridView.SelectedRows.Count > 0)
				{
					var rect = this.signaturesGridView.SelectedRows.Count > 0 ?
						this.signaturesGridView.GetRowDisplayRectangle(this.signaturesGridView.SelectedRows[0].Index, true) :
						this.signaturesGridView.GetCellDisplayRectangle(this.signaturesGridView.SelectedCells[0].ColumnIndex, this.signaturesGridView.SelectedCells[0].RowIndex, true);
					this.contextMenu.Show(this.signaturesGridView, rect.Location);
				}
			}
		}
	}
}
