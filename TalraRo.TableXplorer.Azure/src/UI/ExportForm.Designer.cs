namespace TalraRo.TableXplorer.Azure.UI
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
			System.Windows.Forms.Label destLabel;
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportForm));
			this.csvRadioButton = new System.Windows.Forms.RadioButton();
			this.xmlRadioButton = new System.Windows.Forms.RadioButton();
			this.separatorComboBox = new System.Windows.Forms.ComboBox();
			this.separatorLabel = new System.Windows.Forms.Label();
			this.destTextBox = new System.Windows.Forms.TextBox();
			this.exportButton = new System.Windows.Forms.Button();
			this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			this.queryTextBox = new System.Windows.Forms.TextBox();
			destLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Button browseButton = new System.Windows.Forms.Button();
			System.Windows.Forms.GroupBox formatGroupBox = new System.Windows.Forms.GroupBox();
			System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
			System.Windows.Forms.Label queryLabel = new System.Windows.Forms.Label();
			System.Windows.Forms.Label descLabel = new System.Windows.Forms.Label();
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
			// queryLabel
			// 
			resources.ApplyResources(queryLabel, "queryLabel");
			queryLabel.Name = "queryLabel";
			// 
			// descLabel
			// 
			descLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(descLabel, "descLabel");
			descLabel.Name = "descLabel";
			// 
			// destTextBox
			// 
			this.destTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.destTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
			resources.ApplyResources(this.destTextBox, "destTextBox");
			this.destTextBox.Name = "destTextBox";
			this.destTextBox.TextChanged += new System.EventHandler(this.destTextBox_TextChanged);
			// 
			// exportButton
			// 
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
			// queryTextBox
			// 
			resources.ApplyResources(this.queryTextBox, "queryTextBox");
			this.queryTextBox.Name = "queryTextBox";
			this.queryTextBox.TextChanged += new System.EventHandler(this.queryTextBox_TextChanged);
			this.queryTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.queryTextBox_KeyDown);
			// 
			// ExportForm
			// 
			this.AcceptButton = this.exportButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(descLabel);
			this.Controls.Add(this.queryTextBox);
			this.Controls.Add(queryLabel);
			this.Controls.Add(cancelButton);
			this.Controls.Add(this.exportButton);
			this.Controls.Add(formatGroupBox);
			this.Controls.Add(browseButton);
			this.Controls.Add(this.destTextBox);
			this.Controls.Add(destLabel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExportForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ExportForm_Load);
			formatGroupBox.ResumeLayout(false);
			formatGroupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.TextBox destTextBox;
		private System.Windows.Forms.RadioButton csvRadioButton;
		private System.Windows.Forms.RadioButton xmlRadioButton;
		private System.Windows.Forms.ComboBox separatorComboBox;
		private System.Windows.Forms.Label separatorLabel;
		private System.Windows.Forms.Button exportButton;
		private System.Windows.Forms.SaveFileDialog saveFileDialog;
		private System.Windows.Forms.TextBox queryTextBox;
	}
}
