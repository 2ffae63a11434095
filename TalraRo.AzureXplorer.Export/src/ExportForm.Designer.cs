namespace TalraRo.AzureXplorer.Export
{
    partial class ExportForm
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Label tableLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
            System.Windows.Forms.Label destLabel;
            System.Windows.Forms.Button browseButton;
            System.Windows.Forms.GroupBox formatGroupBox;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.BindingSource tablesBindingSource;
            System.Windows.Forms.Label filterLabel;
            System.Windows.Forms.Label descLabel;
            this.csvRadioButton = new System.Windows.Forms.RadioButton();
            this.xmlRadioButton = new System.Windows.Forms.RadioButton();
            this.separatorComboBox = new System.Windows.Forms.ComboBox();
            this.separatorLabel = new System.Windows.Forms.Label();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.tableComboBox = new System.Windows.Forms.ComboBox();
            this.destTextBox = new System.Windows.Forms.TextBox();
            this.exportButton = new System.Windows.Forms.Button();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.filterTextBox = new System.Windows.Forms.TextBox();
            tableLabel = new System.Windows.Forms.Label();
            destLabel = new System.Windows.Forms.Label();
            browseButton = new System.Windows.Forms.Button();
            formatGroupBox = new System.Windows.Forms.GroupBox();
            cancelButton = new System.Windows.Forms.Button();
            tablesBindingSource = new System.Windows.Forms.BindingSource(this.components);
            filterLabel = new System.Windows.Forms.Label();
            descLabel = new System.Windows.Forms.Label();
            formatGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(tablesBindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLabel
            // 
            resources.ApplyResources(tableLabel, "tableLabel");
            tableLabel.Name = "tableLabel";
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
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // tablesBindingSource
            // 
            tablesBindingSource.DataMember = "Tables";
            tablesBindingSource.DataSource = this.bindingSource;
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(ExportModel);
            // 
            // filterLabel
            // 
            resources.ApplyResources(filterLabel, "filterLabel");
            filterLabel.Name = "filterLabel";
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            descLabel.Name = "descLabel";
            // 
            // tableComboBox
            // 
            this.tableComboBox.DataBindings.Add(new System.Windows.Forms.Binding("SelectedItem", this.bindingSource, "Table", true));
            this.tableComboBox.DataSource = tablesBindingSource;
            this.tableComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.tableComboBox.FormattingEnabled = true;
            resources.ApplyResources(this.tableComboBox, "tableComboBox");
            this.tableComboBox.Name = "tableComboBox";
            this.tableComboBox.SelectedIndexChanged += new System.EventHandler(this.tableComboBox_SelectedIndexChanged);
            // 
            // destTextBox
            // 
            this.destTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
            this.destTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            this.destTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ExportPath", true));
            resources.ApplyResources(this.destTextBox, "destTextBox");
            this.destTextBox.Name = "destTextBox";
            this.destTextBox.TextChanged += new System.EventHandler(this.destTextBox_TextChanged);
            // 
            // exportButton
            // 
            this.exportButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.exportButton, "exportButton");
            this.exportButton.Name = "exportButton";
            this.exportButton.UseVisualStyleBackColor = true;
            this.exportButton.Click += new System.EventHandler(this.exportButton_Click);
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "*.*";
            resources.ApplyResources(this.saveFileDialog, "saveFileDialog");
            this.saveFileDialog.OverwritePrompt = false;
            this.saveFileDialog.SupportMultiDottedExtensions = true;
            // 
            // filterTextBox
            // 
            this.filterTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "FilterExpression", true));
            resources.ApplyResources(this.filterTextBox, "filterTextBox");
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterTextBox_KeyDown);
            // 
            // ExportForm
            // 
            this.AcceptButton = this.exportButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(descLabel);
            this.Controls.Add(this.filterTextBox);
            this.Controls.Add(filterLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.exportButton);
            this.Controls.Add(formatGroupBox);
            this.Controls.Add(browseButton);
            this.Controls.Add(this.destTextBox);
            this.Controls.Add(destLabel);
            this.Controls.Add(this.tableComboBox);
            this.Controls.Add(tableLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ExportForm_Load);
            formatGroupBox.ResumeLayout(false);
            formatGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(tablesBindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox tableComboBox;
        private System.Windows.Forms.TextBox destTextBox;
        private System.Windows.Forms.RadioButton csvRadioButton;
        private System.Windows.Forms.RadioButton xmlRadioButton;
        private System.Windows.Forms.ComboBox separatorComboBox;
        private System.Windows.Forms.Label separatorLabel;
        private System.Windows.Forms.Button exportButton;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.TextBox filterTextBox;
    }
}
