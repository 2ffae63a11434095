namespace TalraRo.AzureXplorer.UI
{
	partial class BlobPropertiesForm
	{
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BlobPropertiesForm));
			System.Windows.Forms.Button okButton;
			System.Windows.Forms.Button cancelButton;
			System.Windows.Forms.Label typeDescLabel;
			System.Windows.Forms.Label urlDescLabel;
			System.Windows.Forms.Label sizeDescLabel;
			System.Windows.Forms.Label modifiedDescLabel;
			System.Windows.Forms.Label eTagDescLabel;
			System.Windows.Forms.Label aclLabel;
			System.Windows.Forms.Label policiesLabel;
			System.Windows.Forms.ColumnHeader columnName;
			System.Windows.Forms.Label blobDescLabel;
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.createSnapshotButton = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.generalTabPage = new System.Windows.Forms.TabPage();
			this.urlTextBox = new System.Windows.Forms.TextBox();
			this.propertiesBindingSource = new System.Windows.Forms.BindingSource(this.components);
			this.blobLabel = new System.Windows.Forms.Label();
			this.signaturesButton = new System.Windows.Forms.Button();
			this.advancedButton = new System.Windows.Forms.Button();
			this.eTagLabel = new System.Windows.Forms.Label();
			this.modifiedLabel = new System.Windows.Forms.Label();
			this.sizeLabel = new System.Windows.Forms.Label();
			this.typeLabel = new System.Windows.Forms.Label();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.policiesTabPage = new System.Windows.Forms.TabPage();
			this.policiesButton = new System.Windows.Forms.Button();
			this.aclComboBox = new System.Windows.Forms.ComboBox();
			this.metaDataTabPage = new System.Windows.Forms.TabPage();
			this.metaDataGridView = new System.Windows.Forms.DataGridView();
			this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.snapshotsTabPage = new System.Windows.Forms.TabPage();
			this.promoteSnapshotButton = new System.Windows.Forms.Button();
			this.downloadSnapshotButton = new System.Windows.Forms.Button();
			this.deleteSnapshotButton = new System.Windows.Forms.Button();
			this.snapshotsListView = new System.Windows.Forms.ListView();
			this.snapshotsImageList = new System.Windows.Forms.ImageList(this.components);
			this.applyButton = new System.Windows.Forms.Button();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			typeDescLabel = new System.Windows.Forms.Label();
			urlDescLabel = new System.Windows.Forms.Label();
			sizeDescLabel = new System.Windows.Forms.Label();
			modifiedDescLabel = new System.Windows.Forms.Label();
			eTagDescLabel = new System.Windows.Forms.Label();
			aclLabel = new System.Windows.Forms.Label();
			policiesLabel = new System.Windows.Forms.Label();
			columnName = new System.Windows.Forms.ColumnHeader();
			blobDescLabel = new System.Windows.Forms.Label();
			this.tabControl.SuspendLayout();
			this.generalTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertiesBindingSource)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.policiesTabPage.SuspendLayout();
			this.metaDataTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
			this.snapshotsTabPage.SuspendLayout();
			this.SuspendLayout();
			// 
			// okButton
			// 
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.UseVisualStyleBackColor = true;
			okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// cancelButton
			// 
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.UseVisualStyleBackColor = true;
			cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// typeDescLabel
			// 
			resources.ApplyResources(typeDescLabel, "typeDescLabel");
			typeDescLabel.Name = "typeDescLabel";
			// 
			// urlDescLabel
			// 
			resources.ApplyResources(urlDescLabel, "urlDescLabel");
			urlDescLabel.Name = "urlDescLabel";
			// 
			// sizeDescLabel
			// 
			resources.ApplyResources(sizeDescLabel, "sizeDescLabel");
			sizeDescLabel.Name = "sizeDescLabel";
			// 
			// modifiedDescLabel
			// 
			resources.ApplyResources(modifiedDescLabel, "modifiedDescLabel");
			modifiedDescLabel.Name = "modifiedDescLabel";
			// 
			// eTagDescLabel
			// 
			resources.ApplyResources(eTagDescLabel, "eTagDescLabel");
			eTagDescLabel.Name = "eTagDescLabel";
			// 
			// aclLabel
			// 
			resources.ApplyResources(aclLabel, "aclLabel");
			aclLabel.Name = "aclLabel";
			// 
			// policiesLabel
			// 
			policiesLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
			resources.ApplyResources(policiesLabel, "policiesLabel");
			policiesLabel.Name = "policiesLabel";
			// 
			// columnName
			// 
			resources.ApplyResources(columnName, "columnName");
			// 
			// blobDescLabel
			// 
			resources.ApplyResources(blobDescLabel, "blobDescLabel");
			blobDescLabel.Name = "blobDescLabel";
			// 
			// createSnapshotButton
			// 
			resources.ApplyResources(this.createSnapshotButton, "createSnapshotButton");
			this.createSnapshotButton.Name = "createSnapshotButton";
			this.createSnapshotButton.UseVisualStyleBackColor = true;
			this.createSnapshotButton.Click += new System.EventHandler(this.createSnapshotButton_Click);
			// 
			// tabControl
			// 
			resources.ApplyResources(this.tabControl, "tabControl");
			this.tabControl.Controls.Add(this.generalTabPage);
			this.tabControl.Controls.Add(this.policiesTabPage);
			this.tabControl.Controls.Add(this.metaDataTabPage);
			this.tabControl.Controls.Add(this.snapshotsTabPage);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
			// 
			// generalTabPage
			// 
			this.generalTabPage.Controls.Add(this.urlTextBox);
			this.generalTabPage.Controls.Add(this.blobLabel);
			this.generalTabPage.Controls.Add(blobDescLabel);
			this.generalTabPage.Controls.Add(this.signaturesButton);
			this.generalTabPage.Controls.Add(this.advancedButton);
			this.generalTabPage.Controls.Add(this.eTagLabel);
			this.generalTabPage.Controls.Add(eTagDescLabel);
			this.generalTabPage.Controls.Add(this.modifiedLabel);
			this.generalTabPage.Controls.Add(modifiedDescLabel);
			this.generalTabPage.Controls.Add(this.sizeLabel);
			this.generalTabPage.Controls.Add(sizeDescLabel);
			this.generalTabPage.Controls.Add(urlDescLabel);
			this.generalTabPage.Controls.Add(this.typeLabel);
			this.generalTabPage.Controls.Add(typeDescLabel);
			this.generalTabPage.Controls.Add(this.nameTextBox);
			this.generalTabPage.Controls.Add(this.pictureBox);
			resources.ApplyResources(this.generalTabPage, "generalTabPage");
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.UseVisualStyleBackColor = true;
			// 
			// urlTextBox
			// 
			resources.ApplyResources(this.urlTextBox, "urlTextBox");
			this.urlTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.urlTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "Url", true));
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.ReadOnly = true;
			// 
			// propertiesBindingSource
			// 
			this.propertiesBindingSource.AllowNew = false;
			this.propertiesBindingSource.DataSource = typeof(TalraRo.AzureXplorer.UI.BlobPropertiesModel);
			// 
			// blobLabel
			// 
			resources.ApplyResources(this.blobLabel, "blobLabel");
			this.blobLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "BlobType", true));
			this.blobLabel.Name = "blobLabel";
			// 
			// signaturesButton
			// 
			resources.ApplyResources(this.signaturesButton, "signaturesButton");
			this.signaturesButton.Name = "signaturesButton";
			this.signaturesButton.UseVisualStyleBackColor = true;
			this.signaturesButton.Click += new System.EventHandler(this.signaturesButton_Click);
			// 
			// advancedButton
			// 
			resources.ApplyResources(this.advancedButton, "advancedButton");
			this.advancedButton.Name = "advancedButton";
			this.advancedButton.UseVisualStyleBackColor = true;
			this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
			// 
			// eTagLabel
			// 
			resources.ApplyResources(this.eTagLabel, "eTagLabel");
			this.eTagLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "ETag", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.eTagLabel.Name = "eTagLabel";
			// 
			// modifiedLabel
			// 
			resources.ApplyResources(this.modifiedLabel, "modifiedLabel");
			this.modifiedLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "LastModified", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.modifiedLabel.Name = "modifiedLabel";
			// 
			// sizeLabel
			// 
			resources.ApplyResources(this.sizeLabel, "sizeLabel");
			this.sizeLabel.Name = "sizeLabel";
			// 
			// typeLabel
			// 
			resources.ApplyResources(this.typeLabel, "typeLabel");
			this.typeLabel.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "TypeName", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.typeLabel.Name = "typeLabel";
			// 
			// nameTextBox
			// 
			resources.ApplyResources(this.nameTextBox, "nameTextBox");
			this.nameTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.nameTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.propertiesBindingSource, "Name", true, System.Windows.Forms.DataSourceUpdateMode.Never));
			this.nameTextBox.Name = "nameTextBox";
			this.nameTextBox.ReadOnly = true;
			// 
			// pictureBox
			// 
			resources.ApplyResources(this.pictureBox, "pictureBox");
			this.pictureBox.Name = "pictureBox";
			this.pictureBox.TabStop = false;
			// 
			// policiesTabPage
			// 
			this.policiesTabPage.Controls.Add(policiesLabel);
			this.policiesTabPage.Controls.Add(this.policiesButton);
			this.policiesTabPage.Controls.Add(this.aclComboBox);
			this.policiesTabPage.Controls.Add(aclLabel);
			resources.ApplyResources(this.policiesTabPage, "policiesTabPage");
			this.policiesTabPage.Name = "policiesTabPage";
			this.policiesTabPage.UseVisualStyleBackColor = true;
			// 
			// policiesButton
			// 
			resources.ApplyResources(this.policiesButton, "policiesButton");
			this.policiesButton.Name = "policiesButton";
			this.policiesButton.UseVisualStyleBackColor = true;
			this.policiesButton.Click += new System.EventHandler(this.policiesButton_Click);
			// 
			// aclComboBox
			// 
			this.aclComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			resources.ApplyResources(this.aclComboBox, "aclComboBox");
			this.aclComboBox.FormattingEnabled = true;
			this.aclComboBox.Items.AddRange(new object[] {
            resources.GetString("aclComboBox.Items"),
            resources.GetString("aclComboBox.Items1"),
            resources.GetString("aclComboBox.Items2")});
			this.aclComboBox.Name = "aclComboBox";
			this.aclComboBox.SelectedIndexChanged += new System.EventHandler(this.aclComboBox_SelectedIndexChanged);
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
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.metaDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle1;
			this.metaDataGridView.RowTemplate.Height = 24;
			this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.metaDataGridView.StandardTab = true;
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
			// snapshotsTabPage
			// 
			this.snapshotsTabPage.Controls.Add(this.promoteSnapshotButton);
			this.snapshotsTabPage.Controls.Add(this.downloadSnapshotButton);
			this.snapshotsTabPage.Controls.Add(this.deleteSnapshotButton);
			this.snapshotsTabPage.Controls.Add(this.createSnapshotButton);
			this.snapshotsTabPage.Controls.Add(this.snapshotsListView);
			resources.ApplyResources(this.snapshotsTabPage, "snapshotsTabPage");
			this.snapshotsTabPage.Name = "snapshotsTabPage";
			this.snapshotsTabPage.UseVisualStyleBackColor = true;
			// 
			// promoteSnapshotButton
			// 
			resources.ApplyResources(this.promoteSnapshotButton, "promoteSnapshotButton");
			this.promoteSnapshotButton.Name = "promoteSnapshotButton";
			this.promoteSnapshotButton.UseVisualStyleBackColor = true;
			this.promoteSnapshotButton.Click += new System.EventHandler(this.promoteButton_Click);
			// 
			// downloadSnapshotButton
			// 
			resources.ApplyResources(this.downloadSnapshotButton, "downloadSnapshotButton");
			this.downloadSnapshotButton.Name = "downloadSnapshotButton";
			this.downloadSnapshotButton.UseVisualStyleBackColor = true;
			this.downloadSnapshotButton.Click += new System.EventHandler(this.downloadSnapshotButton_Click);
			// 
			// deleteSnapshotButton
			// 
			resources.ApplyResources(this.deleteSnapshotButton, "deleteSnapshotButton");
			this.deleteSnapshotButton.Name = "deleteSnapshotButton";
			this.deleteSnapshotButton.UseVisualStyleBackColor = true;
			this.deleteSnapshotButton.Click += new System.EventHandler(this.deleteSnapshotButton_Click);
			// 
			// snapshotsListView
			// 
			this.snapshotsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            columnName});
			this.snapshotsListView.FullRowSelect = true;
			this.snapshotsListView.Groups.AddRange(new System.Windows.Forms.ListViewGroup[] {
            new System.Windows.Forms.ListViewGroup("Today", "Today"),
            new System.Windows.Forms.ListViewGroup("Yesterday", "Yesterday"),
            new System.Windows.Forms.ListViewGroup("Older", "Older")});
			resources.ApplyResources(this.snapshotsListView, "snapshotsListView");
			this.snapshotsListView.Name = "snapshotsListView";
			this.snapshotsListView.ShowItemToolTips = true;
			this.snapshotsListView.SmallImageList = this.snapshotsImageList;
			this.snapshotsListView.UseCompatibleStateImageBehavior = false;
			this.snapshotsListView.View = System.Windows.Forms.View.Details;
			this.snapshotsListView.SelectedIndexChanged += new System.EventHandler(this.snapshotsListView_SelectedIndexChanged);
			this.snapshotsListView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.snapshotsListView_KeyDown);
			// 
			// snapshotsImageList
			// 
			this.snapshotsImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("snapshotsImageList.ImageStream")));
			this.snapshotsImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.snapshotsImageList.Images.SetKeyName(0, "bookmark_blue.png");
			// 
			// applyButton
			// 
			resources.ApplyResources(this.applyButton, "applyButton");
			this.applyButton.Name = "applyButton";
			this.applyButton.UseVisualStyleBackColor = true;
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// folderBrowserDialog
			// 
			resources.ApplyResources(this.folderBrowserDialog, "folderBrowserDialog");
			// 
			// BlobPropertiesForm
			// 
			this.AcceptButton = okButton;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.applyButton);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "BlobPropertiesForm";
			this.ShowIcon = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
			this.Load += new System.EventHandler(this.PropertiesForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
			this.tabControl.ResumeLayout(false);
			this.generalTabPage.ResumeLayout(false);
			this.generalTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.propertiesBindingSource)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.policiesTabPage.ResumeLayout(false);
			this.policiesTabPage.PerformLayout();
			this.metaDataTabPage.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
			this.snapshotsTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabPage generalTabPage;
		private System.Windows.Forms.TabPage policiesTabPage;
		private System.Windows.Forms.TabPage metaDataTabPage;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.Label typeLabel;
		private System.Windows.Forms.Label modifiedLabel;
		private System.Windows.Forms.Label sizeLabel;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.DataGridView metaDataGridView;
		private System.Windows.Forms.DataGridViewTextBoxColumn Property;
		private System.Windows.Forms.DataGridViewTextBoxColumn Value;
		private System.Windows.Forms.Label eTagLabel;
		private System.Windows.Forms.ComboBox aclComboBox;
		private System.Windows.Forms.BindingSource propertiesBindingSource;
		private System.Windows.Forms.Button policiesButton;
		private System.Windows.Forms.TabPage snapshotsTabPage;
		private System.Windows.Forms.ListView snapshotsListView;
		private System.Windows.Forms.Button downloadSnapshotButton;
		private System.Windows.Forms.Button deleteSnapshotButton;
		private System.Windows.Forms.Button createSnapshotButton;
		private System.Windows.Forms.Button signaturesButton;
		private System.Windows.Forms.Button advancedButton;
		private System.Windows.Forms.ImageList snapshotsImageList;
		private System.Windows.Forms.Label blobLabel;
		private System.Windows.Forms.Button promoteSnapshotButton;
		private System.Windows.Forms.TextBox urlTextBox;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;
	}
}
