namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    partial class ShrinkVhdForm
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
            System.Windows.Forms.Label label;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShrinkVhdForm));
            this.okButton = new System.Windows.Forms.Button();
            this.newSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.newSizeComboBox = new System.Windows.Forms.ComboBox();
            this.nameTextBox = new System.Windows.Forms.TextBox();
            this.sizeTextBox = new System.Windows.Forms.TextBox();
            label = new System.Windows.Forms.Label();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label newSizeLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label sizeLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.PictureBox pictureBox = new System.Windows.Forms.PictureBox();
            System.Windows.Forms.Label descLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.newSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // newSizeLabel
            // 
            resources.ApplyResources(newSizeLabel, "newSizeLabel");
            newSizeLabel.Name = "newSizeLabel";
            // 
            // sizeLabel
            // 
            resources.ApplyResources(sizeLabel, "sizeLabel");
            sizeLabel.Name = "sizeLabel";
            // 
            // pictureBox
            // 
            resources.ApplyResources(pictureBox, "pictureBox");
            pictureBox.Name = "pictureBox";
            pictureBox.TabStop = false;
            // 
            // descLabel
            // 
            resources.ApplyResources(descLabel, "descLabel");
            descLabel.Name = "descLabel";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // newSizeNumericUpDown
            // 
            resources.ApplyResources(this.newSizeNumericUpDown, "newSizeNumericUpDown");
            this.newSizeNumericUpDown.Maximum = new decimal(new int[] { 1023, 0, 0, 0 });
            this.newSizeNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.newSizeNumericUpDown.Name = "newSizeNumericUpDown";
            this.newSizeNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            this.newSizeNumericUpDown.ValueChanged += new System.EventHandler(this.newSizeNumericUpDown_ValueChanged);
            // 
            // newSizeComboBox
            // 
            this.newSizeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.newSizeComboBox.FormattingEnabled = true;
            this.newSizeComboBox.Items.AddRange(new object[] {
            resources.GetString("newSizeComboBox.Items"),
            resources.GetString("newSizeComboBox.Items1")});
            resources.ApplyResources(this.newSizeComboBox, "newSizeComboBox");
            this.newSizeComboBox.Name = "newSizeComboBox";
            this.newSizeComboBox.SelectedIndexChanged += new System.EventHandler(this.newSizeComboBox_SelectedIndexChanged);
            // 
            // nameTextBox
            // 
            this.nameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            this.nameTextBox.ReadOnly = true;
            // 
            // sizeTextBox
            // 
            this.sizeTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.sizeTextBox, "sizeTextBox");
            this.sizeTextBox.Name = "sizeTextBox";
            this.sizeTextBox.ReadOnly = true;
            // 
            // ShrinkVhdForm
            // 
            this.AcceptButton = cancelButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(pictureBox);
            this.Controls.Add(descLabel);
            this.Controls.Add(this.sizeTextBox);
            this.Controls.Add(this.nameTextBox);
            this.Controls.Add(sizeLabel);
            this.Controls.Add(this.newSizeComboBox);
            this.Controls.Add(this.newSizeNumericUpDown);
            this.Controls.Add(newSizeLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ShrinkVhdForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ShrinkVhdForm_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.newSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown newSizeNumericUpDown;
        private System.Windows.Forms.ComboBox newSizeComboBox;
        private System.Windows.Forms.TextBox nameTextBox;
        private System.Windows.Forms.TextBox sizeTextBox;
    }
}
