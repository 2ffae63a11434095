/*
 * Edits one shared access policy. Load copies the model's policy into the id box, the two date
 * pickers and the permission check boxes. The OK click builds a new policy from those controls and
 * stores it in the model. The OK button's designer DialogResult then closes the dialog with OK.
 * Times are kept in UTC and shown in local time. In both GetPolicy and Load, the flag array and
 * the check box array are paired by index, so they must list the same permissions in the same
 * order.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal partial class PolicyEditForm : Form
    {
        public PolicyEditController Controller { get; private set; }

        public PolicyEditForm(SharedAccessPolicy policy)
        {
            InitializeComponent();
            FormHelper.Init(this);

            this.Controller = new PolicyEditController(policy);
        }

        /// <summary>
        /// Builds a new object instead of changing the one loaded. If the dialog is cancelled, the
        /// policy the form was given is left as it was.
        /// </summary>
        SharedAccessPolicy GetPolicy()
        {
            SharedAccessPermissions[] permissionValues = new[]
            {
				SharedAccessPermissions.Read,
				SharedAccessPermissions.Write,
				SharedAccessPermissions.Delete,
				SharedAccessPermissions.List,
				SharedAccessPermissions.Create
			};
            var permissionCheckBoxes = new[]
            {
				readCheckBox,
				writeCheckBox,
				deleteCheckBox,
				listCheckBox,
				createCheckBox,
			};

            SharedAccessPermissions permissions = SharedAccessPermissions.None;
            for (int i = 0; i < permissionValues.Length; i++)
            {
                // Checked boxes are ORed together. For example, Read and List checked gives Read |
                // List, and no box checked leaves None.
                if (permissionCheckBoxes[i].Checked) permissions |= permissionValues[i];
            }

            // An unchecked picker yields a null time. A checked one is converted from local time
            // to UTC.
            SharedAccessPolicy policy = new SharedAccessPolicy(idTextBox.Text.Trim())
            {
                StartTime = startDateTimePicker.Checked ? (DateTime?)startDateTimePicker.Value.ToUniversalTime() : null,
                ExpiryTime = expiryDateTimePicker.Checked ? (DateTime?)expiryDateTimePicker.Value.ToUniversalTime() : null,
                Permissions = permissions
            };

            return policy;
        }

        void EnableOkButton()
        {
            // OK is allowed only while the id has a character other than whitespace.
            okButton.Enabled = idTextBox.Text.Trim().Length > 0;
        }

        void PolicyEditForm_Load(object sender, EventArgs e)
        {
            PolicyEditModel model = Controller.Model;
            idTextBox.Text = model.Policy.Id;

            // The pickers start unchecked from the designer, so a missing time stays unchecked and
            // GetPolicy reads it back as null.
            if (model.Policy.StartTime.HasValue)
            {
                startDateTimePicker.Checked = true;
                startDateTimePicker.Value = model.Policy.StartTime.Value.ToLocalTime();
            }

            if (model.Policy.ExpiryTime.HasValue)
            {
                expiryDateTimePicker.Checked = true;
                expiryDateTimePicker.Value = model.Policy.ExpiryTime.Value.ToLocalTime();
            }

            SharedAccessPermissions[] permissionValues = new[]
            {
				SharedAccessPermissions.Read,
				SharedAccessPermissions.Write,
				SharedAccessPermissions.Delete,
				SharedAccessPermissions.List,
				SharedAccessPermissions.Create
			};
            var permissionCheckBoxes = new[]
            {
				readCheckBox,
				writeCheckBox,
				deleteCheckBox,
				listCheckBox,
				createCheckBox,
			};
            // Boxes are only ever set to checked here. A flag absent from the policy leaves its
            // box as the designer created it.
            for (int i = 0; i < permissionValues.Length; i++)
            {
                if ((model.Policy.Permissions & permissionValues[i]) != 0)
                {
                    permissionCheckBoxes[i].Checked = true;
                }
            }

            // Called directly so the button state matches the loaded id even when assigning the
            // text raised no TextChanged.
            EnableOkButton();
        }

        void generateButton_Click(object sender, System.EventArgs e)
        {
            // The new GUID text raises TextChanged, which enables OK.
            idTextBox.Text = Guid.NewGuid().ToString();
        }

        void idTextBox_TextChanged(object sender, System.EventArgs e)
        {
            EnableOkButton();
        }

        void okButton_Click(object sender, System.EventArgs e)
        {
            // Replaces the model's policy with the one rebuilt from the controls. The caller reads
            // it after ShowDialog returns OK.
            Controller.Model.Policy = GetPolicy();
        }
    }
}
