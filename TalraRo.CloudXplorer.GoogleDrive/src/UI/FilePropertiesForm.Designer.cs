namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    partial class FilePropertiesForm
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
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                this.Controller.Model.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilePropertiesForm));
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label pathLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label modifiedLabel;
            System.Windows.Forms.Label modifiedByLabel;
            System.Windows.Forms.Label ownerLabel;
            System.Windows.Forms.Label eTagLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Button okButton;
            System.Windows.Forms.DataGridViewCellStyle Metadata = new System.Windows.Forms.DataGridViewCellStyle();
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.modifiedByTextBox = new System.Windows.Forms.TextBox();
            this.ownerTextBox = new System.Windows.Forms.TextBox();
            this.etagTextBox = new System.Windows.Forms.TextBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.metaDataTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.applyButton = new System.Windows.Forms.Button();
            typeLabel = new System.Windows.Forms.Label();
            pathLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            modifiedLabel = new System.Windows.Forms.Label();
            modifiedByLabel = new System.Windows.Forms.Label();
            ownerLabel = new System.Windows.Forms.Label();
            eTagLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.metaDataTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // typeLabel
            // 
            resources.ApplyResources(typeLabel, "typeLabel");
            typeLabel.Name = "typeLabel";
            // 
            // pathLabel
            // 
            resources.ApplyResources(pathLabel, "pathLabel");
            pathLabel.Name = "pathLabel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            // 
            // modifiedLabel
            // 
            resources.ApplyResources(modifiedLabel, "modifiedLabel");
            modifiedLabel.Name = "modifiedLabel";
            // 
            // modifiedByLabel
            // 
            resources.ApplyResources(modifiedByLabel, "modifiedByLabel");
            modifiedByLabel.Name = "modifiedByLabel";
            // 
            // ownerLabel
            // 
            resources.ApplyResources(ownerLabel, "ownerLabel");
            ownerLabel.Name = "ownerLabel";
            // 
            // eTagLabel
            // 
            resources.ApplyResources(eTagLabel, "eTagLabel");
            eTagLabel.Name = "eTagLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.pathTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.ReadOnly = true;
            this.pathTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyDown);
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.metaDataTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.modifiedByTextBox);
            this.generalTabPage.Controls.Add(modifiedByLabel);
            this.generalTabPage.Controls.Add(this.ownerTextBox);
            this.generalTabPage.Controls.Add(this.etagTextBox);
            this.generalTabPage.Controls.Add(ownerLabel);
            this.generalTabPage.Controls.Add(eTagLabel);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.pathTextBox);
            this.generalTabPage.Controls.Add(modifiedLabel);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(pathLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // modifiedByTextBox
            // 
            this.modifiedByTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedByTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedByTextBox, "modifiedByTextBox");
            this.modifiedByTextBox.Name = "modifiedByTextBox";
            this.modifiedByTextBox.ReadOnly = true;
            // 
            // ownerTextBox
            // 
            this.ownerTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.ownerTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.ownerTextBox, "ownerTextBox");
            this.ownerTextBox.Name = "ownerTextBox";
            this.ownerTextBox.ReadOnly = true;
            // 
            // etagTextBox
            // 
            this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.etagTextBox, "etagTextBox");
            this.etagTextBox.Name = "etagTextBox";
            this.etagTextBox.ReadOnly = true;
            // 
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // metaDataTabPage
            // 
            this.metaDataTabPage.Controls.Add(this.metaDataGridView);
            resources.ApplyResources(this.metaDataTabPage, "metaDataTabPage");
            this.metaDataTabPage.Name = "metaDataTabPage";
            this.metaDataTabPage.UseVisualStyleBackColor = true;
            // 
            // metaDataGridView
            // 
            resources.ApplyResources(this.metaDataGridView, "metaDataGridView");
            this.metaDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.metaDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.metaDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.metaDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
            this.metaDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableWithoutHeaderText;
            this.metaDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.metaDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Property,
            this.Value});
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            Metadata.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = Metadata;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // Property
            // 
            resources.ApplyResources(this.Property, "Property");
            this.Property.Name = "Property";
            // 
            // Value
            // 
            resources.ApplyResources(this.Value, "Value");
            this.Value.Name = "Value";
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // FilePropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.applyButton);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "FilePropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.metaDataTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.TextBox modifiedByTextBox;
        private System.Windows.Forms.TextBox ownerTextBox;
        private System.Windows.Forms.TextBox etagTextBox;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TabPage metaDataTabPage;
        private System.Windows.Forms.DataGridView metaDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn Property;
        private System.Windows.Forms.DataGridViewTextBoxColumn Value;
    }
}
