using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    /// <summary>
    /// Asks for the person (or group, domain, anyone) and the role of one permission.
    /// </summary>
    internal class AddPermissionForm : Form
    {
        private readonly TextBox emailTextBox = new TextBox { Name = "emailTextBox", Left = 90, Top = 12, Width = 240 };
        private readonly ComboBox typeComboBox = new ComboBox { Name = "typeComboBox", Left = 90, Top = 42, Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox roleComboBox = new ComboBox { Name = "roleComboBox", Left = 90, Top = 72, Width = 240, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly Button okButton = new Button { Name = "okButton", Text = "OK", Left = 174, Top = 108, DialogResult = DialogResult.OK };
        private readonly Button cancelButton = new Button { Name = "cancelButton", Text = "Cancel", Left = 255, Top = 108, DialogResult = DialogResult.Cancel };

        public AddPermissionController Controller { get; private set; }

        public AddPermissionForm(Permission permission)
        {
            this.Controller = new AddPermissionController(permission);
            Text = permission == null ? "Add Permission" : "Edit Permission";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new System.Drawing.Size(345, 145);
            typeComboBox.Items.AddRange(new object[] { "user", "group", "domain", "anyone" });
            roleComboBox.Items.AddRange(new object[] { "reader", "commenter", "writer", "owner" });
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Email:", Left = 12, Top = 15, AutoSize = true }, emailTextBox,
                new Label { Text = "Type:", Left = 12, Top = 45, AutoSize = true }, typeComboBox,
                new Label { Text = "Role:", Left = 12, Top = 75, AutoSize = true }, roleComboBox,
                okButton, cancelButton,
            });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            FormHelper.Init(this);

            var model = Controller.Model;
            emailTextBox.Text = model.EmailAddress;
            // The person of an existing permission stays; only its role changes.
            emailTextBox.ReadOnly = model.Permission != null;
            typeComboBox.Enabled = model.Permission == null;
            typeComboBox.SelectedItem = model.Type;
            roleComboBox.SelectedItem = model.Role;
            okButton.Click += (s, e) =>
            {
                model.EmailAddress = emailTextBox.Text.Trim();
                model.Type = (string)typeComboBox.SelectedItem;
                model.Role = (string)roleComboBox.SelectedItem;
            };
        }
    }
}
