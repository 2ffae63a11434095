namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    partial class CreateNewShareForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateNewShareForm));
            this.textBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.quotaComboBox = new System.Windows.Forms.ComboBox();
            this.quotaNumericUpDown = new System.Windows.Forms.NumericUpDown();
            System.Windows.Forms.Label label;
            System.Windows.Forms.Label descLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.PictureBox pictureBox;
            System.Windows.Forms.Label quotaLabel;
            label = new System.Windows.Forms.Label();
            descLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            pictureBox = new System.Windows.Forms.PictureBox();
            quotaLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.quotaNumericUpDown)).BeginInit();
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
            // quotaLabel
            // 
            resources.ApplyResources(quotaLabel, "quotaLabel");
            quotaLabel.Name = "quotaLabel";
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
            // quotaComboBox
            // 
            this.quotaComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.quotaComboBox.Items.AddRange(new object[] {
            resources.GetString("quotaComboBox.Items")});
            resources.ApplyResources(this.quotaComboBox, "quotaComboBox");
            this.quotaComboBox.Name = "quotaComboBox";
            // 
            // quotaNumericUpDown
            // 
            resources.ApplyResources(this.quotaNumericUpDown, "quotaNumericUpDown");
            this.quotaNumericUpDown.Maximum = new decimal(new int[] {
            5120,
            0,
            0,
            0});
            this.quotaNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.quotaNumericUpDown.Name = "quotaNumericUpDown";
            this.quotaNumericUpDown.Value = new decimal(new int[] {
            5120,
            0,
            0,
            0});
            // 
            // CreateNewShareForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.quotaComboBox);
            this.Controls.Add(this.quotaNumericUpDown);
            this.Controls.Add(quotaLabel);
            this.Controls.Add(pictureBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(descLabel);
            this.Controls.Add(this.textBox);
            this.Controls.Add(label);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateNewShareForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateNewShareForm_Load);
            ((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.quotaNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox textBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.ComboBox quotaComboBox;
        private System.Windows.Forms.NumericUpDown quotaNumericUpDown;
    }
}
