namespace TalraRo.CloudXplorer.AzureFiles.UI
{
  partial class FolderPropertiesForm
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
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderPropertiesForm));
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
      System.Windows.Forms.Label eTagLabel;
      System.Windows.Forms.Label modifiedLabel;
      System.Windows.Forms.DataGridViewCellStyle rowsCellStyle = new System.Windows.Forms.DataGridViewCellStyle();
      this.defaultAttrContentDispositionTextBox = new System.Windows.Forms.TextBox();
      this.defaultAttrCacheControlTextBox = new System.Windows.Forms.TextBox();
      this.defaultAttrContentLanguageTextBox = new System.Windows.Forms.TextBox();
      this.defaultAttrContentEncodingTextBox = new System.Windows.Forms.TextBox();
      this.defaultAttrContentTypeTextBox = new System.Windows.Forms.TextBox();
      this.tabControl = new System.Windows.Forms.TabControl();
      this.generalTabPage = new System.Windows.Forms.TabPage();
      this.etagTextBox = new System.Windows.Forms.TextBox();
      this.modifiedTextBox = new System.Windows.Forms.TextBox();
      this.sizeTextBox = new System.Windows.Forms.TextBox();
      this.typeTextBox = new System.Windows.Forms.TextBox();
      this.urlTextBox = new System.Windows.Forms.TextBox();
      this.advancedButton = new System.Windows.Forms.Button();
      this.nameTextBox = new System.Windows.Forms.TextBox();
      this.pictureBox = new System.Windows.Forms.PictureBox();
      this.metaDataTabPage = new System.Windows.Forms.TabPage();
      this.metaDataGridView = new System.Windows.Forms.DataGridView();
      this.Property = new System.Windows.Forms.DataGridViewTextBoxColumn();
      this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
      eTagLabel = new System.Windows.Forms.Label();
      modifiedLabel = new System.Windows.Forms.Label();
      defaultAttrsGroupBox.SuspendLayout();
      this.tabControl.SuspendLayout();
      this.generalTabPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
      this.metaDataTabPage.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).BeginInit();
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
      // eTagLabel
      // 
      resources.ApplyResources(eTagLabel, "eTagLabel");
      eTagLabel.Name = "eTagLabel";
      // 
      // modifiedLabel
      // 
      resources.ApplyResources(modifiedLabel, "modifiedLabel");
      modifiedLabel.Name = "modifiedLabel";
      // 
      // tabControl
      // 
      resources.ApplyResources(this.tabControl, "tabControl");
      this.tabControl.Controls.Add(this.generalTabPage);
      this.tabControl.Controls.Add(this.metaDataTabPage);
      this.tabControl.Controls.Add(this.defaultAttrsTabPage);
      this.tabControl.Name = "tabControl";
      this.tabControl.SelectedIndex = 0;
      this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
      // 
      // generalTabPage
      // 
      this.generalTabPage.Controls.Add(this.etagTextBox);
      this.generalTabPage.Controls.Add(this.modifiedTextBox);
      this.generalTabPage.Controls.Add(eTagLabel);
      this.generalTabPage.Controls.Add(modifiedLabel);
      this.generalTabPage.Controls.Add(this.sizeTextBox);
      this.generalTabPage.Controls.Add(this.typeTextBox);
      this.generalTabPage.Controls.Add(this.urlTextBox);
      this.generalTabPage.Controls.Add(this.advancedButton);
      this.generalTabPage.Controls.Add(sizeLabel);
      this.generalTabPage.Controls.Add(urlLabel);
      this.generalTabPage.Controls.Add(typeLabel);
      this.generalTabPage.Controls.Add(this.nameTextBox);
      this.generalTabPage.Controls.Add(this.pictureBox);
      resources.ApplyResources(this.generalTabPage, "generalTabPage");
      this.generalTabPage.Name = "generalTabPage";
      this.generalTabPage.UseVisualStyleBackColor = true;
      // 
      // etagTextBox
      // 
      this.etagTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.etagTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.etagTextBox, "etagTextBox");
      this.etagTextBox.Name = "etagTextBox";
      this.etagTextBox.ReadOnly = true;
      // 
      // modifiedTextBox
      // 
      this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
      this.modifiedTextBox.Name = "modifiedTextBox";
      this.modifiedTextBox.ReadOnly = true;
      // 
      // sizeTextBox
      // 
      this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
      this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
      this.sizeTextBox.Name = "sizeTextBox";
      this.sizeTextBox.ReadOnly = true;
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
      // advancedButton
      // 
      resources.ApplyResources(this.advancedButton, "advancedButton");
      this.advancedButton.Name = "advancedButton";
      this.advancedButton.UseVisualStyleBackColor = true;
      this.advancedButton.Click += new System.EventHandler(this.advancedButton_Click);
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
      rowsCellStyle.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
      this.metaDataGridView.RowsDefaultCellStyle = rowsCellStyle;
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
      this.metaDataTabPage.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.metaDataGridView)).EndInit();
      this.defaultAttrsTabPage.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    private System.Windows.Forms.TabPage generalTabPage;
    private System.Windows.Forms.Button applyButton;
    private System.Windows.Forms.TextBox nameTextBox;
    private System.Windows.Forms.TabControl tabControl;
    private System.Windows.Forms.PictureBox pictureBox;
    private System.Windows.Forms.Button advancedButton;
    private System.Windows.Forms.TextBox urlTextBox;
    private System.Windows.Forms.TabPage defaultAttrsTabPage;
    private System.Windows.Forms.TextBox defaultAttrCacheControlTextBox;
    private System.Windows.Forms.TextBox defaultAttrContentLanguageTextBox;
    private System.Windows.Forms.TextBox defaultAttrContentEncodingTextBox;
    private System.Windows.Forms.TextBox defaultAttrContentTypeTextBox;
    private System.Windows.Forms.TextBox sizeTextBox;
    private System.Windows.Forms.TextBox typeTextBox;
    private System.Windows.Forms.TextBox defaultAttrContentDispositionTextBox;
    private System.Windows.Forms.TextBox etagTextBox;
    private System.Windows.Forms.TextBox modifiedTextBox;
    private System.Windows.Forms.TabPage metaDataTabPage;
    private System.Windows.Forms.DataGridView metaDataGridView;
    private System.Windows.Forms.DataGridViewTextBoxColumn Property;
    private System.Windows.Forms.DataGridViewTextBoxColumn Value;
  }
}
