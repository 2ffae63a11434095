namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    partial class MountItemPropertiesForm
    {
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MountItemPropertiesForm));
            this.generalTabPage = new System.Windows.Forms.TabPage();
            this.typeTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            this.modifiedTextBox = new System.Windows.Forms.TextBox();
            this.storedSizeTextBox = new System.Windows.Forms.TextBox();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label typeDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label urlDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label sizeDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label modifiedDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label sizeCompressedDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.TabControl tabControl = new System.Windows.Forms.TabControl();
            tabControl.SuspendLayout();
            this.generalTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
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
            // sizeCompressedDescLabel
            // 
            resources.ApplyResources(sizeCompressedDescLabel, "sizeCompressedDescLabel");
            sizeCompressedDescLabel.Name = "sizeCompressedDescLabel";
            // 
            // tabControl
            // 
            resources.ApplyResources(tabControl, "tabControl");
            tabControl.Controls.Add(this.generalTabPage);
            tabControl.Name = "tabControl";
            tabControl.SelectedIndex = 0;
            // 
            // generalTabPage
            // 
            this.generalTabPage.Controls.Add(this.typeTextBox);
            this.generalTabPage.Controls.Add(this.sizeTextBox);
            this.generalTabPage.Controls.Add(this.modifiedTextBox);
            this.generalTabPage.Controls.Add(this.storedSizeTextBox);
            this.generalTabPage.Controls.Add(this.urlTextBox);
            this.generalTabPage.Controls.Add(sizeCompressedDescLabel);
            this.generalTabPage.Controls.Add(modifiedDescLabel);
            this.generalTabPage.Controls.Add(sizeDescLabel);
            this.generalTabPage.Controls.Add(urlDescLabel);
            this.generalTabPage.Controls.Add(typeDescLabel);
            this.generalTabPage.Controls.Add(this.nameTextBox);
            this.generalTabPage.Controls.Add(this.pictureBox);
            resources.ApplyResources(this.generalTabPage, "generalTabPage");
            this.generalTabPage.Name = "generalTabPage";
            this.generalTabPage.UseVisualStyleBackColor = true;
            // 
            // typeTextBox
            // 
            this.typeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.typeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.typeTextBox, "typeTextBox");
            this.typeTextBox.Name = "typeTextBox";
            this.typeTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // modifiedTextBox
            // 
            this.modifiedTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.modifiedTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.modifiedTextBox, "modifiedTextBox");
            this.modifiedTextBox.Name = "modifiedTextBox";
            this.modifiedTextBox.ReadOnly = true;
            // 
            // storedSizeTextBox
            // 
            this.storedSizeTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.storedSizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.storedSizeTextBox, "storedSizeTextBox");
            this.storedSizeTextBox.Name = "storedSizeTextBox";
            this.storedSizeTextBox.ReadOnly = true;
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
            // MountItemPropertiesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(tabControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "MountItemPropertiesForm";
            this.ShowIcon = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MountItemPropertiesForm_FormClosed);
            this.Load += new System.EventHandler(this.PropertiesForm_Load);
            this.Shown += new System.EventHandler(this.MountItemPropertiesForm_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MountItemPropertiesForm_KeyDown);
            tabControl.ResumeLayout(false);
            this.generalTabPage.ResumeLayout(false);
            this.generalTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.TabPage generalTabPage;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.TextBox sizeTextBox;
        private System.Windows.Forms.TextBox storedSizeTextBox;
        private System.Windows.Forms.TextBox modifiedTextBox;
        private System.Windows.Forms.TextBox typeTextBox;
        private System.Windows.Forms.TextBox urlTextBox;
    }
}
