namespace TalraRo.AzureXplorer.UI
{
    partial class CertificateTypeEditorForm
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
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CertificateTypeEditorForm));
            this.browseStoreButton = new System.Windows.Forms.Button();
            this.certThumbprintTextBox = new System.Windows.Forms.TextBox();
            this.certStoreNameComboBox = new System.Windows.Forms.ComboBox();
            this.certStoreLocationComboBox = new System.Windows.Forms.ComboBox();
            this.okButton = new System.Windows.Forms.Button();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.certFileTabPage = new System.Windows.Forms.TabPage();
            this.certPathTextBox = new System.Windows.Forms.TextBox();
            cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            System.Windows.Forms.TabPage certStoreTabPage = new System.Windows.Forms.TabPage();
            System.Windows.Forms.Label certThumbprintLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label certStoreNameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label certStoreLocationLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label certPathLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button browseButton = new System.Windows.Forms.Button();
            certStoreTabPage.SuspendLayout();
            this.tabControl.SuspendLayout();
            this.certFileTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // certStoreTabPage
            // 
            certStoreTabPage.Controls.Add(certThumbprintLabel);
            certStoreTabPage.Controls.Add(this.browseStoreButton);
            certStoreTabPage.Controls.Add(this.certThumbprintTextBox);
            certStoreTabPage.Controls.Add(this.certStoreNameComboBox);
            certStoreTabPage.Controls.Add(certStoreNameLabel);
            certStoreTabPage.Controls.Add(this.certStoreLocationComboBox);
            certStoreTabPage.Controls.Add(certStoreLocationLabel);
            resources.ApplyResources(certStoreTabPage, "certStoreTabPage");
            certStoreTabPage.Name = "certStoreTabPage";
            certStoreTabPage.UseVisualStyleBackColor = true;
            // 
            // certThumbprintLabel
            // 
            resources.ApplyResources(certThumbprintLabel, "certThumbprintLabel");
            certThumbprintLabel.Name = "certThumbprintLabel";
            // 
            // browseStoreButton
            // 
            resources.ApplyResources(this.browseStoreButton, "browseStoreButton");
            this.browseStoreButton.Name = "browseStoreButton";
            this.browseStoreButton.UseVisualStyleBackColor = true;
            this.browseStoreButton.Click += new System.EventHandler(this.browseStoreButton_Click);
            // 
            // certThumbprintTextBox
            // 
            resources.ApplyResources(this.certThumbprintTextBox, "certThumbprintTextBox");
            this.certThumbprintTextBox.Name = "certThumbprintTextBox";
            this.certThumbprintTextBox.TextChanged += new System.EventHandler(this.certThumbprintTextBox_TextChanged);
            // 
            // certStoreNameComboBox
            // 
            this.certStoreNameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.certStoreNameComboBox.FormattingEnabled = true;
            this.certStoreNameComboBox.Items.AddRange(new object[] {
            resources.GetString("certStoreNameComboBox.Items"),
            resources.GetString("certStoreNameComboBox.Items1"),
            resources.GetString("certStoreNameComboBox.Items2"),
            resources.GetString("certStoreNameComboBox.Items3"),
            resources.GetString("certStoreNameComboBox.Items4"),
            resources.GetString("certStoreNameComboBox.Items5"),
            resources.GetString("certStoreNameComboBox.Items6"),
            resources.GetString("certStoreNameComboBox.Items7")});
            resources.ApplyResources(this.certStoreNameComboBox, "certStoreNameComboBox");
            this.certStoreNameComboBox.Name = "certStoreNameComboBox";
            this.certStoreNameComboBox.SelectedIndexChanged += new System.EventHandler(this.certStoreNameComboBox_SelectedIndexChanged);
            // 
            // certStoreNameLabel
            // 
            resources.ApplyResources(certStoreNameLabel, "certStoreNameLabel");
            certStoreNameLabel.Name = "certStoreNameLabel";
            // 
            // certStoreLocationComboBox
            // 
            this.certStoreLocationComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.certStoreLocationComboBox.FormattingEnabled = true;
            this.certStoreLocationComboBox.Items.AddRange(new object[] {
            resources.GetString("certStoreLocationComboBox.Items"),
            resources.GetString("certStoreLocationComboBox.Items1")});
            resources.ApplyResources(this.certStoreLocationComboBox, "certStoreLocationComboBox");
            this.certStoreLocationComboBox.Name = "certStoreLocationComboBox";
            this.certStoreLocationComboBox.SelectedIndexChanged += new System.EventHandler(this.certStoreLocationComboBox_SelectedIndexChanged);
            // 
            // certStoreLocationLabel
            // 
            resources.ApplyResources(certStoreLocationLabel, "certStoreLocationLabel");
            certStoreLocationLabel.Name = "certStoreLocationLabel";
            // 
            // certPathLabel
            // 
            resources.ApplyResources(certPathLabel, "certPathLabel");
            certPathLabel.Name = "certPathLabel";
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            browseButton.Name = "browseButton";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "cer";
            resources.ApplyResources(this.openFileDialog, "openFileDialog");
            this.openFileDialog.SupportMultiDottedExtensions = true;
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.certFileTabPage);
            this.tabControl.Controls.Add(certStoreTabPage);
            resources.ApplyResources(this.tabControl, "tabControl");
            this.tabControl.Name = "tabControl";
            this.tabControl.SelectedIndex = 0;
            this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
            // 
            // certFileTabPage
            // 
            this.certFileTabPage.Controls.Add(certPathLabel);
            this.certFileTabPage.Controls.Add(browseButton);
            this.certFileTabPage.Controls.Add(this.certPathTextBox);
            resources.ApplyResources(this.certFileTabPage, "certFileTabPage");
            this.certFileTabPage.Name = "certFileTabPage";
            this.certFileTabPage.UseVisualStyleBackColor = true;
            // 
            // certPathTextBox
            // 
            this.certPathTextBox.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.SuggestAppend;
            this.certPathTextBox.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.FileSystem;
            resources.ApplyResources(this.certPathTextBox, "certPathTextBox");
            this.certPathTextBox.Name = "certPathTextBox";
            this.certPathTextBox.TextChanged += new System.EventHandler(this.certPathTextBox_TextChanged);
            // 
            // CertificateTypeEditorForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.tabControl);
            this.Controls.Add(label);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CertificateTypeEditorForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CertificateTypeEditorForm_Load);
            certStoreTabPage.ResumeLayout(false);
            certStoreTabPage.PerformLayout();
            this.tabControl.ResumeLayout(false);
            this.certFileTabPage.ResumeLayout(false);
            this.certFileTabPage.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.TabPage certFileTabPage;
        private System.Windows.Forms.TextBox certPathTextBox;
        private System.Windows.Forms.TextBox certThumbprintTextBox;
        private System.Windows.Forms.ComboBox certStoreNameComboBox;
        private System.Windows.Forms.ComboBox certStoreLocationComboBox;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.Button browseStoreButton;
    }
}
