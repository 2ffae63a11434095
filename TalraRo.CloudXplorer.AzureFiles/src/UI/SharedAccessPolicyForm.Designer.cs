using System.ComponentModel;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal partial class SharedAccessPolicyForm
    {
        private IContainer components;
        private Button newButton;
        private ListView listView;
        private Button deleteButton;
        private Button editButton;
        private Button okButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SharedAccessPolicyForm));
            deleteButton = new Button();
            editButton = new Button();
            newButton = new Button();
            listView = new ListView();
            okButton = new Button();
            GroupBox groupBox = new GroupBox();
            ColumnHeader columnId = new ColumnHeader();
            ColumnHeader columnStart = new ColumnHeader();
            ColumnHeader columnExpiry = new ColumnHeader();
            ColumnHeader columnPermissions = new ColumnHeader();
            Button cancelButton = new Button();
            groupBox.SuspendLayout();
            SuspendLayout();
            // 
            // groupBox
            // 
            resources.ApplyResources(groupBox, "groupBox");
            groupBox.Controls.Add(deleteButton);
            groupBox.Controls.Add(editButton);
            groupBox.Controls.Add(newButton);
            groupBox.Controls.Add(listView);
            groupBox.Name = "groupBox";
            groupBox.TabStop = false;
            // 
            // deleteButton
            // 
            resources.ApplyResources(deleteButton, "deleteButton");
            deleteButton.Name = "deleteButton";
            deleteButton.UseVisualStyleBackColor = true;
            deleteButton.Click += deleteButton_Click;
            // 
            // editButton
            // 
            resources.ApplyResources(editButton, "editButton");
            editButton.Name = "editButton";
            editButton.UseVisualStyleBackColor = true;
            editButton.Click += editButton_Click;
            // 
            // newButton
            // 
            resources.ApplyResources(newButton, "newButton");
            newButton.Name = "newButton";
            newButton.UseVisualStyleBackColor = true;
            newButton.Click += newButton_Click;
            // 
            // listView
            // 
            resources.ApplyResources(listView, "listView");
            listView.Columns.AddRange(new[] { columnId, columnStart, columnExpiry, columnPermissions });
            listView.FullRowSelect = true;
            listView.MultiSelect = false;
            listView.Name = "listView";
            listView.ShowItemToolTips = true;
            listView.UseCompatibleStateImageBehavior = false;
            listView.View = View.Details;
            listView.SelectedIndexChanged += listView_SelectedIndexChanged;
            // 
            // columns
            // 
            resources.ApplyResources(columnId, "columnId");
            resources.ApplyResources(columnStart, "columnStart");
            resources.ApplyResources(columnExpiry, "columnExpiry");
            resources.ApplyResources(columnPermissions, "columnPermissions");
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += okButton_Click;
            // 
            // SharedAccessPolicyForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(groupBox);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "SharedAccessPolicyForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += SharedAccessPolicyForm_Load;
            groupBox.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
