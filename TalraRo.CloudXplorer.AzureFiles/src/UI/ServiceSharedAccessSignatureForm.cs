/*
 * A dialog that gathers shared access signature settings for a set of shares or files and shows
 * the resulting signatures in a two-column grid. Each control's change handler writes one value
 * into the controller's model. Once the form has loaded, every PropertyChanged raised by the model
 * rebuilds the grid from Controller.CreateSignatures, with a wait cursor shown meanwhile. Picking
 * a stored policy fills in and locks the start, expiry and permission controls the policy defines,
 * and clearing the policy unlocks them. A right click or the context menu key offers a copy
 * command for the selected cell.
 */
namespace TalraRo.CloudXplorer.AzureFiles.UI {
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Windows.Forms;
  using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
  using TalraRo.CloudXplorer.AzureFiles.Properties;
  using TalraRo.CloudXplorer.Common;
  using System.Net;

  internal partial class ServiceSharedAccessSignatureForm : Form {

    /// <summary>
    /// Set once in the constructor; every handler below reads or writes its Model.
    /// </summary>
    public ServiceSharedAccessSignatureController Controller { get; private set; }

    public ServiceSharedAccessSignatureForm(object[] items, ServiceSharedAccessSignatureObjectType objectType) {

      InitializeComponent();

      FormHelper.Init(this);
      // The columns bind through DataPropertyName (ObjectName, Signature), so auto-generation is
      // off to keep the grid to those two columns.
      signaturesGridView.AutoGenerateColumns = false;

      this.Controller = new ServiceSharedAccessSignatureController(items, objectType);
    }

    private void ServiceSharedAccessSignatureForm_Load(object sender, EventArgs e) {

      // These assignments raise their change handlers before the PropertyChanged subscription
      // below, so they fill the model without rebuilding the grid.
      protocolComboBox.SelectedIndex = 0;
      apiVersionComboBox.SelectedIndex = 0;
      // The designer leaves this picker unchecked, so the ValueChanged raised here stores null.
      // The real expiry is stored further down. For example, opening at 14:05 local time shows
      // 15:05.
      this.expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);

      // The list permission is not offered when the objects are files.
      this.listCheckBox.Enabled = this.Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.File;

      this.Controller.Model.PropertyChanged += (s, ee) => {

        this.Cursor = Cursors.WaitCursor;
        // Pumps pending messages so the wait cursor appears before the signatures are built.
        Application.DoEvents();

        try {
          // If CreateSignatures throws InvalidOperationException, the exception is ignored and the
          // grid keeps its previous rows.
          this.signaturesGridView.DataSource = this.Controller.CreateSignatures();
        }
        catch (InvalidOperationException) { }
        finally {
          this.Cursor = Cursors.Default;
        }
      };

      // By default, make sure that the expire time is sent.
      expiryDateTimePicker.Checked = true;
      // Ticking the box raises no ValueChanged under Mono, so the model takes the expiry here.
      expiryDateTimePicker_ValueChanged(expiryDateTimePicker, EventArgs.Empty);

      // Also always use read access as the default
      this.readCheckBox.Checked = true;
    }

    private void startDateTimePicker_ValueChanged(object sender, EventArgs e) {

      if (!startDateTimePicker.Checked) {
        Controller.Model.StartTime = null;
      }
      else {
        Controller.Model.StartTime = startDateTimePicker.Value;
      }
    }

    private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e) {

      if (!expiryDateTimePicker.Checked) {
        Controller.Model.ExpiryTime = null;
      }
      else {
        Controller.Model.ExpiryTime = expiryDateTimePicker.Value;
      }
    }

    /// <summary>
    /// Each permission box maps to one model flag. After load, each change rebuilds the grid
    /// through PropertyChanged.
    /// </summary>
    private void readCheckBox_CheckedChanged(object sender, EventArgs e) {
      Controller.Model.ReadAccess = readCheckBox.Checked;
    }

    private void writeCheckBox_CheckedChanged(object sender, EventArgs e) {
      Controller.Model.WriteAccess = writeCheckBox.Checked;
    }

    private void deleteCheckBox_CheckedChanged(object sender, EventArgs e) {
      Controller.Model.DeleteAccess = deleteCheckBox.Checked;
    }

    private void listCheckBox_CheckedChanged(object sender, EventArgs e) {
      Controller.Model.ListAccess = listCheckBox.Checked;
    }

    private void createCheckBox_CheckedChanged(object sender, EventArgs e) {
      Controller.Model.CreateAccess = createCheckBox.Checked;
    }

    /// <summary>
    /// The selected policy travels in Tag, and Text only shows its Id. This handler fires on Text,
    /// so callers must set Tag before Text.
    /// </summary>
    private void policyTextBox_TextChanged(object sender, EventArgs e) {

      SharedAccessPolicy policy = (SharedAccessPolicy)policyTextBox.Tag;

      Controller.Model.Policy = policy;

      if (policy == null) {

        this.startLabel.Enabled = this.startDateTimePicker.Enabled = true;
        this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = true;

        this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = this.deleteCheckBox.Enabled = this.createCheckBox.Enabled = true;

        // With no policy, the list box stays disabled and unchecked for files, so ListAccess is
        // never sent for them.
        this.listCheckBox.Enabled = this.Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.File;

        if (!this.listCheckBox.Enabled) {
          this.listCheckBox.Checked = false;
        }

      }
      else {

        // A time set by the policy disables its picker. The picker is ticked only when the policy
        // time is earlier than DateTime.MaxValue. The handler is then called directly so the model
        // takes the picker's new state.
        this.startLabel.Enabled = this.startDateTimePicker.Enabled = policy.StartTime == null;

        this.startDateTimePicker.Checked = policy.StartTime != null && policy.StartTime.Value < DateTime.MaxValue;

        if (this.startDateTimePicker.Checked) {
          this.startDateTimePicker.Value = policy.StartTime.Value;
        }

        this.startDateTimePicker_ValueChanged(this, EventArgs.Empty);

        this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = policy.ExpiryTime == null;

        this.expiryDateTimePicker.Checked = policy.ExpiryTime != null && policy.ExpiryTime.Value < DateTime.MaxValue;

        if (this.expiryDateTimePicker.Checked) {
          this.expiryDateTimePicker.Value = policy.ExpiryTime.Value;
        }

        this.expiryDateTimePicker_ValueChanged(this, EventArgs.Empty);

        // A zero permission set leaves permissions to the signature, so the boxes stay editable.
        // Otherwise they mirror the policy's flags and are disabled.
        bool permissionsSet = policy.Permissions != 0;

        this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = this.deleteCheckBox.Enabled = this.createCheckBox.Enabled = !permissionsSet;

        this.listCheckBox.Enabled = !permissionsSet && this.Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.File;

        if (permissionsSet) {
          readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
          writeCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Write);
          deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
          listCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.List);
          createCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Create);
        }
        else {

          if (!this.listCheckBox.Enabled) {
            this.listCheckBox.Checked = false;
          }

        }

      }

    }

    private void browseButton_Click(object sender, EventArgs e) {

      // The first item supplies the share whose policies are listed. It is cast to File when it is
      // not a Share.
      object firstItem = Controller.Model.Items[0];

      using (SharePolicyForm dialog = new SharePolicyForm(null, Controller.Model.Policy, firstItem as Share ?? ((AzureFiles.Infrastructure.File)firstItem).Share)) {

        if (dialog.ShowDialog() == DialogResult.OK) {

          SharedAccessPolicy policy = dialog.Controller.Model.SelectedPolicy;

          // Tag is assigned first because policyTextBox_TextChanged reads it when Text changes.
          policyTextBox.Tag = policy;
          policyTextBox.Text = policy.Id;
        }
      }
    }

    private void clearPolicyButton_Click(object sender, EventArgs e) {
      policyTextBox.Tag = null;
      policyTextBox.Text = string.Empty;
    }

    private void signaturesGridView_MouseUp(object sender, MouseEventArgs e) {

      // Select the item the user right clicked on.
      if (e.Button == MouseButtons.Right) {

        DataGridView.HitTestInfo info = signaturesGridView.HitTest(e.X, e.Y);

        // Clicks on headers or empty space give a negative index and show no menu.
        if (info.RowIndex >= 0 && info.ColumnIndex >= 0) {

          signaturesGridView.ClearSelection();
          signaturesGridView.Rows[info.RowIndex].Cells[info.ColumnIndex].Selected = true;

          // The clicked cell becomes the sole selection, so copy takes exactly that cell.
          contextMenu.Show(signaturesGridView, new Point(e.X, e.Y));
        }
      }
    }

    private void copyMenuItem_Click(object sender, EventArgs e) {

      // This returns null when nothing is selected. Passing true to SetDataObject keeps the data
      // after the application exits. Any exception from the clipboard is ignored.
      DataObject data = signaturesGridView.GetClipboardContent();

      if (data != null) {
        try {
          Clipboard.SetDataObject(data, true);
        }
        catch (Exception) { }
      }
    }

    private void signaturesGridView_KeyUp(object sender, KeyEventArgs e) {

      // Context menu key
      if (e.KeyData == Keys.Apps) {

        if (signaturesGridView.SelectedCells.Count > 0 || signaturesGridView.SelectedRows.Count > 0) {

          Rectangle rectangle;

          // The menu is anchored at the top-left of the first selected row if there is one,
          // otherwise at the first selected cell.
          if (signaturesGridView.SelectedRows.Count > 0) {
            rectangle = signaturesGridView.GetRowDisplayRectangle(signaturesGridView.SelectedRows[0].Index, true);
          }
          else {
            rectangle = signaturesGridView.GetCellDisplayRectangle(signaturesGridView.SelectedCells[0].ColumnIndex, signaturesGridView.SelectedCells[0].RowIndex, true);
          }

          contextMenu.Show(signaturesGridView, rectangle.Location);
        }
      }
    }

    private void apiVersionComboBox_SelectedIndexChanged(object sender, EventArgs e) {

      int index = apiVersionComboBox.SelectedIndex;

      // Index 0 sends no explicit version (null). Any other entry passes its text as the version.
      if (index == 0) {
        Controller.Model.ApiVersion = null;
      }
      else {
        Controller.Model.ApiVersion = (string)apiVersionComboBox.SelectedItem;
      }
    }

    private void ipRangeFromTextBox_TextChanged(object sender, EventArgs e) {

      IPAddress ipAddressFrom;

      string testValue = ipRangeFromTextBox.Text.Trim();
      if (!string.IsNullOrEmpty(testValue) && IPAddress.TryParse(testValue, out ipAddressFrom)) {

        errorProvider.SetError(ipRangeFromTextBox, null);
        Controller.Model.IpAddressFrom = ipAddressFrom.ToString();
      }
      else {
        Controller.Model.IpAddressFrom = null;
        errorProvider.SetError(ipRangeFromTextBox, Error.InvalidIpAddress);
      }
    }

    private void ipRangeToTextBox_TextChanged(object sender, EventArgs e) {

      // Same rules as the start of the range, applied to the end address.
      IPAddress ipAddressTo;

      string testValue = ipRangeToTextBox.Text.Trim();
      if (!string.IsNullOrEmpty(testValue) && IPAddress.TryParse(testValue, out ipAddressTo)) {

        errorProvider.SetError(ipRangeToTextBox, null);
        Controller.Model.IpAddressTo = ipAddressTo.ToString();
      }
      else {
        Controller.Model.IpAddressTo = null;
        errorProvider.SetError(ipRangeToTextBox, Error.InvalidIpAddress);
      }
    }

    private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e) {

      int index = protocolComboBox.SelectedIndex;

      // Index 0 allows any protocol. Every other index restricts the signature to HTTPS.
      if (index == 0) {
        Controller.Model.IsHttpsOnly = false;
      }
      else {
        Controller.Model.IsHttpsOnly = true;
      }
    }
  }

  /// <summary>
  /// Holds one grid row. Its property names match the DataPropertyName values of the Property and
  /// Value columns.
  /// </summary>
  internal class ServiceSharedAccessSignatureContainer {

    public string ObjectName { get; set; }

    public string Signature { get; set; }
  }
}
