/*
 * Dialog for editing a shared access policy's id, optional start and expiry times and permissions.
 * The constructor wraps the given policy in a PolicyEditController. On Load, BindModel copies the
 * controller's model into the controls, and the OK click builds a new policy from the controls and
 * hands it to the model through SetPolicy. Times are shown in local time and stored as UTC, and an
 * unchecked date picker stands for no time at all. OK stays disabled until the trimmed id is
 * non-empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    // PolicyEditForm

    internal class PolicyEditForm : Form
    {
        public PolicyEditController Controller
        {
            get;
            private set;
        }

        public PolicyEditForm(SharedAccessPolicy policy)
        {
            this.InitializeComponent();

            this.Controller = new PolicyEditController(policy);
            this.Font = System.Drawing.SystemFonts.DialogFont;
        }

        private void PushModel(PolicyEditModel model)
        {
            // The id is trimmed before it is stored, matching the check in EnableOkButton.
            SharedAccessPolicy temp = new SharedAccessPolicy(this.idTextBox.Text.Trim())
            {
                StartTime = this.startDateTimePicker.Checked ? (DateTime?)
                    this.startDateTimePicker.Value.ToUniversalTime() : null,
                ExpiryTime = this.expiryDateTimePicker.Checked ? (DateTime?)
                    this.expiryDateTimePicker.Value.ToUniversalTime() : null,
                Permissions = this._GetPermissions()
            };

            model.SetPolicy(temp);
        }

        private SharedAccessPermissions _GetPermissions()
        {
            // uiOrder and controls are parallel arrays: index i pairs a flag with its check box.
            // The same pairing is repeated in BindModel, so the two must change together.
            SharedAccessPermissions[] uiOrder =
            {
                SharedAccessPermissions.Read,
                SharedAccessPermissions.Write,
                SharedAccessPermissions.Delete,
                SharedAccessPermissions.List,
            };

            CheckBox[] controls =
            {
                this.readCheckBox, this.writeCheckBox,
                this.deleteCheckBox, this.listCheckBox,
            };

            SharedAccessPermissions result = SharedAccessPermissions.None;

            for (int i = 0; i < uiOrder.Length; i++)
            {
                if (controls[i].Checked)
                {
                    // For example, with Read and List checked the result is Read | List; with none
                    // checked it stays None.
                    result |= uiOrder[i];
                }
            }

            return result;
        }

        private void BindModel(PolicyEditModel model)
        {
            this.idTextBox.Text = model.Policy.Id;

            // A null time leaves the picker unchecked, as set in InitializeComponent, so the time
            // comes back as null on OK.
            if (model.Policy.StartTime != null)
            {
                this.startDateTimePicker.Checked = true;
                this.startDateTimePicker.Value = model.Policy.StartTime.Value.ToLocalTime();
            }

            if (model.Policy.ExpiryTime != null)
            {
                this.expiryDateTimePicker.Checked = true;
                this.expiryDateTimePicker.Value = model.Policy.ExpiryTime.Value.ToLocalTime();
            }

            SharedAccessPermissions[] uiOrder =
            {
                SharedAccessPermissions.Read,
                SharedAccessPermissions.Write,
                SharedAccessPermissions.Delete,
                SharedAccessPermissions.List,
            };

            CheckBox[] controls =
            {
                this.readCheckBox, this.writeCheckBox,
                this.deleteCheckBox, this.listCheckBox,
            };

            for (int i = 0; i < uiOrder.Length; i++)
            {
                // Check boxes are only ever set here, never cleared, so this relies on them
                // starting unchecked when the form loads.
                if ((model.Policy.Permissions & uiOrder[i]) != 0)
                    controls[i].Checked = true;
            }
        }

        private void EnableOkButton()
        {
            this.okButton.Enabled = this.idTextBox.Text.Trim().Length > 0;
        }

        private void PolicyEditForm_Load(object sender, EventArgs e)
        {
            this.BindModel(this.Controller.Model);
            this.EnableOkButton();
        }

        private void generateButton_Click(object sender, EventArgs e)
        {
            // Changing the text raises TextChanged, which enables OK for the new id.
            this.idTextBox.Text = Guid.NewGuid().ToString();
        }
        private void idTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }
        private void okButton_Click(object sender, EventArgs e)
        {
            // Because okButton has DialogResult OK, the dialog closes after this handler has
            // written the new policy to the model.
            this.PushModel(this.Controller.Model);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PolicyEditForm));
            this.idTextBox = new System.Windows.Forms.TextBox(); 
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.readCheckBox = new System.Windows.Forms.CheckBox();
            this.writeCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteCheckBox = new System.Windows.Forms.CheckBox();
            this.listCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            
            System.Windows.Forms.Label idLabel;
            System.Windows.Forms.Button generateButton;
            System.Windows.Forms.Label permissionsLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label startLabel;
            System.Windows.Forms.Label expiryLabel;

            idLabel = new System.Windows.Forms.Label();
            generateButton = new System.Windows.Forms.Button();
            permissionsLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            startLabel = new System.Windows.Forms.Label();
            expiryLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();

            // idLabel

            resources.ApplyResources(idLabel, "idLabel");
            idLabel.Name = "idLabel"; 

            // generateButton

            resources.ApplyResources(generateButton, "generateButton");
            generateButton.Name = "generateButton";
            generateButton.UseVisualStyleBackColor = true;
            generateButton.Click += new System.EventHandler(this.generateButton_Click);

            // permissionsLabel

            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";

            // cancelButton

            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;

            // startLabel

            resources.ApplyResources(startLabel, "startLabel");
            startLabel.Name = "startLabel";

            // expiryLabel

            resources.ApplyResources(expiryLabel, "expiryLabel");
            expiryLabel.Name = "expiryLabel";

            // idTextBox

            resources.ApplyResources(this.idTextBox, "idTextBox");
            this.idTextBox.Name = "idTextBox";
            this.idTextBox.TextChanged += new System.EventHandler(this.idTextBox_TextChanged);

            // startDateTimePicker

            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;

            // expiryDateTimePicker

            this.expiryDateTimePicker.Checked = false;
            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ShowCheckBox = true;

            // readCheckBox

            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;

            // writeCheckBox

            resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
            this.writeCheckBox.Name = "writeCheckBox";
            this.writeCheckBox.UseVisualStyleBackColor = true;

            // deleteCheckBox

            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.UseVisualStyleBackColor = true;

            // listCheckBox

            resources.ApplyResources(this.listCheckBox, "listCheckBox");
            this.listCheckBox.Name = "listCheckBox";
            this.listCheckBox.UseVisualStyleBackColor = true;

            // okButton

            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);

            // this

            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(expiryLabel);
            this.Controls.Add(startLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.listCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.writeCheckBox);
            this.Controls.Add(this.readCheckBox);
            this.Controls.Add(permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startDateTimePicker);
            this.Controls.Add(generateButton);
            this.Controls.Add(this.idTextBox);
            this.Controls.Add(idLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PolicyEditForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.PolicyEditForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TextBox idTextBox;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.CheckBox readCheckBox;
        private System.Windows.Forms.CheckBox writeCheckBox;
        private System.Windows.Forms.CheckBox deleteCheckBox;
        private System.Windows.Forms.CheckBox listCheckBox;
        private System.Windows.Forms.Button okButton;
    }
}
