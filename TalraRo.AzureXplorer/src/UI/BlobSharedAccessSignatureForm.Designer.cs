namespace TalraRo.AzureXplorer.UI
{
    partial class BlobSharedAccessSignatureForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlobSharedAccessSignatureForm));
            System.Windows.Forms.Button closeButton;
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.startLabel = new System.Windows.Forms.Label();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryLabel = new System.Windows.Forms.Label();
            this.listCheckBox = new System.Windows.Forms.CheckBox();
            this.deleteCheckBox = new System.Windows.Forms.CheckBox();
            this.writeCheckBox = new System.Windows.Forms.CheckBox();
            this.readCheckBox = new System.Windows.Forms.CheckBox();
            this.permissionsLabel = new System.Windows.Forms.Label();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.policyLabel = new System.Windows.Forms.Label();
            this.policyTextBox = new System.Windows.Forms.TextBox();
            this.signaturesGridView = new System.Windows.Forms.DataGridView();
            this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Method = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.browseButton = new System.Windows.Forms.Button();
            this.clearPolicyButton = new System.Windows.Forms.Button();
            this.contextMenu = new System.Windows.Forms.ContextMenu();
            this.copyMenuItem = new System.Windows.Forms.MenuItem();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            closeButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.signaturesGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // startLabel
            // 
            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;
            this.startDateTimePicker.ValueChanged += new System.EventHandler(this.startDateTimePicker_ValueChanged);
            // 
            // expiryLabel
            // 
            resources.ApplyResources(this.expiryLabel, "expiryLabel");
            this.expiryLabel.Name = "expiryLabel";
            // 
            // listCheckBox
            // 
            resources.ApplyResources(this.listCheckBox, "listCheckBox");
            this.listCheckBox.Name = "listCheckBox";
            this.listCheckBox.UseVisualStyleBackColor = true;
            this.listCheckBox.CheckedChanged += new System.EventHandler(this.listCheckBox_CheckedChanged);
            // 
            // deleteCheckBox
            // 
            resources.ApplyResources(this.deleteCheckBox, "deleteCheckBox");
            this.deleteCheckBox.Name = "deleteCheckBox";
            this.deleteCheckBox.UseVisualStyleBackColor = true;
            this.deleteCheckBox.CheckedChanged += new System.EventHandler(this.deleteCheckBox_CheckedChanged);
            // 
            // writeCheckBox
            // 
            resources.ApplyResources(this.writeCheckBox, "writeCheckBox");
            this.writeCheckBox.Name = "writeCheckBox";
            this.writeCheckBox.UseVisualStyleBackColor = true;
            this.writeCheckBox.CheckedChanged += new System.EventHandler(this.writeCheckBox_CheckedChanged);
            // 
            // readCheckBox
            // 
            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;
            this.readCheckBox.CheckedChanged += new System.EventHandler(this.readCheckBox_CheckedChanged);
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(this.permissionsLabel, "permissionsLabel");
            this.permissionsLabel.Name = "permissionsLabel";
            // 
            // expiryDateTimePicker
            // 
            this.expiryDateTimePicker.Checked = false;
            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ShowCheckBox = true;
            this.expiryDateTimePicker.ValueChanged += new System.EventHandler(this.expiryDateTimePicker_ValueChanged);
            // 
            // policyLabel
            // 
            resources.ApplyResources(this.policyLabel, "policyLabel");
            this.policyLabel.Name = "policyLabel";
            // 
            // policyTextBox
            // 
            this.policyTextBox.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.policyTextBox, "policyTextBox");
            this.policyTextBox.Name = "policyTextBox";
            this.policyTextBox.ReadOnly = true;
            this.policyTextBox.TextChanged += new System.EventHandler(this.policyTextBox_TextChanged);
            // 
            // signaturesGridView
            // 
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.ControlLight;
            this.signaturesGridView.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            resources.ApplyResources(this.signaturesGridView, "signaturesGridView");
            this.signaturesGridView.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            this.signaturesGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.signaturesGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.signaturesGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.signaturesGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.signaturesGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.signaturesGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.signaturesGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Property,
            this.Method,
            this.Value});
            this.signaturesGridView.Name = "signaturesGridView";
            this.signaturesGridView.ReadOnly = true;
            this.signaturesGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.signaturesGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.signaturesGridView.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.signaturesGridView.RowTemplate.DefaultCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.signaturesGridView.RowTemplate.Height = 24;
            this.signaturesGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.signaturesGridView.StandardTab = true;
            this.signaturesGridView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.signaturesGridView_KeyUp);
            this.signaturesGridView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.signaturesGridView_MouseUp);
            // 
            // Property
            // 
            this.Property.DataPropertyName = "ObjectName";
            resources.ApplyResources(this.Property, "Property");
            this.Property.Name = "Property";
            this.Property.ReadOnly = true;
            // 
            // Method
            // 
            this.Method.DataPropertyName = "Method";
            this.Method.FillWeight = 60F;
            resources.ApplyResources(this.Method, "Method");
            this.Method.Name = "Method";
            this.Method.ReadOnly = true;
            // 
            // Value
            // 
            this.Value.DataPropertyName = "Signature";
            this.Value.FillWeight = 200F;
            resources.ApplyResources(this.Value, "Value");
            this.Value.Name = "Value";
            this.Value.ReadOnly = true;
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // clearPolicyButton
            // 
            resources.ApplyResources(this.clearPolicyButton, "clearPolicyButton");
            this.clearPolicyButton.Name = "clearPolicyButton";
            this.clearPolicyButton.UseVisualStyleBackColor = true;
            this.clearPolicyButton.Click += new System.EventHandler(this.clearPolicyButton_Click);
            // 
            // contextMenu
            // 
            this.contextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.copyMenuItem});
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.Index = 0;
            resources.ApplyResources(this.copyMenuItem, "copyMenuItem");
            this.copyMenuItem.Click += new System.EventHandler(this.copyMenuItem_Click);
            // 
            // bindingSource
            // 
            this.bindingSource.AllowNew = false;
            this.bindingSource.DataSource = typeof(TalraRo.AzureXplorer.UI.BlobSharedAccessSignatureContainer);
            // 
            // BlobSharedAccessSignatureForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(this.clearPolicyButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.signaturesGridView);
            this.Controls.Add(this.policyTextBox);
            this.Controls.Add(this.policyLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.expiryLabel);
            this.Controls.Add(this.listCheckBox);
            this.Controls.Add(this.deleteCheckBox);
            this.Controls.Add(this.writeCheckBox);
            this.Controls.Add(this.readCheckBox);
            this.Controls.Add(this.permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.startDateTimePicker);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SharedAccessSignatureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SharedAccessSignatureForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.signaturesGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.Label expiryLabel;
        private System.Windows.Forms.CheckBox listCheckBox;
        private System.Windows.Forms.CheckBox deleteCheckBox;
        private System.Windows.Forms.CheckBox writeCheckBox;
        private System.Windows.Forms.CheckBox readCheckBox;
        private System.Windows.Forms.Label permissionsLabel;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.Label policyLabel;
        private System.Windows.Forms.TextBox policyTextBox;
        private System.Windows.Forms.DataGridView signaturesGridView;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.Button clearPolicyButton;
        private System.Windows.Forms.Label startLabel;
        private System.Windows.Forms.ContextMenu contextMenu;
        private System.Windows.Forms.MenuItem copyMenuItem;
        private System.Windows.Forms.DataGridViewTextBoxColumn Property;
        private System.Windows.Forms.DataGridViewTextBoxColumn Method;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
    }
}
