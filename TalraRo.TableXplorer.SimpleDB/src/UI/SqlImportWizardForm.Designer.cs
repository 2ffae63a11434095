namespace TalraRo.TableXplorer.SimpleDB.UI
{
	partial class SqlImportWizardForm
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
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SqlImportWizardForm));
			ActiproSoftware.Wizard.WindowsClassicWizardRenderer windowsClassicWizardRenderer1 = new ActiproSoftware.Wizard.WindowsClassicWizardRenderer();
			System.Windows.Forms.Label serverLabel;
			System.Windows.Forms.Label databaseLabel;
			System.Windows.Forms.Label finishDescLabel;
			System.Windows.Forms.Label partitionKeyLabel;
			System.Windows.Forms.Label propertiesLabel;
			System.Windows.Forms.Button unselectAllButton;
			System.Windows.Forms.Button selectAllButton;
			System.Windows.Forms.Button previewButton;
            System.Windows.Forms.ToolTip toolTip;
            System.Windows.Forms.Label destinationLabel;
			this.overviewPanel = new System.Windows.Forms.Panel();
			this.overviewLabel = new System.Windows.Forms.Label();
			this.wizard = new ActiproSoftware.Wizard.Wizard();
			this.connectionPropertiesWizardPage = new ActiproSoftware.Wizard.WizardPage();
			this.passwordTextBox = new System.Windows.Forms.TextBox();
			this.passwordLabel = new System.Windows.Forms.Label();
			this.userNameTextBox = new System.Windows.Forms.TextBox();
			this.userNameLabel = new System.Windows.Forms.Label();
			this.sqlCredRadioButton = new System.Windows.Forms.RadioButton();
			this.winAuthRadioButton = new System.Windows.Forms.RadioButton();
			this.databaseComboBox = new System.Windows.Forms.ComboBox();
			this.serverTextBox = new System.Windows.Forms.TextBox();
			this.dataSourceWizardPage = new ActiproSoftware.Wizard.WizardPage();
			this.queryTextBox = new System.Windows.Forms.TextBox();
			this.queryRadioButton = new System.Windows.Forms.RadioButton();
			this.tableViewComboBox = new System.Windows.Forms.ComboBox();
			this.tableViewRadioButton = new System.Windows.Forms.RadioButton();
			this.keysWizardPage = new ActiproSoftware.Wizard.WizardPage();
			this.destinationComboBox = new System.Windows.Forms.ComboBox();
			this.propertiesListBox = new System.Windows.Forms.CheckedListBox();
			this.itemNameColumnComboBox = new System.Windows.Forms.ComboBox();
			this.overviewWizardPage = new ActiproSoftware.Wizard.WizardPage();
			this.deleteExistingCheckBox = new System.Windows.Forms.CheckBox();
			this.useMultipleThreadsCheckBox = new System.Windows.Forms.CheckBox();
			serverLabel = new System.Windows.Forms.Label();
			databaseLabel = new System.Windows.Forms.Label();
			finishDescLabel = new System.Windows.Forms.Label();
			partitionKeyLabel = new System.Windows.Forms.Label();
			propertiesLabel = new System.Windows.Forms.Label();
			unselectAllButton = new System.Windows.Forms.Button();
			selectAllButton = new System.Windows.Forms.Button();
			previewButton = new System.Windows.Forms.Button();
            toolTip = new System.Windows.Forms.ToolTip(this.components);
            destinationLabel = new System.Windows.Forms.Label();
			this.overviewPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.wizard)).BeginInit();
			this.connectionPropertiesWizardPage.SuspendLayout();
			this.dataSourceWizardPage.SuspendLayout();
			this.keysWizardPage.SuspendLayout();
			this.overviewWizardPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// serverLabel
			// 
			resources.ApplyResources(serverLabel, "serverLabel");
			serverLabel.Name = "serverLabel";
			// 
			// databaseLabel
			// 
			resources.ApplyResources(databaseLabel, "databaseLabel");
			databaseLabel.Name = "databaseLabel";
			// 
			// finishDescLabel
			// 
			resources.ApplyResources(finishDescLabel, "finishDescLabel");
			finishDescLabel.Name = "finishDescLabel";
			// 
			// partitionKeyLabel
			// 
			resources.ApplyResources(partitionKeyLabel, "partitionKeyLabel");
			partitionKeyLabel.Name = "partitionKeyLabel";
			// 
			// propertiesLabel
			// 
			resources.ApplyResources(propertiesLabel, "propertiesLabel");
			propertiesLabel.Name = "propertiesLabel";
			// 
			// unselectAllButton
			// 
			resources.ApplyResources(unselectAllButton, "unselectAllButton");
			unselectAllButton.Name = "unselectAllButton";
            toolTip.SetToolTip(unselectAllButton, resources.GetString("unselectAllButton.ToolTip"));
			unselectAllButton.UseVisualStyleBackColor = true;
			unselectAllButton.Click += new System.EventHandler(this.unselectAllButton_Click);
			// 
			// selectAllButton
			// 
			resources.ApplyResources(selectAllButton, "selectAllButton");
			selectAllButton.Name = "selectAllButton";
            toolTip.SetToolTip(selectAllButton, resources.GetString("selectAllButton.ToolTip"));
			selectAllButton.UseVisualStyleBackColor = true;
			selectAllButton.Click += new System.EventHandler(this.selectAllButton_Click);
			// 
			// previewButton
			// 
			resources.ApplyResources(previewButton, "previewButton");
			previewButton.Name = "previewButton";
			previewButton.UseVisualStyleBackColor = true;
			previewButton.Click += new System.EventHandler(this.previewButton_Click);
			// 
			// destinationLabel
			// 
			resources.ApplyResources(destinationLabel, "destinationLabel");
			destinationLabel.Name = "destinationLabel";
			// 
			// overviewPanel
			// 
			resources.ApplyResources(this.overviewPanel, "overviewPanel");
			this.overviewPanel.Controls.Add(this.overviewLabel);
			this.overviewPanel.Name = "overviewPanel";
			// 
			// overviewLabel
			// 
			resources.ApplyResources(this.overviewLabel, "overviewLabel");
			this.overviewLabel.Name = "overviewLabel";
			// 
			// wizard
			// 
			resources.ApplyResources(this.wizard, "wizard");
			this.wizard.FormAcceptButton = ActiproSoftware.Wizard.WizardAcceptButtonDefault.FinishButton;
			this.wizard.FormCancelButton = ActiproSoftware.Wizard.WizardCancelButtonDefault.CancelButton;
			this.wizard.HelpButtonAlignLeft = true;
			this.wizard.HelpButtonTabIndex = 0;
			this.wizard.Name = "wizard";
			this.wizard.Pages.AddRange(new ActiproSoftware.Wizard.WizardPage[] {
            this.connectionPropertiesWizardPage,
            this.dataSourceWizardPage,
            this.keysWizardPage,
            this.overviewWizardPage});
			windowsClassicWizardRenderer1.WizardInteriorPageHeaderDefaultImage = ((System.Drawing.Image)(resources.GetObject("windowsClassicWizardRenderer1.WizardInteriorPageHeaderDefaultImage")));
			this.wizard.Renderer = windowsClassicWizardRenderer1;
			this.wizard.CancelButtonClick += new System.EventHandler(this.wizard_CancelButtonClick);
			this.wizard.FinishButtonClick += new System.EventHandler(this.wizard_FinishButtonClick);
			this.wizard.NextButtonClick += new ActiproSoftware.Wizard.WizardPageCancelEventHandler(this.wizard_NextButtonClick);
			this.wizard.SelectionChanged += new System.EventHandler(this.wizard_SelectionChanged);
			// 
			// connectionPropertiesWizardPage
			// 
			resources.ApplyResources(this.connectionPropertiesWizardPage, "connectionPropertiesWizardPage");
			this.connectionPropertiesWizardPage.Controls.Add(this.passwordTextBox);
			this.connectionPropertiesWizardPage.Controls.Add(this.passwordLabel);
			this.connectionPropertiesWizardPage.Controls.Add(this.userNameTextBox);
			this.connectionPropertiesWizardPage.Controls.Add(this.userNameLabel);
			this.connectionPropertiesWizardPage.Controls.Add(this.sqlCredRadioButton);
			this.connectionPropertiesWizardPage.Controls.Add(this.winAuthRadioButton);
			this.connectionPropertiesWizardPage.Controls.Add(this.databaseComboBox);
			this.connectionPropertiesWizardPage.Controls.Add(databaseLabel);
			this.connectionPropertiesWizardPage.Controls.Add(this.serverTextBox);
			this.connectionPropertiesWizardPage.Controls.Add(serverLabel);
			this.connectionPropertiesWizardPage.HelpButtonVisible = false;
			this.connectionPropertiesWizardPage.Name = "connectionPropertiesWizardPage";
			// 
			// passwordTextBox
			// 
			resources.ApplyResources(this.passwordTextBox, "passwordTextBox");
			this.passwordTextBox.Name = "passwordTextBox";
			this.passwordTextBox.UseSystemPasswordChar = true;
			this.passwordTextBox.TextChanged += new System.EventHandler(this.passwordTextBox_TextChanged);
			// 
			// passwordLabel
			// 
			resources.ApplyResources(this.passwordLabel, "passwordLabel");
			this.passwordLabel.Name = "passwordLabel";
			// 
			// userNameTextBox
			// 
			resources.ApplyResources(this.userNameTextBox, "userNameTextBox");
			this.userNameTextBox.Name = "userNameTextBox";
			this.userNameTextBox.TextChanged += new System.EventHandler(this.userNameTextBox_TextChanged);
			// 
			// userNameLabel
			// 
			resources.ApplyResources(this.userNameLabel, "userNameLabel");
			this.userNameLabel.Name = "userNameLabel";
			// 
			// sqlCredRadioButton
			// 
			resources.ApplyResources(this.sqlCredRadioButton, "sqlCredRadioButton");
			this.sqlCredRadioButton.Name = "sqlCredRadioButton";
			this.sqlCredRadioButton.UseVisualStyleBackColor = true;
			this.sqlCredRadioButton.CheckedChanged += new System.EventHandler(this.sqlCredRadioButton_CheckedChanged);
			// 
			// winAuthRadioButton
			// 
			resources.ApplyResources(this.winAuthRadioButton, "winAuthRadioButton");
			this.winAuthRadioButton.Checked = true;
			this.winAuthRadioButton.Name = "winAuthRadioButton";
			this.winAuthRadioButton.TabStop = true;
			this.winAuthRadioButton.UseVisualStyleBackColor = true;
			this.winAuthRadioButton.CheckedChanged += new System.EventHandler(this.winAuthRadioButton_CheckedChanged);
			// 
			// databaseComboBox
			// 
			this.databaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.databaseComboBox, "databaseComboBox");
			this.databaseComboBox.Name = "databaseComboBox";
			this.databaseComboBox.DropDown += new System.EventHandler(this.databaseComboBox_DropDown);
			this.databaseComboBox.SelectedIndexChanged += new System.EventHandler(this.databaseComboBox_SelectedIndexChanged);
			// 
			// serverTextBox
			// 
			resources.ApplyResources(this.serverTextBox, "serverTextBox");
			this.serverTextBox.Name = "serverTextBox";
			this.serverTextBox.TextChanged += new System.EventHandler(this.serverTextBox_TextChanged);
			// 
			// dataSourceWizardPage
			// 
			resources.ApplyResources(this.dataSourceWizardPage, "dataSourceWizardPage");
			this.dataSourceWizardPage.Controls.Add(this.queryTextBox);
			this.dataSourceWizardPage.Controls.Add(this.queryRadioButton);
			this.dataSourceWizardPage.Controls.Add(this.tableViewComboBox);
			this.dataSourceWizardPage.Controls.Add(this.tableViewRadioButton);
			this.dataSourceWizardPage.HelpButtonVisible = false;
			this.dataSourceWizardPage.Name = "dataSourceWizardPage";
			// 
			// queryTextBox
			// 
			this.queryTextBox.AcceptsReturn = true;
			resources.ApplyResources(this.queryTextBox, "queryTextBox");
			this.queryTextBox.Name = "queryTextBox";
			this.queryTextBox.TextChanged += new System.EventHandler(this.queryTextBox_TextChanged);
			// 
			// queryRadioButton
			// 
			resources.ApplyResources(this.queryRadioButton, "queryRadioButton");
			this.queryRadioButton.Name = "queryRadioButton";
			this.queryRadioButton.TabStop = true;
			this.queryRadioButton.UseVisualStyleBackColor = true;
			this.queryRadioButton.CheckedChanged += new System.EventHandler(this.queryRadioButton_CheckedChanged);
			// 
			// tableViewComboBox
			// 
			this.tableViewComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.tableViewComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.tableViewComboBox, "tableViewComboBox");
			this.tableViewComboBox.Name = "tableViewComboBox";
			this.tableViewComboBox.DropDown += new System.EventHandler(this.tableViewComboBox_DropDown);
			this.tableViewComboBox.SelectedIndexChanged += new System.EventHandler(this.tableViewComboBox_SelectedIndexChanged);
			// 
			// tableViewRadioButton
			// 
			resources.ApplyResources(this.tableViewRadioButton, "tableViewRadioButton");
			this.tableViewRadioButton.Checked = true;
			this.tableViewRadioButton.Name = "tableViewRadioButton";
			this.tableViewRadioButton.TabStop = true;
			this.tableViewRadioButton.UseVisualStyleBackColor = true;
			this.tableViewRadioButton.CheckedChanged += new System.EventHandler(this.tableViewRadioButton_CheckedChanged);
			// 
			// keysWizardPage
			// 
			resources.ApplyResources(this.keysWizardPage, "keysWizardPage");
			this.keysWizardPage.Controls.Add(this.destinationComboBox);
			this.keysWizardPage.Controls.Add(destinationLabel);
			this.keysWizardPage.Controls.Add(unselectAllButton);
			this.keysWizardPage.Controls.Add(selectAllButton);
			this.keysWizardPage.Controls.Add(this.propertiesListBox);
			this.keysWizardPage.Controls.Add(propertiesLabel);
			this.keysWizardPage.Controls.Add(this.itemNameColumnComboBox);
			this.keysWizardPage.Controls.Add(partitionKeyLabel);
			this.keysWizardPage.HelpButtonVisible = false;
			this.keysWizardPage.Name = "keysWizardPage";
			// 
			// destinationComboBox
			// 
			this.destinationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.destinationComboBox, "destinationComboBox");
			this.destinationComboBox.Name = "destinationComboBox";
			this.destinationComboBox.SelectedIndexChanged += new System.EventHandler(this.destinationComboBox_SelectedIndexChanged);
			// 
			// propertiesListBox
			// 
			this.propertiesListBox.CheckOnClick = true;
			resources.ApplyResources(this.propertiesListBox, "propertiesListBox");
			this.propertiesListBox.MultiColumn = true;
			this.propertiesListBox.Name = "propertiesListBox";
			// 
			// itemNameColumnComboBox
			// 
			this.itemNameColumnComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.itemNameColumnComboBox.FormattingEnabled = true;
			resources.ApplyResources(this.itemNameColumnComboBox, "itemNameColumnComboBox");
			this.itemNameColumnComboBox.Name = "itemNameColumnComboBox";
			this.itemNameColumnComboBox.SelectedIndexChanged += new System.EventHandler(this.itemNameColumnComboBox_SelectedIndexChanged);
			// 
			// overviewWizardPage
			// 
			resources.ApplyResources(this.overviewWizardPage, "overviewWizardPage");
			this.overviewWizardPage.Controls.Add(this.useMultipleThreadsCheckBox);
			this.overviewWizardPage.Controls.Add(previewButton);
			this.overviewWizardPage.Controls.Add(this.deleteExistingCheckBox);
			this.overviewWizardPage.Controls.Add(this.overviewPanel);
			this.overviewWizardPage.Controls.Add(finishDescLabel);
			this.overviewWizardPage.HelpButtonVisible = false;
			this.overviewWizardPage.Name = "overviewWizardPage";
			// 
			// deleteExistingCheckBox
			// 
			resources.ApplyResources(this.deleteExistingCheckBox, "deleteExistingCheckBox");
			this.deleteExistingCheckBox.Name = "deleteExistingCheckBox";
			this.deleteExistingCheckBox.UseVisualStyleBackColor = true;
			// 
			// useMultipleThreadsCheckBox
			// 
			resources.ApplyResources(this.useMultipleThreadsCheckBox, "useMultipleThreadsCheckBox");
			this.useMultipleThreadsCheckBox.Checked = true;
			this.useMultipleThreadsCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
			this.useMultipleThreadsCheckBox.Name = "useMultipleThreadsCheckBox";
			this.useMultipleThreadsCheckBox.UseVisualStyleBackColor = true;
			// 
			// SqlImportWizardForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.wizard);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SqlImportWizardForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.ImportWizardForm_Load);
			this.Shown += new System.EventHandler(this.ImportWizardForm_Shown);
			this.overviewPanel.ResumeLayout(false);
			this.overviewPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.wizard)).EndInit();
			this.connectionPropertiesWizardPage.ResumeLayout(false);
			this.connectionPropertiesWizardPage.PerformLayout();
			this.dataSourceWizardPage.ResumeLayout(false);
			this.dataSourceWizardPage.PerformLayout();
			this.keysWizardPage.ResumeLayout(false);
			this.keysWizardPage.PerformLayout();
			this.overviewWizardPage.ResumeLayout(false);
			this.overviewWizardPage.PerformLayout();
			this.ResumeLayout(false);
		}

        #endregion

        private ActiproSoftware.Wizard.Wizard wizard;
		private ActiproSoftware.Wizard.WizardPage connectionPropertiesWizardPage;
		private System.Windows.Forms.TextBox serverTextBox;
		private System.Windows.Forms.ComboBox databaseComboBox;
		private System.Windows.Forms.TextBox passwordTextBox;
		private System.Windows.Forms.Label passwordLabel;
		private System.Windows.Forms.TextBox userNameTextBox;
		private System.Windows.Forms.Label userNameLabel;
		private System.Windows.Forms.RadioButton sqlCredRadioButton;
		private System.Windows.Forms.RadioButton winAuthRadioButton;
		private ActiproSoftware.Wizard.WizardPage dataSourceWizardPage;
		private System.Windows.Forms.TextBox queryTextBox;
		private System.Windows.Forms.RadioButton queryRadioButton;
		private System.Windows.Forms.ComboBox tableViewComboBox;
		private System.Windows.Forms.RadioButton tableViewRadioButton;
		private ActiproSoftware.Wizard.WizardPage keysWizardPage;
		private ActiproSoftware.Wizard.WizardPage overviewWizardPage;
		private System.Windows.Forms.CheckBox deleteExistingCheckBox;
		private System.Windows.Forms.Label overviewLabel;
		private System.Windows.Forms.ComboBox itemNameColumnComboBox;
		private System.Windows.Forms.CheckedListBox propertiesListBox;
		private System.Windows.Forms.Panel overviewPanel;
		private System.Windows.Forms.ComboBox destinationComboBox;
		private System.Windows.Forms.CheckBox useMultipleThreadsCheckBox;
	}
}
