namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    partial class AdvancedBlobPropertiesForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TextBox cacheControlTextBox;
        private System.Windows.Forms.TextBox contentLanguageTextBox;
        private System.Windows.Forms.TextBox contentEncodingTextBox;
        private System.Windows.Forms.TextBox contentTypeTextBox;
        private System.Windows.Forms.BindingSource bindingSource;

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
            System.Windows.Forms.Label contentLanguageDescLabel;
            System.Windows.Forms.Label contentEncodingDescLabel;
            System.Windows.Forms.Label cacheControlDescLabel;
            System.Windows.Forms.Label contentTypeDescLabel;
            System.Windows.Forms.Button okButton;
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdvancedBlobPropertiesForm));
            this.cacheControlTextBox = new System.Windows.Forms.TextBox();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.contentLanguageTextBox = new System.Windows.Forms.TextBox();
            this.contentEncodingTextBox = new System.Windows.Forms.TextBox();
            this.contentTypeTextBox = new System.Windows.Forms.TextBox();
            contentLanguageDescLabel = new System.Windows.Forms.Label();
            contentEncodingDescLabel = new System.Windows.Forms.Label();
            cacheControlDescLabel = new System.Windows.Forms.Label();
            contentTypeDescLabel = new System.Windows.Forms.Label();
            okButton = new System.Windows.Forms.Button();
            cancelButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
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
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // cacheControlTextBox
            // 
            this.cacheControlTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "CacheControl", true));
            resources.ApplyResources(this.cacheControlTextBox, "cacheControlTextBox");
            this.cacheControlTextBox.Name = "cacheControlTextBox";
            this.cacheControlTextBox.TextChanged += new System.EventHandler(this.cacheControlTextBox_TextChanged);
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(TalraRo.CloudXplorer.WindowsAzure.UI.AdvancedBlobPropertiesModel);
            // 
            // contentLanguageTextBox
            // 
            this.contentLanguageTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ContentLanguage", true));
            resources.ApplyResources(this.contentLanguageTextBox, "contentLanguageTextBox");
            this.contentLanguageTextBox.Name = "contentLanguageTextBox";
            this.contentLanguageTextBox.TextChanged += new System.EventHandler(this.contentLanguageTextBox_TextChanged);
            // 
            // contentEncodingTextBox
            // 
            this.contentEncodingTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ContentEncoding", true));
            resources.ApplyResources(this.contentEncodingTextBox, "contentEncodingTextBox");
            this.contentEncodingTextBox.Name = "contentEncodingTextBox";
            this.contentEncodingTextBox.TextChanged += new System.EventHandler(this.contentEncodingTextBox_TextChanged);
            // 
            // contentTypeTextBox
            // 
            this.contentTypeTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "ContentType", true));
            resources.ApplyResources(this.contentTypeTextBox, "contentTypeTextBox");
            this.contentTypeTextBox.Name = "contentTypeTextBox";
            this.contentTypeTextBox.TextChanged += new System.EventHandler(this.contentTypeTextBox_TextChanged);
            // 
            // AdvancedBlobPropertiesForm
            // 
            this.AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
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
            this.Name = "AdvancedBlobPropertiesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.BlobPropertiesForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
