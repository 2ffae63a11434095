namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    partial class SignaturesForm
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignaturesForm));
            this.expiryDatePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryTimePicker = new System.Windows.Forms.DateTimePicker();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.expiryCheckBox = new System.Windows.Forms.CheckBox();
            this.httpRadioButton = new System.Windows.Forms.RadioButton();
            this.httpsRadioButton = new System.Windows.Forms.RadioButton();
            System.Windows.Forms.Label protocolLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button copyClipboardButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // protocolLabel
            // 
            resources.ApplyResources(protocolLabel, "protocolLabel");
            protocolLabel.Name = "protocolLabel";
            // 
            // copyClipboardButton
            // 
            resources.ApplyResources(copyClipboardButton, "copyClipboardButton");
            copyClipboardButton.Name = "copyClipboardButton";
            copyClipboardButton.UseVisualStyleBackColor = true;
            copyClipboardButton.Click += new System.EventHandler(this.copyClipboardButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // expiryDatePicker
            // 
            resources.ApplyResources(this.expiryDatePicker, "expiryDatePicker");
            this.expiryDatePicker.Name = "expiryDatePicker";
            this.expiryDatePicker.ValueChanged += new System.EventHandler(this.expiryDatePicker_ValueChanged);
            // 
            // expiryTimePicker
            // 
            resources.ApplyResources(this.expiryTimePicker, "expiryTimePicker");
            this.expiryTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.expiryTimePicker.Name = "expiryTimePicker";
            this.expiryTimePicker.ShowUpDown = true;
            this.expiryTimePicker.ValueChanged += new System.EventHandler(this.expiryTimePicker_ValueChanged);
            // 
            // urlTextBox
            // 
            this.urlTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.ReadOnly = true;
            // 
            // expiryCheckBox
            // 
            resources.ApplyResources(this.expiryCheckBox, "expiryCheckBox");
            this.expiryCheckBox.Name = "expiryCheckBox";
            this.expiryCheckBox.UseVisualStyleBackColor = true;
            this.expiryCheckBox.CheckedChanged += new System.EventHandler(this.expiryCheckBox_CheckedChanged);
            // 
            // httpRadioButton
            // 
            resources.ApplyResources(this.httpRadioButton, "httpRadioButton");
            this.httpRadioButton.Checked = true;
            this.httpRadioButton.Name = "httpRadioButton";
            this.httpRadioButton.TabStop = true;
            this.httpRadioButton.UseVisualStyleBackColor = true;
            this.httpRadioButton.CheckedChanged += new System.EventHandler(this.httpRadioButton_CheckedChanged);
            // 
            // httpsRadioButton
            // 
            resources.ApplyResources(this.httpsRadioButton, "httpsRadioButton");
            this.httpsRadioButton.Name = "httpsRadioButton";
            this.httpsRadioButton.UseVisualStyleBackColor = true;
            this.httpsRadioButton.CheckedChanged += new System.EventHandler(this.httpsRadioButton_CheckedChanged);
            // 
            // SignaturesForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.httpsRadioButton);
            this.Controls.Add(this.httpRadioButton);
            this.Controls.Add(this.expiryCheckBox);
            this.Controls.Add(this.urlTextBox);
            this.Controls.Add(this.expiryTimePicker);
            this.Controls.Add(this.expiryDatePicker);
            this.Controls.Add(closeButton);
            this.Controls.Add(copyClipboardButton);
            this.Controls.Add(protocolLabel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SignaturesForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SignaturesForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.DateTimePicker expiryDatePicker;
        private System.Windows.Forms.DateTimePicker expiryTimePicker;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.CheckBox expiryCheckBox;
        private System.Windows.Forms.RadioButton httpRadioButton;
        private System.Windows.Forms.RadioButton httpsRadioButton;
    }
}
