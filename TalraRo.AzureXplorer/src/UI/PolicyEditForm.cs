/*
 * Edits a shared access policy. The constructor creates the controller from the given policy and
 * kind and shows only the permission panel for that kind. On Load, the model's policy is copied
 * into the controls. On OK, a new policy is built from the trimmed id, the optional start and
 * expiry times and the checked permissions, and it is handed to the model. Times are shown in
 * local time and stored in UTC.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VSXtra.Shell;

using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class PolicyEditForm : Form
    {
        public PolicyEditController Controller { get; private set; }

        public PolicyEditForm(SharedAccessPolicy policy, PolicyKind kind)
        {
            InitializeComponent();

            Controller = new PolicyEditController(policy, kind);

            // Any kind other than Table or Queue gets the blob panel, which is the same fallback
            // that _GetPermissions and BindModel use.
            switch (kind)
            {
                case PolicyKind.Table:
                    tablePermissionsPanel.Visible = true;
                    break;
                case PolicyKind.Queue:
                    queuePermissionsPanel.Visible = true;
                    break;
                default:
                    blobPermissionsPanel.Visible = true;
                    break;
            }

            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.DialogFont;
        }

        private void PushModel(PolicyEditModel model)
        {
            // An unchecked picker means no time, so StartTime or ExpiryTime becomes null instead
            // of the value the picker shows.
            SharedAccessPolicy policy = new SharedAccessPolicy(idTextBox.Text.Trim())
            {
                StartTime = startDateTimePicker.Checked ? (DateTime?)startDateTimePicker.Value.ToUniversalTime() : null,
                ExpiryTime = expiryDateTimePicker.Checked ? (DateTime?)expiryDateTimePicker.Value.ToUniversalTime() : null,
                Permissions = _GetPermissions()
            };
            
            model.SetPolicy(policy);
        }      

        /// <summary>
        /// The permissions and checkBoxes arrays are parallel: entry i of one matches entry i of
        /// the other, so both must keep the same order and length.
        /// </summary>
        private SharedAccessPermissions _GetPermissions()
        {
            CheckBox[] checkBoxes;
            SharedAccessPermissions[] permissions;

            switch (Controller.Model.PolicyKind)
            {
                case PolicyKind.Table:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Add,
                        SharedAccessPermissions.Update,
                        SharedAccessPermissions.Delete
                    };
                    checkBoxes = new CheckBox[]
                    {
                        queryTableCheckBox, addTableCheckBox, updateTableCheckBox, deleteTableCheckBox
                    };
                    break;
                case PolicyKind.Queue:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Add,
                        SharedAccessPermissions.Update,
                        SharedAccessPermissions.Process
                    };
                    checkBoxes = new CheckBox[]
                    {
                        readQueueCheckBox, addQueueCheckBox, updateQueueCheckBox, processQueueCheckBox
                    };
                    break;
                default:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Write,
                        SharedAccessPermissions.Delete,
                        SharedAccessPermissions.List
                    };
                    checkBoxes = new CheckBox[]
                    {
                        readBlobCheckBox, writeBlobCheckBox, deleteBlobCheckBox, listBlobCheckBox
                    };
                    break;
            }

            // The flags of the checked boxes are ORed together. For example, a table policy with
            // the query and update boxes checked yields Read | Update. With no boxes checked the
            // result is None.
            SharedAccessPermissions policyPermissions = SharedAccessPermissions.None;
            for (int i = 0; i < permissions.Length; i++)
            {
                if (checkBoxes[i].Checked) 
                    policyPermissions |= permissions[i];
            }

            return policyPermissions;
        }

        /// <summary>
        /// This only sets controls and never clears them. A null time leaves its picker unchecked
        /// as the designer set it, and a flag missing from the policy leaves its box unchecked. So
        /// it depends on being called once, on fresh controls.
        /// </summary>
        private void BindModel(PolicyEditModel model)
        {
            idTextBox.Text = model.Policy.Id;

            if (model.Policy.StartTime != null)
            {
                startDateTimePicker.Checked = true;
                startDateTimePicker.Value = model.Policy.StartTime.Value.ToLocalTime();
            }

            if (model.Policy.ExpiryTime != null)
            {
                expiryDateTimePicker.Checked = true;
                expiryDateTimePicker.Value = model.Policy.ExpiryTime.Value.ToLocalTime();
            }
            
            CheckBox[] checkBoxes;
            SharedAccessPermissions[] permissions;

            // This mapping must match the one in _GetPermissions, or a permission loaded here
            // would be saved back as a different flag.
            switch (Controller.Model.PolicyKind)
            {
                case PolicyKind.Table:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Add,
                        SharedAccessPermissions.Update,
                        SharedAccessPermissions.Delete
                    };
                    checkBoxes = new CheckBox[]
                    {
                        queryTableCheckBox, addTableCheckBox, updateTableCheckBox, deleteTableCheckBox
                    };
                    break;
                case PolicyKind.Queue:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Add,
                        SharedAccessPermissions.Update,
                        SharedAccessPermissions.Process
                    };
                    checkBoxes = new CheckBox[]
                    {
                        readQueueCheckBox, addQueueCheckBox, updateQueueCheckBox, processQueueCheckBox
                    };
                    break;
                default:
                    permissions = new SharedAccessPermissions[]
                    {
                        SharedAccessPermissions.Read,
                        SharedAccessPermissions.Write,
                        SharedAccessPermissions.Delete,
                        SharedAccessPermissions.List
                    };
                    checkBoxes = new CheckBox[]
                    {
                        readBlobCheckBox, writeBlobCheckBox, deleteBlobCheckBox, listBlobCheckBox
                    };
                    break;
            }

            for (int i = 0; i < permissions.Length; i++)
            {
                // Each flag is tested on its own. For example, Read | List on a blob policy checks
                // only the read and list boxes.
                if ((model.Policy.Permissions & permissions[i]) != 0)
                    checkBoxes[i].Checked = true;
            }
        }

        private void EnableOkButton()
        {
            okButton.Enabled = idTextBox.Text.Trim().Length > 0;
        }

        #region Event Handlers

        /// <summary>
        /// Binding happens on Load, after the constructor has created the controller and shown the
        /// right panel. EnableOkButton then reflects the loaded id, so an empty id leaves OK
        /// disabled.
        /// </summary>
        private void PolicyEditForm_Load(object sender, EventArgs e)
        {
            BindModel(Controller.Model);
            EnableOkButton();
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // A new GUID string gives a fresh id. Setting Text raises TextChanged, which enables
            // OK.
            idTextBox.Text = Guid.NewGuid().ToString();
        }

        private void idTextBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // The designer gives okButton a DialogResult of OK, so the form closes after this
            // handler. The model therefore already holds the edited policy when the dialog
            // returns.
            PushModel(Controller.Model);
        }

        #endregion
    }
}
