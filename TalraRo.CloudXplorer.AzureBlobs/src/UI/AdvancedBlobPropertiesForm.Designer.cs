namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    sealed partial class AdvancedBlobPropertiesForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox cacheControlTextBox;
        private System.Windows.Forms.TextBox contentLanguageTextBox;
        private System.Windows.Forms.TextBox contentEncodingTextBox;
        private System.Windows.Forms.TextBox contentTypeTextBox;
        private System.Windows.Forms.TextBox contentDispositionTextBox;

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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedBlobPropertiesForm));
            cacheControlTextBox = new System.Windows.Forms.TextBox();
            contentLanguageTextBox = new System.Windows.Forms.TextBox();
            contentEncodingTextBox = new System.Windows.Forms.TextBox();
            contentTypeTextBox = new System.Windows.Forms.TextBox();
            contentDispositionTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Label contentTypeDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label contentEncodingDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label contentLanguageDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label cacheControlDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button okButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label contentDispositionDescLabel = new System.Windows.Forms.Label();
            SuspendLayout();
            // 
            // cacheControlTextBox
            // 
            resources.ApplyResources(cacheControlTextBox, "cacheControlTextBox");
            cacheControlTextBox.Name = "cacheControlTextBox";
            cacheControlTextBox.TextChanged += new System.EventHandler(cacheControlTextBox_TextChanged);
            // 
            // contentLanguageTextBox
            // 
            resources.ApplyResources(contentLanguageTextBox, "contentLanguageTextBox");
            contentLanguageTextBox.Name = "contentLanguageTextBox";
            contentLanguageTextBox.TextChanged += new System.EventHandler(contentLanguageTextBox_TextChanged);
            // 
            // contentEncodingTextBox
            // 
            resources.ApplyResources(contentEncodingTextBox, "contentEncodingTextBox");
            contentEncodingTextBox.Name = "contentEncodingTextBox";
            contentEncodingTextBox.TextChanged += new System.EventHandler(contentEncodingTextBox_TextChanged);
            // 
            // contentTypeTextBox
            // 
            resources.ApplyResources(contentTypeTextBox, "contentTypeTextBox");
            contentTypeTextBox.Name = "contentTypeTextBox";
            contentTypeTextBox.TextChanged += new System.EventHandler(contentTypeTextBox_TextChanged);
            // 
            // contentDispositionTextBox
            // 
            resources.ApplyResources(contentDispositionTextBox, "contentDispositionTextBox");
            contentDispositionTextBox.Name = "contentDispositionTextBox";
            contentDispositionTextBox.TextChanged += new System.EventHandler(contentDispositionTextBox_TextChanged);
            // 
            // contentTypeDescLabel
            // 
            resources.ApplyResources(contentTypeDescLabel, "contentTypeDescLabel");
            contentTypeDescLabel.Name = "contentTypeDescLabel";
            // 
            // contentEncodingDescLabel
            // 
            resources.ApplyResources(contentEncodingDescLabel, "contentEncodingDescLabel");
            contentEncodingDescLabel.Name = "contentEncodingDescLabel";
            // 
            // contentLanguageDescLabel
            // 
            resources.ApplyResources(contentLanguageDescLabel, "contentLanguageDescLabel");
            contentLanguageDescLabel.Name = "contentLanguageDescLabel";
            // 
            // cacheControlDescLabel
            // 
            resources.ApplyResources(cacheControlDescLabel, "cacheControlDescLabel");
            cacheControlDescLabel.Name = "cacheControlDescLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(okButton, "okButton");
            okButton.Name = "okButton";
            okButton.UseVisualStyleBackColor = true;
            okButton.Click += new System.EventHandler(okButton_Click);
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
            // AdvancedBlobPropertiesForm
            // 
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            CancelButton = cancelButton;
            Controls.Add(contentDispositionTextBox);
            Controls.Add(contentDispositionDescLabel);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(cacheControlTextBox);
            Controls.Add(contentLanguageTextBox);
            Controls.Add(contentEncodingTextBox);
            Controls.Add(contentTypeTextBox);
            Controls.Add(contentTypeDescLabel);
            Controls.Add(contentEncodingDescLabel);
            Controls.Add(contentLanguageDescLabel);
            Controls.Add(cacheControlDescLabel);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AdvancedBlobPropertiesForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            Load += new System.EventHandler(BlobPropertiesForm_Load);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
