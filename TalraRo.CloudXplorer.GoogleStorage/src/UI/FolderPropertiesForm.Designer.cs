namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	partial class FolderPropertiesForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPropertiesForm));
			System.Windows.Forms.Button okButton;
			System.Windows.Forms.Button cancelButton;
			System.Windows.Forms.Label typeLabel;
			System.Windows.Forms.Label urlLabel;
			System.Windows.Forms.Label sizeLabel;
			System.Windows.Forms.GroupBox defaultAttrsGroupBox;
			System.Windows.Forms.Label defaultAttrContentDispositionLabel;
			System.Windows.Forms.Label defaultAttrCacheControlLabel;
			System.Windows.Forms.Label defaultAttrContentLanguageLabel;
			System.Windows.Forms.Label defaultAttrContentEncodingLabel;
			System.Windows.Forms.Label defaultAttrContentTypeLabel;
			System.Windows.Forms.Label permissionsLabel;
			System.Windows.Forms.ColumnHeader granteeColumnHeader;
			System.Windows.Forms.ImageList imageList;
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			this.defaultAttrContentDispositionTextBox = new System.Windows.Forms.TextBox();
			this.defaultAttrCacheControlTextBox = new System.Windows.Forms.TextBox();
			this.defaultAttrContentLanguageTextBox = new System.Windows.Forms.TextBox();
			this.defaultAttrContentEncodingTextBox = new System.Windows.Forms.TextBox();
			this.defaultAttrContentTypeTextBox = new System.Windows.Forms.TextBox();
			this.typeTextBox = new System.Windows.Forms.TextBox();
			this.urlTextBox = new System.Windows.Forms.TextBox();
			this.sizeTextBox = new System.Windows.Forms.TextBox();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.generalTabPage = new System.Windows.Forms.TabPage();
			this.headersButton = new System.Windows.Forms.Button();
			this.nameTextBox = new System.Windows.Forms.TextBox();
			this.pictureBox = new System.Windows.Forms.PictureBox();
			this.securityTabPage = new System.Windows.Forms.TabPage();
			this.permissionsDataGridView = new System.Windows.Forms.DataGridView();
			this.permissionNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.permissionEnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
			this.removeGranteeButton = new System.Windows.Forms.Button();
			this.addGranteeButton = new System.Windows.Forms.Button();
			this.granteesListView = new System.Windows.Forms.ListView();
			this.defaultAttrsTabPage = new System.Windows.Forms.TabPage();
			this.applyButton = new System.Windows.Forms.Button();
			okButton = new System.Windows.Forms.Button();
			cancelButton = new System.Windows.Forms.Button();
			typeLabel = new System.Windows.Forms.Label();
			urlLabel = new System.Windows.Forms.Label();
			sizeLabel = new System.Windows.Forms.Label();
			defaultAttrsGroupBox = new System.Windows.Forms.GroupBox();
			defaultAttrContentDispositionLabel = new System.Windows.Forms.Label();
			defaultAttrCacheControlLabel = new System.Windows.Forms.Label();
			defaultAttrContentLanguageLabel = new System.Windows.Forms.Label();
			defaultAttrContentEncodingLabel = new System.Windows.Forms.Label();
			defaultAttrContentTypeLabel = new System.Windows.Forms.Label();
			permissionsLabel = new System.Windows.Forms.Label();
			granteeColumnHeader = new System.Windows.Forms.ColumnHeader();
			imageList = new System.Windows.Forms.ImageList(this.components);
			defaultAttrsGroupBox.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.generalTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
			this.securityTabPage.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).BeginInit();
			this.defaultAttrsTabPage.SuspendLayout();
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
			// typeLabel
			// 
			resources.ApplyResources(typeLabel, "typeLabel");
			typeLabel.Name = "typeLabel";
			// 
			// urlLabel
			// 
			resources.ApplyResources(urlLabel, "urlLabel");
			urlLabel.Name = "urlLabel";
			// 
			// sizeLabel
			// 
			resources.ApplyResources(sizeLabel, "sizeLabel");
			sizeLabel.Name = "sizeLabel";
			// 
			// defaultAttrsGroupBox
			// 
			defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentDispositionTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentDispositionLabel);
			defaultAttrsGroupBox.Controls.Add(this.defaultAttrCacheControlTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrCacheControlLabel);
			defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentLanguageTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentLanguageLabel);
			defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentEncodingTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentEncodingLabel);
			defaultAttrsGroupBox.Controls.Add(this.defaultAttrContentTypeTextBox);
			defaultAttrsGroupBox.Controls.Add(defaultAttrContentTypeLabel);
			resources.ApplyResources(defaultAttrsGroupBox, "defaultAttrsGroupBox");
			defaultAttrsGroupBox.Name = "defaultAttrsGroupBox";
			defaultAttrsGroupBox.TabStop = false;
			// 
			// defaultAttrContentDispositionTextBox
			// 
			resources.ApplyResources(this.defaultAttrContentDispositionTextBox, "defaultAttrContentDispositionTextBox");
			this.defaultAttrContentDispositionTextBox.Name = "defaultAttrContentDispositionTextBox";
			// 
			// defaultAttrContentDispositionLabel
			// 
			resources.ApplyResources(defaultAttrContentDispositionLabel, "defaultAttrContentDispositionLabel");
			defaultAttrContentDispositionLabel.Name = "defaultAttrContentDispositionLabel";
			// 
			// defaultAttrCacheControlTextBox
			// 
			resources.ApplyResources(this.defaultAttrCacheControlTextBox, "defaultAttrCacheControlTextBox");
			this.defaultAttrCacheControlTextBox.Name = "defaultAttrCacheControlTextBox";
			// 
			// defaultAttrCacheControlLabel
			// 
			resources.ApplyResources(defaultAttrCacheControlLabel, "defaultAttrCacheControlLabel");
			defaultAttrCacheControlLabel.Name = "defaultAttrCacheControlLabel";
			// 
			// defaultAttrContentLanguageTextBox
			// 
			resources.ApplyResources(this.defaultAttrContentLanguageTextBox, "defaultAttrContentLanguageTextBox");
			this.defaultAttrContentLanguageTextBox.Name = "defaultAttrContentLanguageTextBox";
			// 
			// defaultAttrContentLanguageLabel
			// 
			resources.ApplyResources(defaultAttrContentLanguageLabel, "defaultAttrContentLanguageLabel");
			defaultAttrContentLanguageLabel.Name = "defaultAttrContentLanguageLabel";
			// 
			// defaultAttrContentEncodingTextBox
			// 
			resources.ApplyResources(this.defaultAttrContentEncodingTextBox, "defaultAttrContentEncodingTextBox");
			this.defaultAttrContentEncodingTextBox.Name = "defaultAttrContentEncodingTextBox";
			// 
			// defaultAttrContentEncodingLabel
			// 
			resources.ApplyResources(defaultAttrContentEncodingLabel, "defaultAttrContentEncodingLabel");
			defaultAttrContentEncodingLabel.Name = "defaultAttrContentEncodingLabel";
			// 
			// defaultAttrContentTypeTextBox
			// 
			resources.ApplyResources(this.defaultAttrContentTypeTextBox, "defaultAttrContentTypeTextBox");
			this.defaultAttrContentTypeTextBox.Name = "defaultAttrContentTypeTextBox";
			// 
			// defaultAttrContentTypeLabel
			// 
			resources.ApplyResources(defaultAttrContentTypeLabel, "defaultAttrContentTypeLabel");
			defaultAttrContentTypeLabel.Name = "defaultAttrContentTypeLabel";
			// 
			// permissionsLabel
			// 
			resources.ApplyResources(permissionsLabel, "permissionsLabel");
			permissionsLabel.Name = "permissionsLabel";
			// 
			// granteeColumnHeader
			// 
			resources.ApplyResources(granteeColumnHeader, "granteeColumnHeader");
			// 
			// imageList
			// 
			imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			imageList.TransparentColor = System.Drawing.Color.Transparent;
			imageList.Images.SetKeyName(0, "");
			imageList.Images.SetKeyName(1, "");
			// 
			// typeTextBox
			// 
			this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			resources.ApplyResources(this.typeTextBox, "typeTextBox");
			this.typeTextBox.Name = "typeTextBox";
			this.typeTextBox.ReadOnly = true;
			// 
			// urlTextBox
			// 
			resources.ApplyResources(this.urlTextBox, "urlTextBox");
			this.urlTextBox.BackColor = System.Drawing.SystemColors.Window;
			this.urlTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.urlTextBox.Name = "urlTextBox";
			this.urlTextBox.ReadOnly = true;
			this.urlTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.urlTextBox_KeyDown);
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
			this.tabControl.Controls.Add(this.securityTabPage);
			this.tabControl.Controls.Add(this.defaultAttrsTabPage);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
			// 
			// generalTabPage
			// 
			this.generalTabPage.Controls.Add(this.sizeTextBox);
			this.generalTabPage.Controls.Add(this.typeTextBox);
			this.generalTabPage.Controls.Add(this.urlTextBox);
			this.generalTabPage.Controls.Add(this.headersButton);
			this.generalTabPage.Controls.Add(sizeLabel);
			this.generalTabPage.Controls.Add(urlLabel);
			this.generalTabPage.Controls.Add(typeLabel);
			this.generalTabPage.Controls.Add(this.nameTextBox);
			this.generalTabPage.Controls.Add(this.pictureBox);
			resources.ApplyResources(this.generalTabPage, "generalTabPage");
			this.generalTabPage.Name = "generalTabPage";
			this.generalTabPage.UseVisualStyleBackColor = true;
			// 
			// headersButton
			// 
			resources.ApplyResources(this.headersButton, "headersButton");
			this.headersButton.Name = "headersButton";
			this.headersButton.UseVisualStyleBackColor = true;
			this.headersButton.Click += new System.EventHandler(this.headersButton_Click);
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
			// securityTabPage
			// 
			this.securityTabPage.Controls.Add(this.permissionsDataGridView);
			this.securityTabPage.Controls.Add(permissionsLabel);
			this.securityTabPage.Controls.Add(this.removeGranteeButton);
			this.securityTabPage.Controls.Add(this.addGranteeButton);
			this.securityTabPage.Controls.Add(this.granteesListView);
			resources.ApplyResources(this.securityTabPage, "securityTabPage");
			this.securityTabPage.Name = "securityTabPage";
			this.securityTabPage.UseVisualStyleBackColor = true;
			// 
			// permissionsDataGridView
			// 
			this.permissionsDataGridView.AllowUserToAddRows = false;
			this.permissionsDataGridView.AllowUserToDeleteRows = false;
			this.permissionsDataGridView.AllowUserToOrderColumns = true;
			this.permissionsDataGridView.AllowUserToResizeColumns = false;
			this.permissionsDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.permissionsDataGridView, "permissionsDataGridView");
			this.permissionsDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.permissionsDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.permissionsDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.permissionsDataGridView.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.permissionsDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
			this.permissionsDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.permissionsDataGridView.ColumnHeadersVisible = false;
			this.permissionsDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.permissionNameColumn,
            this.permissionEnabledColumn});
			this.permissionsDataGridView.MultiSelect = false;
			this.permissionsDataGridView.Name = "permissionsDataGridView";
			this.permissionsDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
			this.permissionsDataGridView.RowHeadersVisible = false;
			this.permissionsDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
			this.permissionsDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.permissionsDataGridView.ShowCellErrors = false;
			this.permissionsDataGridView.ShowEditingIcon = false;
			this.permissionsDataGridView.ShowRowErrors = false;
			this.permissionsDataGridView.StandardTab = true;
			this.permissionsDataGridView.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.permissionsDataGridView_CellContentClick);
			this.permissionsDataGridView.RowPrePaint += new System.Windows.Forms.DataGridViewRowPrePaintEventHandler(this.permissionsDataGridView_RowPrePaint);
			this.permissionsDataGridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.permissionsDataGridView_KeyDown);
			// 
			// permissionNameColumn
			// 
			this.permissionNameColumn.DataPropertyName = "Description";
			dataGridViewCellStyle1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
			this.permissionNameColumn.DefaultCellStyle = dataGridViewCellStyle1;
			resources.ApplyResources(this.permissionNameColumn, "permissionNameColumn");
			this.permissionNameColumn.Name = "permissionNameColumn";
			this.permissionNameColumn.ReadOnly = true;
			// 
			// permissionEnabledColumn
			// 
			this.permissionEnabledColumn.DataPropertyName = "IsSelected";
			this.permissionEnabledColumn.FillWeight = 20F;
			resources.ApplyResources(this.permissionEnabledColumn, "permissionEnabledColumn");
			this.permissionEnabledColumn.Name = "permissionEnabledColumn";
			// 
			// removeGranteeButton
			// 
			resources.ApplyResources(this.removeGranteeButton, "removeGranteeButton");
			this.removeGranteeButton.Name = "removeGranteeButton";
			this.removeGranteeButton.UseVisualStyleBackColor = true;
			this.removeGranteeButton.Click += new System.EventHandler(this.removeGranteeButton_Click);
			// 
			// addGranteeButton
			// 
			resources.ApplyResources(this.addGranteeButton, "addGranteeButton");
			this.addGranteeButton.Name = "addGranteeButton";
			this.addGranteeButton.UseVisualStyleBackColor = true;
			this.addGranteeButton.Click += new System.EventHandler(this.addGranteeButton_Click);
			// 
			// granteesListView
			// 
			resources.ApplyResources(this.granteesListView, "granteesListView");
			this.granteesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            granteeColumnHeader});
			this.granteesListView.FullRowSelect = true;
			this.granteesListView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
			this.granteesListView.HideSelection = false;
			this.granteesListView.MultiSelect = false;
			this.granteesListView.Name = "granteesListView";
			this.granteesListView.ShowItemToolTips = true;
			this.granteesListView.SmallImageList = imageList;
			this.granteesListView.UseCompatibleStateImageBehavior = false;
			this.granteesListView.View = System.Windows.Forms.View.Details;
			this.granteesListView.SelectedIndexChanged += new System.EventHandler(this.granteesListView_SelectedIndexChanged);
			// 
			// defaultAttrsTabPage
			// 
			this.defaultAttrsTabPage.Controls.Add(defaultAttrsGroupBox);
			resources.ApplyResources(this.defaultAttrsTabPage, "defaultAttrsTabPage");
			this.defaultAttrsTabPage.Name = "defaultAttrsTabPage";
			this.defaultAttrsTabPage.UseVisualStyleBackColor = true;
			// 
			// applyButton
			// 
			resources.ApplyResources(this.applyButton, "applyButton");
			this.applyButton.Name = "applyButton";
			this.applyButton.UseVisualStyleBackColor = true;
			this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
			// 
			// FolderPropertiesForm
			// 
			resources.ApplyResources(this, "$this");
			this.AcceptButton = okButton;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = cancelButton;
			this.Controls.Add(this.applyButton);
			this.Controls.Add(cancelButton);
			this.Controls.Add(okButton);
			this.Controls.Add(this.tabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "FolderPropertiesForm";
			this.ShowIcon = false;
			this.Load += new System.EventHandler(this.PropertiesForm_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
			defaultAttrsGroupBox.ResumeLayout(false);
			defaultAttrsGroupBox.PerformLayout();
			this.tabControl.ResumeLayout(false);
			this.generalTabPage.ResumeLayout(false);
			this.generalTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
			this.securityTabPage.ResumeLayout(false);
			this.securityTabPage.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).EndInit();
			this.defaultAttrsTabPage.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TabPage generalTabPage;
		private System.Windows.Forms.Button applyButton;
		private System.Windows.Forms.TextBox nameTextBox;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TextBox typeTextBox;
		private System.Windows.Forms.TextBox urlTextBox;
		private System.Windows.Forms.PictureBox pictureBox;
		private System.Windows.Forms.TextBox sizeTextBox;
		private System.Windows.Forms.Button headersButton;
		private System.Windows.Forms.TabPage defaultAttrsTabPage;
		private System.Windows.Forms.TextBox defaultAttrCacheControlTextBox;
		private System.Windows.Forms.TextBox defaultAttrContentLanguageTextBox;
		private System.Windows.Forms.TextBox defaultAttrContentEncodingTextBox;
		private System.Windows.Forms.TextBox defaultAttrContentTypeTextBox;
		private System.Windows.Forms.TextBox defaultAttrContentDispositionTextBox;
		private System.Windows.Forms.TabPage securityTabPage;
		private System.Windows.Forms.DataGridView permissionsDataGridView;
		private System.Windows.Forms.Button removeGranteeButton;
		private System.Windows.Forms.Button addGranteeButton;
		private System.Windows.Forms.ListView granteesListView;
		private System.Windows.Forms.DataGridViewTextBoxColumn permissionNameColumn;
		private System.Windows.Forms.DataGridViewCheckBoxColumn permissionEnabledColumn;
	}
}
