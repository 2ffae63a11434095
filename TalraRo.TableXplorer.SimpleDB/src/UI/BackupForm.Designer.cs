namespace TalraRo.TableXplorer.SimpleDB.UI
{
    partial class BackupForm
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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.Label destLabel;
            System.Windows.Forms.Button browseButton;
            System.Windows.Forms.GroupBox formatGroupBox;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label tableLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalraRo.TableXplorer.SimpleDB.UI.BackupForm));
            this.csvRadioButton = new System.Windows.Forms.RadioButton();
            this.xmlRadioButton = new System.Windows.Forms.RadioButton();
            this.separatorComboBox = new System.Windows.Forms.ComboBox();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.destTextBox = new System.Windows.Forms.TextBox();
            this.backupButton = new System.Windows.Forms.Button();
            this.tableComboBox = new System.Windows.Forms.ComboBox();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            destLabel = new System.Windows.Forms.Label();
            browseButton = new System.Windows.Forms.Button();
            formatGroupBox = new System.Windows.Forms.GroupBox();
            cancelButton = new System.Windows.Forms.Button();
            tableLabel = new System.Windows.Forms.Label();
            formatGroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // destLabel
            // 
            resources.ApplyResources(destLabel, "destLabel");
            destLabel.Name = "destLabel";
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            browseButton.Name = "browseButton";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // formatGroupBox
            // 
            formatGroupBox.Controls.Add(this.csvRadioButton);
            formatGroupBox.Controls.Add(this.xmlRadioButton);
            formatGroupBox.Controls.Add(this.separatorComboBox);
            formatGroupBox.Controls.Add(this.separatorLabel);
            resources.ApplyResources(formatGroupBox, "formatGroupBox");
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
            // tableLabel
            // 
            resources.ApplyResources(tableLabel, "tableLabel");
            tableLabel.Name = "tableLabel";
            // 
            // destTextBox
            // 
            this.destTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.destTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(this.destTextBox, "destTextBox");
            this.destTextBox.Name = "destTextBox";
            this.destTextBox.TextChanged += new System.EventHandler(this.destTextBox_TextChanged);
            // 
            // backupButton
            // 
            resources.ApplyResources(this.backupButton, "backupButton");
            this.backupButton.Name = "backupButton";
            this.backupButton.UseVisualStyleBackColor = true;
            this.backupButton.Click += new System.EventHandler(this.backupButton_Click);
            // 
            // tableComboBox
            // 
            this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.tableComboBox, "tableComboBox");
            this.tableComboBox.Name = "tableComboBox";
            this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
            // 
            // folderBrowserDialog
            // 
            resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
            this.folderBrowserDialog.RootFolder = System.Environment.SpecialFolder.MyComputer;
            // 
            // BackupForm
            // 
            this.AcceptButton = this.backupButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.tableComboBox);
            this.Controls.Add(tableLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.backupButton);
            this.Controls.Add(formatGroupBox);
            this.Controls.Add(browseButton);
            this.Controls.Add(this.destTextBox);
            this.Controls.Add(destLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BackupForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.BackupForm_Load);
            formatGroupBox.ResumeLayout(false);
            formatGroupBox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox destTextBox;
        private System.Windows.Forms.RadioButton csvRadioButton;
        private System.Windows.Forms.RadioButton xmlRadioButton;
        private System.Windows.Forms.ComboBox separatorComboBox;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button backupButton;
        private System.Windows.Forms.ComboBox tableComboBox;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
    }
}
