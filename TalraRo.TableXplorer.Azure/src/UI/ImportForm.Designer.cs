namespace TalraRo.TableXplorer.Azure.UI
{
    partial class ImportForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Windows.Forms.Label sourceLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportForm));
            this.csvRadioButton = new System.Windows.Forms.RadioButton();
            this.xmlRadioButton = new System.Windows.Forms.RadioButton();
            this.separatorComboBox = new System.Windows.Forms.ComboBox();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.sourceTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.tableComboBox = new System.Windows.Forms.ComboBox();
            this.importButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.deleteExistingCheckBox = new System.Windows.Forms.CheckBox();
            this.previewButton = new System.Windows.Forms.Button();
            this.useMultipleThreadsCheckBox = new System.Windows.Forms.CheckBox();
            sourceLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label tableLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.GroupBox formatGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            formatGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // sourceLabel
            // 
            resources.ApplyResources(sourceLabel, "sourceLabel");
            sourceLabel.Name = "sourceLabel";
            // 
            // tableLabel
            // 
            resources.ApplyResources(tableLabel, "tableLabel");
            tableLabel.Name = "tableLabel";
            // 
            // formatGroupBox
            // 
            resources.ApplyResources(formatGroupBox, "formatGroupBox");
            formatGroupBox.Controls.Add(this.csvRadioButton);
            formatGroupBox.Controls.Add(this.xmlRadioButton);
            formatGroupBox.Controls.Add(this.separatorComboBox);
            formatGroupBox.Controls.Add(this.separatorLabel);
            formatGroupBox.Name = "formatGroupBox";
            formatGroupBox.TabStop = false;
            // 
            // csvRadioButton
            // 
            resources.ApplyResources(this.csvRadioButton, "csvRadioButton");
            this.csvRadioButton.Name = "csvRadioButton";
            this.csvRadioButton.UseVisualStyleBackColor = true;
            this.csvRadioButton.CheckedChanged += new System.EventHandler(this.csvRadioButton_CheckedChanged);
            // 
            // xmlRadioButton
            // 
            resources.ApplyResources(this.xmlRadioButton, "xmlRadioButton");
            this.xmlRadioButton.Checked = true;
            this.xmlRadioButton.Name = "xmlRadioButton";
            this.xmlRadioButton.TabStop = true;
            this.xmlRadioButton.UseVisualStyleBackColor = true;
            this.xmlRadioButton.CheckedChanged += new System.EventHandler(this.xmlRadioButton_CheckedChanged);
            // 
            // separatorComboBox
            // 
            this.separatorComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.separatorComboBox, "separatorComboBox");
            this.separatorComboBox.Items.AddRange(new object[] {
            resources.GetString("separatorComboBox.Items"),
            resources.GetString("separatorComboBox.Items1"),
            resources.GetString("separatorComboBox.Items2"),
            resources.GetString("separatorComboBox.Items3"),
            resources.GetString("separatorComboBox.Items4"),
            resources.GetString("separatorComboBox.Items5")});
            this.separatorComboBox.Name = "separatorComboBox";
            this.separatorComboBox.SelectedIndexChanged += new System.EventHandler(this.separatorComboBox_SelectedIndexChanged);
            // 
            // separatorLabel
            // 
            resources.ApplyResources(this.separatorLabel, "separatorLabel");
            this.separatorLabel.Name = "separatorLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // sourceTextBox
            // 
            this.sourceTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.sourceTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(this.sourceTextBox, "sourceTextBox");
            this.sourceTextBox.Name = "sourceTextBox";
            this.sourceTextBox.TextChanged += new System.EventHandler(this.sourceTextBox_TextChanged);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // tableComboBox
            // 
            this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.tableComboBox, "tableComboBox");
            this.tableComboBox.Name = "tableComboBox";
            this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
            // 
            // importButton
            // 
            resources.ApplyResources(this.importButton, "importButton");
            this.importButton.Name = "importButton";
            this.importButton.UseVisualStyleBackColor = true;
            this.importButton.Click += new System.EventHandler(this.importButton_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "*.*";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            this.openFileDialog.SupportMultiDottedExtensions = true;
            // 
            // deleteExistingCheckBox
            // 
            resources.ApplyResources(this.deleteExistingCheckBox, "deleteExistingCheckBox");
            this.deleteExistingCheckBox.Name = "deleteExistingCheckBox";
            this.deleteExistingCheckBox.UseVisualStyleBackColor = true;
            // 
            // previewButton
            // 
            resources.ApplyResources(this.previewButton, "previewButton");
            this.previewButton.Name = "previewButton";
            this.previewButton.UseVisualStyleBackColor = true;
            this.previewButton.Click += new System.EventHandler(this.previewButton_Click);
            // 
            // useMultipleThreadsCheckBox
            // 
            resources.ApplyResources(this.useMultipleThreadsCheckBox, "useMultipleThreadsCheckBox");
            this.useMultipleThreadsCheckBox.Checked = true;
            this.useMultipleThreadsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useMultipleThreadsCheckBox.Name = "useMultipleThreadsCheckBox";
            this.useMultipleThreadsCheckBox.UseVisualStyleBackColor = true;
            // 
            // ImportForm
            // 
            this.AcceptButton = this.importButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.useMultipleThreadsCheckBox);
            this.Controls.Add(this.previewButton);
            this.Controls.Add(this.deleteExistingCheckBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.importButton);
            this.Controls.Add(formatGroupBox);
            this.Controls.Add(this.tableComboBox);
            this.Controls.Add(tableLabel);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.sourceTextBox);
            this.Controls.Add(sourceLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ImportForm_Load);
            formatGroupBox.ResumeLayout(false);
            formatGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox sourceTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.ComboBox tableComboBox;
        private System.Windows.Forms.RadioButton csvRadioButton;
        private System.Windows.Forms.RadioButton xmlRadioButton;
        private System.Windows.Forms.ComboBox separatorComboBox;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button importButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.CheckBox deleteExistingCheckBox;
        private System.Windows.Forms.Button previewButton;
        private System.Windows.Forms.CheckBox useMultipleThreadsCheckBox;
    }
}
