namespace TalraRo.CloudXplorer.AzureFiles.UI {
    partial class AdvancedFilePropertiesForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedFilePropertiesForm));
            this.cacheControlTextBox = new System.Windows.Forms.TextBox();
            this.contentLanguageTextBox = new System.Windows.Forms.TextBox();
            this.contentEncodingTextBox = new System.Windows.Forms.TextBox();
            this.contentTypeTextBox = new System.Windows.Forms.TextBox();
            this.contentDispositionTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label contentLanguageDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label contentEncodingDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label cacheControlDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label contentTypeDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label contentDispositionDescLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // contentLanguageDescLabel
            // 
            resources.ApplyResources(contentLanguageDescLabel, "contentLanguageDescLabel");
            contentLanguageDescLabel.Name = "contentLanguageDescLabel";
            // 
            // contentEncodingDescLabel
            // 
            resources.ApplyResources(contentEncodingDescLabel, "contentEncodingDescLabel");
            contentEncodingDescLabel.Name = "contentEncodingDescLabel";
            // 
            // cacheControlDescLabel
            // 
            resources.ApplyResources(cacheControlDescLabel, "cacheControlDescLabel");
            cacheControlDescLabel.Name = "cacheControlDescLabel";
            // 
            // contentTypeDescLabel
            // 
            resources.ApplyResources(contentTypeDescLabel, "contentTypeDescLabel");
            contentTypeDescLabel.Name = "contentTypeDescLabel";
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
            // 
            // contentDispositionDescLabel
            // 
            resources.ApplyResources(contentDispositionDescLabel, "contentDispositionDescLabel");
            contentDispositionDescLabel.Name = "contentDispositionDescLabel";
            // 
            // cacheControlTextBox
            // 
            resources.ApplyResources(this.cacheControlTextBox, "cacheControlTextBox");
            this.cacheControlTextBox.Name = "cacheControlTextBox";
            this.cacheControlTextBox.TextChanged += new System.EventHandler(this.cacheControlTextBox_TextChanged);
            // 
            // contentLanguageTextBox
            // 
            resources.ApplyResources(this.contentLanguageTextBox, "contentLanguageTextBox");
            this.contentLanguageTextBox.Name = "contentLanguageTextBox";
            this.contentLanguageTextBox.TextChanged += new System.EventHandler(this.contentLanguageTextBox_TextChanged);
            // 
            // contentEncodingTextBox
            // 
            resources.ApplyResources(this.contentEncodingTextBox, "contentEncodingTextBox");
            this.contentEncodingTextBox.Name = "contentEncodingTextBox";
            this.contentEncodingTextBox.TextChanged += new System.EventHandler(this.contentEncodingTextBox_TextChanged);
            // 
            // contentTypeTextBox
            // 
            resources.ApplyResources(this.contentTypeTextBox, "contentTypeTextBox");
            this.contentTypeTextBox.Name = "contentTypeTextBox";
            this.contentTypeTextBox.TextChanged += new System.EventHandler(this.contentTypeTextBox_TextChanged);
            // 
            // contentDispositionTextBox
            // 
            resources.ApplyResources(this.contentDispositionTextBox, "contentDispositionTextBox");
            this.contentDispositionTextBox.Name = "contentDispositionTextBox";
            this.contentDispositionTextBox.TextChanged += new System.EventHandler(this.contentDispositionTextBox_TextChanged);
            // 
            // AdvancedFilePropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.contentDispositionTextBox);
            this.Controls.Add(contentDispositionDescLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(okButton);
            this.Controls.Add(this.cacheControlTextBox);
            this.Controls.Add(this.contentLanguageTextBox);
            this.Controls.Add(this.contentEncodingTextBox);
            this.Controls.Add(this.contentTypeTextBox);
            this.Controls.Add(contentLanguageDescLabel);
            this.Controls.Add(contentEncodingDescLabel);
            this.Controls.Add(cacheControlDescLabel);
            this.Controls.Add(contentTypeDescLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AdvancedFilePropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.BlobPropertiesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox cacheControlTextBox;
        private System.Windows.Forms.TextBox contentLanguageTextBox;
        private System.Windows.Forms.TextBox contentEncodingTextBox;
        private System.Windows.Forms.TextBox contentTypeTextBox;
        private System.Windows.Forms.TextBox contentDispositionTextBox;
    }
}
