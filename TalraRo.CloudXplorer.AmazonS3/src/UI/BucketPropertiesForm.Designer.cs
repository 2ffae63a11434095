namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    partial class BucketPropertiesForm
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
            System.Windows.Forms.Button okButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BucketPropertiesForm));
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label typeLabel;
            System.Windows.Forms.Label urlLabel;
            System.Windows.Forms.Label sizeLabel;
            System.Windows.Forms.Label createdLabel;
            System.Windows.Forms.Label permissionsLabel;
            System.Windows.Forms.ImageList imageList;
            System.Windows.Forms.ColumnHeader granteeColumnHeader;
            System.Windows.Forms.Label locationLabel;
            System.Windows.Forms.DataGridViewCellStyle permissionNameCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle metaRowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
            this.createdTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.addGranteeButton = new System.Windows.Forms.Button();
            this.requesterPaysDescLabel = new System.Windows.Forms.Label();
            this.versioningDescLabel = new System.Windows.Forms.Label();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.locationTextBox = new System.Windows.Forms.TextBox();
            this.signaturesButton = new System.Windows.Forms.Button();
            this.advancedButton = new System.Windows.Forms.Button();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.securityTabPage = new System.Windows.Forms.TabPage();
            this.permissionsApplyAllCheckBox = new System.Windows.Forms.CheckBox();
            this.permissionsDataGridView = new System.Windows.Forms.DataGridView();
            this.permissionNameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.permissionEnabledColumn = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.removeGranteeButton = new System.Windows.Forms.Button();
            this.granteesListView = new System.Windows.Forms.ListView();
            this.taggingTabPage = new System.Windows.Forms.TabPage();
            this.metaDataGridView = new System.Windows.Forms.DataGridView();
            this.propertyColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.valueColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.loggingTabPage = new System.Windows.Forms.TabPage();
            this.logNoteLabel = new System.Windows.Forms.Label();
            this.logBucketComboBox = new System.Windows.Forms.ComboBox();
            this.logPrefixTextBox = new System.Windows.Forms.TextBox();
            this.logBucketLabel = new System.Windows.Forms.Label();
            this.logPrefixLabel = new System.Windows.Forms.Label();
            this.loggingCheckBox = new System.Windows.Forms.CheckBox();
            this.websiteTabPage = new System.Windows.Forms.TabPage();
            this.websiteErrorDocTextBox = new System.Windows.Forms.TextBox();
            this.websiteErrorDocLabel = new System.Windows.Forms.Label();
            this.websiteIndexDocTextBox = new System.Windows.Forms.TextBox();
            this.websiteIndexDocLabel = new System.Windows.Forms.Label();
            this.websiteCheckBox = new System.Windows.Forms.CheckBox();
            this.advancedTabPage = new System.Windows.Forms.TabPage();
            this.versioningCheckBox = new System.Windows.Forms.CheckBox();
            this.requesterPaysCheckBox = new System.Windows.Forms.CheckBox();
            this.applyButton = new System.Windows.Forms.Button();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            typeLabel = new System.Windows.Forms.Label();
            urlLabel = new System.Windows.Forms.Label();
            sizeLabel = new System.Windows.Forms.Label();
            createdLabel = new System.Windows.Forms.Label();
            permissionsLabel = new System.Windows.Forms.Label();
            imageList = new System.Windows.Forms.ImageList();
            granteeColumnHeader = new System.Windows.Forms.ColumnHeader();
            locationLabel = new System.Windows.Forms.Label();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.securityTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).BeginInit();
            this.taggingTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
            this.loggingTabPage.SuspendLayout();
            this.websiteTabPage.SuspendLayout();
            this.advancedTabPage.SuspendLayout();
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
            // createdLabel
            // 
            resources.ApplyResources(createdLabel, "createdLabel");
            createdLabel.Name = "createdLabel";
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(permissionsLabel, "permissionsLabel");
            permissionsLabel.Name = "permissionsLabel";
            // 
            // imageList
            // 
            imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "");
            imageList.Images.SetKeyName(1, "");
            // 
            // granteeColumnHeader
            // 
            resources.ApplyResources(granteeColumnHeader, "granteeColumnHeader");
            // 
            // locationLabel
            // 
            resources.ApplyResources(locationLabel, "locationLabel");
            locationLabel.Name = "locationLabel";
            // 
            // createdTextBox
            // 
            this.createdTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.createdTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.createdTextBox, "createdTextBox");
            this.createdTextBox.Name = "createdTextBox";
            this.createdTextBox.ReadOnly = true;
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
            // addGranteeButton
            // 
            resources.ApplyResources(this.addGranteeButton, "addGranteeButton");
            this.addGranteeButton.Name = "addGranteeButton";
            this.addGranteeButton.UseVisualStyleBackColor = true;
            this.addGranteeButton.Click += new System.EventHandler(this.addGranteeButton_Click);
            // 
            // requesterPaysDescLabel
            // 
            this.requesterPaysDescLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.requesterPaysDescLabel, "requesterPaysDescLabel");
            this.requesterPaysDescLabel.Name = "requesterPaysDescLabel";
            // 
            // versioningDescLabel
            // 
            this.versioningDescLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.versioningDescLabel, "versioningDescLabel");
            this.versioningDescLabel.Name = "versioningDescLabel";
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.securityTabPage);
            this.tabControl.Controls.Add(this.taggingTabPage);
            this.tabControl.Controls.Add(this.loggingTabPage);
            this.tabControl.Controls.Add(this.websiteTabPage);
            this.tabControl.Controls.Add(this.advancedTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.locationTextBox);
            this.generalTabPage.Controls.Add(locationLabel);
            this.generalTabPage.Controls.Add(this.createdTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(this.signaturesButton);
            this.generalTabPage.Controls.Add(this.advancedButton);
            this.generalTabPage.Controls.Add(createdLabel);
            this.generalTabPage.Controls.Add(sizeLabel);
            this.generalTabPage.Controls.Add(urlLabel);
            this.generalTabPage.Controls.Add(typeLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // locationTextBox
            // 
            this.locationTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.locationTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.locationTextBox, "locationTextBox");
            this.locationTextBox.Name = "locationTextBox";
            this.locationTextBox.ReadOnly = true;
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
            this.advancedButton.Click += new System.EventHandler(this.headersButton_Click);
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
            this.securityTabPage.Controls.Add(this.permissionsApplyAllCheckBox);
            this.securityTabPage.Controls.Add(this.permissionsDataGridView);
            this.securityTabPage.Controls.Add(permissionsLabel);
            this.securityTabPage.Controls.Add(this.removeGranteeButton);
            this.securityTabPage.Controls.Add(this.addGranteeButton);
            this.securityTabPage.Controls.Add(this.granteesListView);
            resources.ApplyResources(this.securityTabPage, "securityTabPage");
            this.securityTabPage.Name = "securityTabPage";
            this.securityTabPage.UseVisualStyleBackColor = true;
            // 
            // permissionsApplyAllCheckBox
            // 
            resources.ApplyResources(this.permissionsApplyAllCheckBox, "permissionsApplyAllCheckBox");
            this.permissionsApplyAllCheckBox.Name = "permissionsApplyAllCheckBox";
            this.permissionsApplyAllCheckBox.UseVisualStyleBackColor = true;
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
            this.permissionsDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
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
            permissionNameCellStyle.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.permissionNameColumn.DefaultCellStyle = permissionNameCellStyle;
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
            // taggingTabPage
            // 
            this.taggingTabPage.Controls.Add(this.metaDataGridView);
            resources.ApplyResources(this.taggingTabPage, "taggingTabPage");
            this.taggingTabPage.Name = "taggingTabPage";
            this.taggingTabPage.UseVisualStyleBackColor = true;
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
            this.propertyColumn,
            this.valueColumn});
            this.metaDataGridView.MultiSelect = false;
            this.metaDataGridView.Name = "metaDataGridView";
            this.metaDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            metaRowsCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.RowsDefaultCellStyle = metaRowsCellStyle;
            this.metaDataGridView.RowTemplate.Height = 24;
            this.metaDataGridView.RowTemplate.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.metaDataGridView.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.metaDataGridView_CellValueChanged);
            this.metaDataGridView.UserDeletedRow += new System.Windows.Forms.DataGridViewRowEventHandler(this.metaDataGridView_UserDeletedRow);
            // 
            // propertyColumn
            // 
            resources.ApplyResources(this.propertyColumn, "propertyColumn");
            this.propertyColumn.Name = "propertyColumn";
            // 
            // valueColumn
            // 
            resources.ApplyResources(this.valueColumn, "valueColumn");
            this.valueColumn.Name = "valueColumn";
            // 
            // loggingTabPage
            // 
            this.loggingTabPage.Controls.Add(this.logNoteLabel);
            this.loggingTabPage.Controls.Add(this.logBucketComboBox);
            this.loggingTabPage.Controls.Add(this.logPrefixTextBox);
            this.loggingTabPage.Controls.Add(this.logBucketLabel);
            this.loggingTabPage.Controls.Add(this.logPrefixLabel);
            this.loggingTabPage.Controls.Add(this.loggingCheckBox);
            resources.ApplyResources(this.loggingTabPage, "loggingTabPage");
            this.loggingTabPage.Name = "loggingTabPage";
            this.loggingTabPage.UseVisualStyleBackColor = true;
            // 
            // logNoteLabel
            // 
            resources.ApplyResources(this.logNoteLabel, "logNoteLabel");
            this.logNoteLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.logNoteLabel.Name = "logNoteLabel";
            // 
            // logBucketComboBox
            // 
            this.logBucketComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.logBucketComboBox, "logBucketComboBox");
            this.logBucketComboBox.Name = "logBucketComboBox";
            this.logBucketComboBox.SelectedIndexChanged += new System.EventHandler(this.logBucketComboBox_SelectedIndexChanged);
            // 
            // logPrefixTextBox
            // 
            resources.ApplyResources(this.logPrefixTextBox, "logPrefixTextBox");
            this.logPrefixTextBox.Name = "logPrefixTextBox";
            this.logPrefixTextBox.TextChanged += new System.EventHandler(this.logPrefixTextBox_TextChanged);
            // 
            // logBucketLabel
            // 
            resources.ApplyResources(this.logBucketLabel, "logBucketLabel");
            this.logBucketLabel.Name = "logBucketLabel";
            // 
            // logPrefixLabel
            // 
            resources.ApplyResources(this.logPrefixLabel, "logPrefixLabel");
            this.logPrefixLabel.Name = "logPrefixLabel";
            // 
            // loggingCheckBox
            // 
            resources.ApplyResources(this.loggingCheckBox, "loggingCheckBox");
            this.loggingCheckBox.Name = "loggingCheckBox";
            this.loggingCheckBox.UseVisualStyleBackColor = true;
            this.loggingCheckBox.CheckedChanged += new System.EventHandler(this.loggingCheckBox_CheckedChanged);
            // 
            // websiteTabPage
            // 
            this.websiteTabPage.Controls.Add(this.websiteErrorDocTextBox);
            this.websiteTabPage.Controls.Add(this.websiteErrorDocLabel);
            this.websiteTabPage.Controls.Add(this.websiteIndexDocTextBox);
            this.websiteTabPage.Controls.Add(this.websiteIndexDocLabel);
            this.websiteTabPage.Controls.Add(this.websiteCheckBox);
            resources.ApplyResources(this.websiteTabPage, "websiteTabPage");
            this.websiteTabPage.Name = "websiteTabPage";
            this.websiteTabPage.UseVisualStyleBackColor = true;
            // 
            // websiteErrorDocTextBox
            // 
            resources.ApplyResources(this.websiteErrorDocTextBox, "websiteErrorDocTextBox");
            this.websiteErrorDocTextBox.Name = "websiteErrorDocTextBox";
            this.websiteErrorDocTextBox.TextChanged += new System.EventHandler(this.websiteErrorDocTextBox_TextChanged);
            // 
            // websiteErrorDocLabel
            // 
            resources.ApplyResources(this.websiteErrorDocLabel, "websiteErrorDocLabel");
            this.websiteErrorDocLabel.Name = "websiteErrorDocLabel";
            // 
            // websiteIndexDocTextBox
            // 
            resources.ApplyResources(this.websiteIndexDocTextBox, "websiteIndexDocTextBox");
            this.websiteIndexDocTextBox.Name = "websiteIndexDocTextBox";
            this.websiteIndexDocTextBox.TextChanged += new System.EventHandler(this.websiteIndexDocTextBox_TextChanged);
            // 
            // websiteIndexDocLabel
            // 
            resources.ApplyResources(this.websiteIndexDocLabel, "websiteIndexDocLabel");
            this.websiteIndexDocLabel.Name = "websiteIndexDocLabel";
            // 
            // websiteCheckBox
            // 
            resources.ApplyResources(this.websiteCheckBox, "websiteCheckBox");
            this.websiteCheckBox.Name = "websiteCheckBox";
            this.websiteCheckBox.UseVisualStyleBackColor = true;
            this.websiteCheckBox.CheckedChanged += new System.EventHandler(this.websiteCheckBox_CheckedChanged);
            // 
            // advancedTabPage
            // 
            this.advancedTabPage.Controls.Add(this.versioningDescLabel);
            this.advancedTabPage.Controls.Add(this.versioningCheckBox);
            this.advancedTabPage.Controls.Add(this.requesterPaysDescLabel);
            this.advancedTabPage.Controls.Add(this.requesterPaysCheckBox);
            resources.ApplyResources(this.advancedTabPage, "advancedTabPage");
            this.advancedTabPage.Name = "advancedTabPage";
            this.advancedTabPage.UseVisualStyleBackColor = true;
            // 
            // versioningCheckBox
            // 
            resources.ApplyResources(this.versioningCheckBox, "versioningCheckBox");
            this.versioningCheckBox.Name = "versioningCheckBox";
            this.versioningCheckBox.UseVisualStyleBackColor = true;
            this.versioningCheckBox.CheckedChanged += new System.EventHandler(this.versioningCheckBox_CheckedChanged);
            // 
            // requesterPaysCheckBox
            // 
            resources.ApplyResources(this.requesterPaysCheckBox, "requesterPaysCheckBox");
            this.requesterPaysCheckBox.Name = "requesterPaysCheckBox";
            this.requesterPaysCheckBox.UseVisualStyleBackColor = true;
            this.requesterPaysCheckBox.CheckedChanged += new System.EventHandler(this.requesterPaysCheckBox_CheckedChanged);
            // 
            // applyButton
            // 
            resources.ApplyResources(this.applyButton, "applyButton");
            this.applyButton.Name = "applyButton";
            this.applyButton.UseVisualStyleBackColor = true;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // BucketPropertiesForm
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
            this.Name = "BucketPropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.PropertiesForm_KeyDown);
            this.tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.securityTabPage.ResumeLayout(false);
            this.securityTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).EndInit();
            this.taggingTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
            this.loggingTabPage.ResumeLayout(false);
            this.loggingTabPage.PerformLayout();
            this.websiteTabPage.ResumeLayout(false);
            this.websiteTabPage.PerformLayout();
            this.advancedTabPage.ResumeLayout(false);
            this.advancedTabPage.PerformLayout();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TabPage taggingTabPage;
        private System.Windows.Forms.Button applyButton;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.DataGridView metaDataGridView;
        private System.Windows.Forms.Button advancedButton;
        private System.Windows.Forms.Button signaturesButton;
        private System.Windows.Forms.TabPage loggingTabPage;
        private System.Windows.Forms.Label logPrefixLabel;
        private System.Windows.Forms.CheckBox loggingCheckBox;
        private System.Windows.Forms.Label logBucketLabel;
        private System.Windows.Forms.ComboBox logBucketComboBox;
        private System.Windows.Forms.TextBox logPrefixTextBox;
        private System.Windows.Forms.Label logNoteLabel;
        private System.Windows.Forms.TabPage advancedTabPage;
        private System.Windows.Forms.CheckBox requesterPaysCheckBox;
        private System.Windows.Forms.CheckBox versioningCheckBox;
        private System.Windows.Forms.Label requesterPaysDescLabel;
        private System.Windows.Forms.Label versioningDescLabel;
        private System.Windows.Forms.TabPage websiteTabPage;
        private System.Windows.Forms.CheckBox websiteCheckBox;
        private System.Windows.Forms.TextBox websiteIndexDocTextBox;
        private System.Windows.Forms.Label websiteIndexDocLabel;
        private System.Windows.Forms.TextBox websiteErrorDocTextBox;
        private System.Windows.Forms.Label websiteErrorDocLabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn propertyColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn valueColumn;
        private System.Windows.Forms.TabPage securityTabPage;
        private System.Windows.Forms.ListView granteesListView;
        private System.Windows.Forms.DataGridView permissionsDataGridView;
        private System.Windows.Forms.Button removeGranteeButton;
        private System.Windows.Forms.Button addGranteeButton;
        private System.Windows.Forms.DataGridViewTextBoxColumn permissionNameColumn;
        private System.Windows.Forms.DataGridViewCheckBoxColumn permissionEnabledColumn;
        private System.Windows.Forms.CheckBox permissionsApplyAllCheckBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox createdTextBox;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox locationTextBox;
    }
}
