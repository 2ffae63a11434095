/*
 * Edits one shared access policy in a dialog. The constructor wraps the policy in a controller,
 * Load copies the controller's model into the id box, date pickers and permission check boxes, and
 * the OK click builds a new policy from those controls and hands it to the model. Times are shown
 * in local time and stored in UTC, and OK stays disabled while the trimmed id is empty.
 */
#region Using Directives

using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.UI;

#endregion

namespace TalraRo.TableXplorer.Azure.UI {

  internal partial class PolicyEditForm : DpiAwareForm {

    public PolicyEditForm(SharedAccessPolicy policy) {
      InitializeComponent();
      Controller = new PolicyEditController(policy);
      Font = System.Drawing.SystemFonts.DialogFont;
    }

    public PolicyEditController Controller {
      get;
      private set;
    }

    private void PushModel(PolicyEditModel model) {
      // The id is trimmed, so " a1 " is stored as "a1"; an unchecked picker gives a null time.
      SharedAccessPolicy policy = new SharedAccessPolicy(idTextBox.Text.Trim()) {
        StartTime = startDateTimePicker.Checked ? (DateTime?)startDateTimePicker.Value.ToUniversalTime() : null,
        ExpiryTime = expiryDateTimePicker.Checked ? (DateTime?)expiryDateTimePicker.Value.ToUniversalTime() : null,
        Permissions = _GetPermissions(),
      };
      model.SetPolicy(policy);
    }

    private SharedAccessPermissions _GetPermissions() {
      // This array and the check box array are parallel, so index i pairs a flag with its box and
      // the order must match. Example: with Query and Delete ticked, the result is None | Query |
      // Delete.
      var permissions = new[] {
        SharedAccessPermissions.Query,
        SharedAccessPermissions.Add,
        SharedAccessPermissions.Update,
        SharedAccessPermissions.Delete,
      };
      var checkBoxes = new[] {
        queryTableCheckBox,
        addTableCheckBox,
        updateTableCheckBox,
        deleteTableCheckBox,
      };
      var result = SharedAccessPermissions.None;
      for (int i = 0, max = permissions.Length; i < max; i++) {
        if (checkBoxes[i].Checked) {
          result |= permissions[i];
        }
      }
      return result;
    }

    private void BindModel(PolicyEditModel model) {
      idTextBox.Text = model.Policy.Id;
      // The designer leaves both pickers unchecked, so a missing time keeps its picker unchecked
      // and PushModel later writes null again.
      if (model.Policy.StartTime.HasValue) {
        startDateTimePicker.Checked = true;
        startDateTimePicker.Value = model.Policy.StartTime.Value.ToLocalTime();
      }
      if (model.Policy.ExpiryTime.HasValue) {
        expiryDateTimePicker.Checked = true;
        expiryDateTimePicker.Value = model.Policy.ExpiryTime.Value.ToLocalTime();
      }

      var permissions = new[] {
        SharedAccessPermissions.Query,
        SharedAccessPermissions.Add,
        SharedAccessPermissions.Update,
        SharedAccessPermissions.Delete,
      };
      var checkBoxes = new[] {
        queryTableCheckBox,
        addTableCheckBox,
        updateTableCheckBox,
        deleteTableCheckBox,
      };
      // Each flag present in Permissions ticks its box; boxes are only set here, never cleared.
      for (int i = 0, max = permissions.Length; i < max; i++) {
        if ((model.Policy.Permissions & permissions[i]) != 0) {
          checkBoxes[i].Checked = true;
        }
      }
    }

    private void EnableOkButton() {
      // An id of only spaces counts as empty.
      okButton.Enabled = (idTextBox.Text.Trim().Length > 0);
    }

    private void PolicyEditForm_Load(object sender, EventArgs e) {
      BindModel(Controller.Model);
      EnableOkButton();
    }

    private void generateButton_Click(object sender, EventArgs e) {
      idTextBox.Text = Guid.NewGuid().ToString();
    }

    private void idTextBox_TextChanged(object sender, EventArgs e) {
      EnableOkButton();
    }

    private void okButton_Click(object sender, EventArgs e) {
      PushModel(Controller.Model);
    }
  }
}
