/*
 * Edits one shared access policy. Load copies its id, its optional start and expiry times and its
 * permission flags from Controller.Model.Policy into the controls. OK builds a new
 * SharedAccessPolicy from the controls and stores it back in the model. Times are kept in UTC in
 * the policy and shown in local time, and an unchecked date picker means no time is set. OK is
 * enabled only while the trimmed id is non-empty, and Generate fills the id with a new GUID.
 */
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal partial class PolicyEditForm : Form {
        public PolicyEditController Controller { get; private set; }

        public PolicyEditForm(SharedAccessPolicy policy) {
            InitializeComponent();
            FormHelper.Init(this);
            this.Controller = new PolicyEditController(policy);
        }

        private SharedAccessPolicy GetPolicy() {
            // This array and checkboxes are parallel, so index i pairs one flag with one box. Both
            // arrays, here and in Load, must keep the same order. For example, if Read and List
            // are checked, flags becomes Read | List.
            SharedAccessPermissions[] permissions = { SharedAccessPermissions.Read, SharedAccessPermissions.Write, SharedAccessPermissions.Delete, SharedAccessPermissions.List,
                                                 SharedAccessPermissions.Create };

            CheckBox[] checkboxes = { this.readCheckBox, this.writeCheckBox, this.deleteCheckBox, this.listCheckBox,this.createCheckBox };

            SharedAccessPermissions flags = SharedAccessPermissions.None;
            for (int i = 0; i < permissions.Length; i++) {
                if (checkboxes[i].Checked) {
                    flags |= permissions[i];
                }
            }

            // A new policy object is built from the controls, and OK swaps it into the model
            // instead of changing the old object in place.
            SharedAccessPolicy policy = new SharedAccessPolicy(this.idTextBox.Text.Trim()) {
                StartTime = this.startDateTimePicker.Checked ? (DateTime?)this.startDateTimePicker.Value.ToUniversalTime() : null,
                ExpiryTime = this.expiryDateTimePicker.Checked ? (DateTime?)this.expiryDateTimePicker.Value.ToUniversalTime() : null,
                Permissions = flags
            };
            return policy;
        }

        private void EnableOkButton() {
            this.okButton.Enabled = this.idTextBox.Text.Trim().Length > 0;
        }

        private void PolicyEditForm_Load(object sender, EventArgs e) {
            var model = Controller.Model;
            this.idTextBox.Text = model.Policy.Id;
            if (model.Policy.StartTime.HasValue) {
                this.startDateTimePicker.Checked = true;
                // The picker's Value is set only when a time exists; otherwise the picker keeps
                // the unchecked state from the designer.
                this.startDateTimePicker.Value = model.Policy.StartTime.Value.ToLocalTime();
            }

            if (model.Policy.ExpiryTime.HasValue) {
                this.expiryDateTimePicker.Checked = true;
                this.expiryDateTimePicker.Value = model.Policy.ExpiryTime.Value.ToLocalTime();
            }

            SharedAccessPermissions[] permissions = { SharedAccessPermissions.Read, SharedAccessPermissions.Write, SharedAccessPermissions.Delete, 
                                                 SharedAccessPermissions.List, SharedAccessPermissions.Create };

            CheckBox[] checkboxes = { this.readCheckBox, this.writeCheckBox, this.deleteCheckBox, this.listCheckBox, this.createCheckBox };
            for (int i = 0; i < permissions.Length; i++) {
                // Load only turns boxes on, because every box starts unchecked from the designer.
                if ((model.Policy.Permissions & permissions[i]) != 0) {
                    checkboxes[i].Checked = true;
                }
            }
            // If the id is empty, the Text assignment above raises no TextChanged event, so the
            // button state is set here directly.
            EnableOkButton();
        }

        private void generateButton_Click(object sender, EventArgs e) {
            this.idTextBox.Text = Guid.NewGuid().ToString();
        }

        private void idTextBox_TextChanged(object sender, EventArgs e) {
            this.EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e) {
            // The designer gives this button DialogResult OK, so the modal form closes after this
            // handler stores the policy.
            this.Controller.Model.Policy = this.GetPolicy();
        }
    }
}
