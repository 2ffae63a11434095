namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    partial class CreateNewBucketForm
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
            System.Windows.Forms.Label label;
            System.Windows.Forms.Label descLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.PictureBox pictureBox;
            System.Windows.Forms.Label regionLabel;
            System.Windows.Forms.Label storageClassLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewBucketForm));
            this.textBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.regionComboBox = new System.Windows.Forms.ComboBox();
            this.storageClassComboBox = new System.Windows.Forms.ComboBox();
            label = new System.Windows.Forms.Label();
            descLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            pictureBox = new System.Windows.Forms.PictureBox();
            regionLabel = new System.Windows.Forms.Label();
            storageClassLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // pictureBox
            // 
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;
            // 
            // regionLabel
            // 
            resources.ApplyResources(regionLabel, "regionLabel");
            regionLabel.Name = "regionLabel";
            // 
            // storageClassLabel
            // 
            resources.ApplyResources(storageClassLabel, "storageClassLabel");
            storageClassLabel.Name = "storageClassLabel";
            // 
            // textBox
            // 
            resources.ApplyResources(this.textBox, "textBox");
            this.textBox.Name = "textBox";
            this.textBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // regionComboBox
            // 
            this.regionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.regionComboBox.FormattingEnabled = true;
            this.regionComboBox.Items.AddRange(new object[] {
            resources.GetString("regionComboBox.Items"),
            resources.GetString("regionComboBox.Items1"),
            resources.GetString("regionComboBox.Items2")});
            resources.ApplyResources(this.regionComboBox, "regionComboBox");
            this.regionComboBox.Name = "regionComboBox";
            this.regionComboBox.SelectedIndexChanged += new System.EventHandler(this.regionComboBox_SelectedIndexChanged);
            // 
            // storageClassComboBox
            // 
            this.storageClassComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.storageClassComboBox.FormattingEnabled = true;
            this.storageClassComboBox.Items.AddRange(new object[] {
            resources.GetString("storageClassComboBox.Items"),
            resources.GetString("storageClassComboBox.Items1"),
            resources.GetString("storageClassComboBox.Items2"),
            resources.GetString("storageClassComboBox.Items3")});
            resources.ApplyResources(this.storageClassComboBox, "storageClassComboBox");
            this.storageClassComboBox.Name = "storageClassComboBox";
            // 
            // CreateNewBucketForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.storageClassComboBox);
            this.Controls.Add(storageClassLabel);
            this.Controls.Add(this.regionComboBox);
            this.Controls.Add(regionLabel);
            this.Controls.Add(pictureBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(descLabel);
            this.Controls.Add(this.textBox);
            this.Controls.Add(label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewBucketForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateNewBucketForm_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ComboBox regionComboBox;
        private System.Windows.Forms.ComboBox storageClassComboBox;
    }
}
