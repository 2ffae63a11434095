/*
 * Edits the options of a shared access signature for the given items and shows the signatures
 * generated from them in a grid. Each control handler writes one value into Controller.Model. The
 * load handler attaches a PropertyChanged handler that rebuilds the whole grid from
 * Controller.CreateSignatures after each model change. A stored access policy chosen in a dialog
 * travels in policyTextBox.Tag. When the policy changes, the fields the policy fixes are locked
 * and filled from it. A context menu, opened by right-click or the Apps key, copies the selected
 * cell.
 */
using System;
using System.Net;
using System.Security.Policy;
using System.Windows.Forms;

using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
  internal partial class ServiceSharedAccessSignatureForm : Form
  {
    /// <summary>
    /// Built in the constructor; its Model holds all option state that the handlers write to and
    /// that signature generation reads.
    /// </summary>
    public ServiceSharedAccessSignatureController Controller { get; private set; }

    public ServiceSharedAccessSignatureForm(object[] items, ServiceSharedAccessSignatureObjectType objectType)
    {
      this.InitializeComponent();

      FormHelper.Init(this);

      // Only the two designer columns, bound to ObjectName and Signature, appear in the grid.
      this.signaturesGridView.AutoGenerateColumns = false;

      Controller = new ServiceSharedAccessSignatureController(items, objectType);
    }

    private void SharedAccessSignatureForm_Load(object sender, EventArgs e)
    {
      // These indices are set before the PropertyChanged subscription below. Their handlers
      // therefore store the protocol and API version defaults without generating signatures.
      protocolComboBox.SelectedIndex = 0;
      apiVersionComboBox.SelectedIndex = 0;

      // The picker is still unchecked here, so its ValueChanged handler stores a null expiry. The
      // one-hour default reaches the model only once the picker is checked.
      expiryDateTimePicker.Value = DateTime.UtcNow.ToLocalTime().AddHours(1);

      // List access is offered only for non-blob objects.
      this.listCheckBox.Enabled = Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.Blob;

      // Any change to a model property regenerates every signature. An InvalidOperationException
      // skips the assignment, so the grid keeps its previous data source.
      Controller.Model.PropertyChanged += (s, ee) =>
                                          {
                                            this.Cursor = Cursors.WaitCursor;
                                            // Lets the wait cursor paint before generation starts.
                                            Application.DoEvents();
                                            try
                                            {
                                              signaturesGridView.DataSource = Controller.CreateSignatures();
                                            }
                                            catch (InvalidOperationException)
                                            {
                                              // ignores;
                                            }
                                            finally
                                            {
                                              this.Cursor = Cursors.Default;
                                            }
                                          };

      // These steps run after the subscription. As a result the first grid contents reflect a
      // one-hour expiry and read access.
      expiryDateTimePicker.Checked = true;
      // Ticking the box raises no ValueChanged under Mono, so the model takes the expiry here.
      expiryDateTimePicker_ValueChanged(expiryDateTimePicker, EventArgs.Empty);
      readCheckBox.Checked = true;
    }

    /// <summary>
    /// An unchecked picker means no start time, whatever date it shows.
    /// </summary>
    private void startDateTimePicker_ValueChanged(object sender, EventArgs e)
    {
      if (startDateTimePicker.Checked)
        Controller.Model.StartTime = startDateTimePicker.Value;
      else
        Controller.Model.StartTime = null;
    }

    private void expiryDateTimePicker_ValueChanged(object sender, EventArgs e)
    {
      if (expiryDateTimePicker.Checked)
        Controller.Model.ExpiryTime = expiryDateTimePicker.Value;
      else
        Controller.Model.ExpiryTime = null;
    }

    private void readCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Controller.Model.ReadAccess = readCheckBox.Checked;
    }

    private void writeCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Controller.Model.WriteAccess = writeCheckBox.Checked;
    }

    private void deleteCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Controller.Model.DeleteAccess = deleteCheckBox.Checked;
    }

    private void listCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Controller.Model.ListAccess = listCheckBox.Checked;
    }

    private void createCheckBox_CheckedChanged(object sender, EventArgs e)
    {
      Controller.Model.CreateAccess = createCheckBox.Checked;
    }

    /// <summary>
    /// The policy object rides in Tag, while Text only shows its Id. Callers set Tag before Text,
    /// so this handler, raised by the Text change, reads the new policy.
    /// </summary>
    private void policyTextBox_TextChanged(object sender, EventArgs e)
    {
      var policy = (SharedAccessPolicy)this.policyTextBox.Tag;
      this.Controller.Model.Policy = policy;
      // With no policy, every field is editable again. List stays disabled and cleared for blobs.
      if (policy == null)
      {
        this.startLabel.Enabled = this.startDateTimePicker.Enabled = true;
        this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = true;
        var state = (this.deleteCheckBox.Enabled = this.createCheckBox.Enabled = true);
        this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = state;
        this.listCheckBox.Enabled = this.Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.Blob;
        if (!this.listCheckBox.Enabled)
          this.listCheckBox.Checked = false;
      }
      else
      {
        // A time the policy sets locks the matching picker. A time of DateTime.MaxValue locks the
        // picker but leaves it unchecked. For example, a policy with only an expiry leaves start
        // editable and shows the policy's expiry locked.
        this.startLabel.Enabled = this.startDateTimePicker.Enabled = !policy.StartTime.HasValue;
        this.startDateTimePicker.Checked = policy.StartTime.HasValue && (policy.StartTime < DateTime.MaxValue);
        if (this.startDateTimePicker.Checked)
        {
          this.startDateTimePicker.Value = policy.StartTime.Value;
        }
        // Called directly because setting Checked or Value to their current values raises no
        // event. Without this call the model could keep a stale time.
        this.startDateTimePicker_ValueChanged(this, EventArgs.Empty);

        this.expiryLabel.Enabled = this.expiryDateTimePicker.Enabled = !policy.ExpiryTime.HasValue;
        this.expiryDateTimePicker.Checked = policy.ExpiryTime.HasValue && (policy.ExpiryTime < DateTime.MaxValue);
        if (this.expiryDateTimePicker.Checked)
        {
          this.expiryDateTimePicker.Value = policy.ExpiryTime.Value;
        }
        this.expiryDateTimePicker_ValueChanged(this, EventArgs.Empty);

        // Zero permissions leave the choice to the signature. Any flag set locks all check boxes
        // and copies the policy's flags. For example, Read plus List checks read and list and
        // clears the others.
        var permissionsSet = (int)policy.Permissions != 0;
        var state = (this.deleteCheckBox.Enabled = this.createCheckBox.Enabled = !permissionsSet);
        this.permissionsLabel.Enabled = this.readCheckBox.Enabled = this.writeCheckBox.Enabled = state;
        this.listCheckBox.Enabled = !permissionsSet && this.Controller.Model.ObjectType != ServiceSharedAccessSignatureObjectType.Blob;
        if (permissionsSet)
        {
          readCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Read);
          writeCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Write);
          deleteCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Delete);
          listCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.List);
          createCheckBox.Checked = policy.HasPermission(SharedAccessPermissions.Create);
        }
        else if (!this.listCheckBox.Enabled)
          this.listCheckBox.Checked = false;
      }
    }

    private void browseButton_Click(object sender, EventArgs e)
    {
      // Only the first item is used to find the container; a blob item supplies its own Container.
      var item = this.Controller.Model.Items[0];
      using (var policyForm = new ContainerPolicyForm(null, 
        this.Controller.Model.Policy,
        item as Container ?? ((Blob)item).Container))
      {
        if (policyForm.ShowDialog() == DialogResult.OK)
        {
          // Tag must be set before Text so the TextChanged handler sees this policy.
          var policy = policyForm.Controller.Model.SelectedPolicy;
          this.policyTextBox.Tag = policy;
          this.policyTextBox.Text = policy.Id;
        }
      }
    }

    private void clearPolicyButton_Click(object sender, EventArgs e)
    {
      // Same order as in browse: the cleared Tag makes the TextChanged handler unlock every field.
      this.policyTextBox.Tag = null;
      this.policyTextBox.Text = string.Empty;
    }

    private void signaturesGridView_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        // Headers hit-test to index -1 and are ignored. Selecting just the clicked cell makes Copy
        // take that cell alone.
        var hitTest = this.signaturesGridView.HitTest(e.X, e.Y);
        if (hitTest.RowIndex >= 0 && hitTest.ColumnIndex >= 0)
        {
          this.signaturesGridView.ClearSelection();
          this.signaturesGridView.Rows[hitTest.RowIndex].Cells[hitTest.ColumnIndex].Selected = true;
          this.contextMenu.Show(this.signaturesGridView, new System.Drawing.Point(e.X, e.Y));
        }
      }
    }

    private void copyMenuItem_Click(object sender, EventArgs e)
    {
      // The grid's copy mode leaves out header text. Null comes back when nothing is selected.
      var dataObject = this.signaturesGridView.GetClipboardContent();
      if (dataObject != null)
      {
        try
        {
          // True keeps the copied data on the clipboard after the application exits.
          Clipboard.SetDataObject(dataObject, true);
        }
        catch (Exception)
        {
          // ignore, can occur with copy/cut operation.
        }
      }
    }

    private void signaturesGridView_KeyUp(object sender, KeyEventArgs e)
    {
      // The Apps key opens the same menu at the first selected row, or else at the first selected
      // cell.
      if (e.KeyData == Keys.Apps)
      {
        if ((this.signaturesGridView.SelectedCells.Count > 0) || (this.signaturesGridView.SelectedRows.Count > 0))
        {
          // Non-keyboard equivalent of right-clicking
          System.Drawing.Rectangle cellRect;
          if (this.signaturesGridView.SelectedRows.Count > 0)
          {
            cellRect = this.signaturesGridView.GetRowDisplayRectangle(this.signaturesGridView.SelectedRows[0].Index, true);
          }
          else
          {
            cellRect =
              this.signaturesGridView.GetCellDisplayRectangle(this.signaturesGridView.SelectedCells[0].ColumnIndex,
                                                              this.signaturesGridView.SelectedCells[0].RowIndex, true);
          }
          this.contextMenu.Show(this.signaturesGridView, cellRect.Location);
        }
      }
    }

    private void apiVersionComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Index 0 stores null, meaning no explicit version; other entries pass their item text.
      var index = this.apiVersionComboBox.SelectedIndex;
      if (index == 0)
      {
        this.Controller.Model.ApiVersion = null;
      }
      else
      {
        this.Controller.Model.ApiVersion = (string)this.apiVersionComboBox.SelectedItem;
      }
    }

    private void ipRangeFromTextBox_TextChanged(object sender, EventArgs e)
    {
      IPAddress address;
      // Surrounding spaces are trimmed, and a parsed address is stored in its normalized ToString
      // form. Empty or unparsable text stores null and shows the error icon, so an empty field is
      // flagged too.
      var text = this.ipRangeFromTextBox.Text.Trim();
      if (!string.IsNullOrEmpty(text) && IPAddress.TryParse(text, out address))
      {
        this.errorProvider.SetError(this.ipRangeFromTextBox, null);
        this.Controller.Model.IpAddressFrom = address.ToString();
      }
      else
      {
        this.Controller.Model.IpAddressFrom = null;
        this.errorProvider.SetError(this.ipRangeFromTextBox, Error.InvalidIpAddress);
      }
    }

    private void ipRangeToTextBox_TextChanged(object sender, EventArgs e)
    {
      IPAddress address;
      // Same rules as the lower bound of the range.
      var text = this.ipRangeToTextBox.Text.Trim();
      if (!string.IsNullOrEmpty(text) && IPAddress.TryParse(text, out address))
      {
        this.errorProvider.SetError(this.ipRangeToTextBox, null);
        this.Controller.Model.IpAddressTo = address.ToString();
      }
      else
      {
        this.Controller.Model.IpAddressTo = null;
        this.errorProvider.SetError(this.ipRangeToTextBox, Error.InvalidIpAddress);
      }
    }

    private void protocolComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Index 0 clears IsHttpsOnly; any other index sets it.
      var index = this.protocolComboBox.SelectedIndex;
      if (index == 0)
      {
        this.Controller.Model.IsHttpsOnly = false;
      }
      else
      {
        this.Controller.Model.IsHttpsOnly = true;
      }
    }
  }
}
