using System.ComponentModel;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    partial class BucketPropertiesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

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
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(BucketPropertiesForm));
            var okButton = new System.Windows.Forms.Button();
            var cancelButton = new System.Windows.Forms.Button();
            var typeLabel = new System.Windows.Forms.Label();
            var urlLabel = new System.Windows.Forms.Label();
            var sizeLabel = new System.Windows.Forms.Label();
            var createdLabel = new System.Windows.Forms.Label();
            var permissionsLabel = new System.Windows.Forms.Label();
            var imageList = new System.Windows.Forms.ImageList();
            var granteeColumnHeader = new System.Windows.Forms.ColumnHeader();
            var storageClassLabel = new System.Windows.Forms.Label();
            var versioningDescLabel = new System.Windows.Forms.Label();
            this.createdTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.storageClassTextBox = new System.Windows.Forms.TextBox();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.addGranteeButton = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.generalTabPage = new System.Windows.Forms.TabPage();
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
            this.advancedTabPage = new System.Windows.Forms.TabPage();
            this.versioningCheckBox = new System.Windows.Forms.CheckBox();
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
            this.applyButton = new System.Windows.Forms.Button();
            this.tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.securityTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.permissionsDataGridView)).BeginInit();
            this.advancedTabPage.SuspendLayout();
            this.websiteTabPage.SuspendLayout();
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
            // storageClassLabel
            // 
            resources.ApplyResources(storageClassLabel, "storageClassLabel");
            storageClassLabel.Name = "storageClassLabel";
            // 
            // versioningDescLabel
            // 
            versioningDescLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(versioningDescLabel, "versioningDescLabel");
            versioningDescLabel.Name = "versioningDescLabel";
            // 
            // createdTextBox
            // 
            this.createdTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.createdTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.createdTextBox, "createdTextBox");
            this.createdTextBox.Name = "createdTextBox";
            this.createdTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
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
            // storageClassTextBox
            // 
            this.storageClassTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.storageClassTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.storageClassTextBox, "storageClassTextBox");
            this.storageClassTextBox.Name = "storageClassTextBox";
            this.storageClassTextBox.ReadOnly = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // addGranteeButton
            // 
            resources.ApplyResources(this.addGranteeButton, "addGranteeButton");
            this.addGranteeButton.Name = "addGranteeButton";
            this.addGranteeButton.UseVisualStyleBackColor = true;
            this.addGranteeButton.Click += new System.EventHandler(this.addGranteeButton_Click);
            // 
            // tabControl
            // 
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Controls.Add(this.generalTabPage);
            this.tabControl.Controls.Add(this.securityTabPage);
            this.tabControl.Controls.Add(this.advancedTabPage);
            this.tabControl.Controls.Add(this.websiteTabPage);
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.storageClassTextBox);
            this.generalTabPage.Controls.Add(storageClassLabel);
            this.generalTabPage.Controls.Add(this.createdTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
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
            var dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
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
            // advancedTabPage
            // 
            this.advancedTabPage.Controls.Add(versioningDescLabel);
            this.advancedTabPage.Controls.Add(this.versioningCheckBox);
            this.advancedTabPage.Controls.Add(this.logNoteLabel);
            this.advancedTabPage.Controls.Add(this.logBucketComboBox);
            this.advancedTabPage.Controls.Add(this.logPrefixTextBox);
            this.advancedTabPage.Controls.Add(this.logBucketLabel);
            this.advancedTabPage.Controls.Add(this.logPrefixLabel);
            this.advancedTabPage.Controls.Add(this.loggingCheckBox);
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
            this.advancedTabPage.ResumeLayout(false);
            this.advancedTabPage.PerformLayout();
            this.websiteTabPage.ResumeLayout(false);
            this.websiteTabPage.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private TabPage generalTabPage;
        private Button applyButton;
        private TextBox nameTextBox;
        private TabControl tabControl;
        private PictureBox pictureBox;
        private Button advancedButton;
        private TabPage advancedTabPage;
        private Label logPrefixLabel;
        private CheckBox loggingCheckBox;
        private Label logBucketLabel;
        private ComboBox logBucketComboBox;
        private TextBox logPrefixTextBox;
        private Label logNoteLabel;
        private TabPage websiteTabPage;
        private CheckBox websiteCheckBox;
        private TextBox websiteIndexDocTextBox;
        private Label websiteIndexDocLabel;
        private TextBox websiteErrorDocTextBox;
        private Label websiteErrorDocLabel;
        private TabPage securityTabPage;
        private ListView granteesListView;
        private DataGridView permissionsDataGridView;
        private Button removeGranteeButton;
        private Button addGranteeButton;
        private DataGridViewTextBoxColumn permissionNameColumn;
        private DataGridViewCheckBoxColumn permissionEnabledColumn;
        private CheckBox permissionsApplyAllCheckBox;
        private TextBox sizeTextBox;
        private TextBox typeTextBox;
        private CheckBox versioningCheckBox;
        private TextBox createdTextBox;
        private TextBox urlTextBox;
        private TextBox storageClassTextBox;
    }
}
