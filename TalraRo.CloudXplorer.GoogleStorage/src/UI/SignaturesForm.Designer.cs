namespace TalraRo.CloudXplorer.GoogleStorage.UI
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

        private void InitializeComponent()
        {
            System.Windows.Forms.Label protocolLabel;
            System.Windows.Forms.Button copyClipboardButton;
            System.Windows.Forms.Button closeButton;
            System.Windows.Forms.Label verbLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignaturesForm));
            this.expiryDatePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryTimePicker = new System.Windows.Forms.DateTimePicker();
            this.urlTextBox = new System.Windows.Forms.TextBox();
            this.expiryCheckBox = new System.Windows.Forms.CheckBox();
            this.httpRadioButton = new System.Windows.Forms.RadioButton();
            this.httpsRadioButton = new System.Windows.Forms.RadioButton();
            this.verbComboBox = new System.Windows.Forms.ComboBox();
            protocolLabel = new System.Windows.Forms.Label();
            copyClipboardButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            verbLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();

            resources.ApplyResources(protocolLabel, "protocolLabel");
            protocolLabel.Name = "protocolLabel";

            resources.ApplyResources(copyClipboardButton, "copyClipboardButton");
            copyClipboardButton.Name = "copyClipboardButton";
            copyClipboardButton.UseVisualStyleBackColor = true;
            copyClipboardButton.Click += new System.EventHandler(this.copyClipboardButton_Click);

            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;

            resources.ApplyResources(verbLabel, "verbLabel");
            verbLabel.Name = "verbLabel";

            resources.ApplyResources(this.expiryDatePicker, "expiryDatePicker");
            this.expiryDatePicker.Name = "expiryDatePicker";
            this.expiryDatePicker.ValueChanged += new System.EventHandler(this.expiryDatePicker_ValueChanged);

            resources.ApplyResources(this.expiryTimePicker, "expiryTimePicker");
            this.expiryTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.expiryTimePicker.Name = "expiryTimePicker";
            this.expiryTimePicker.ShowUpDown = true;
            this.expiryTimePicker.ValueChanged += new System.EventHandler(this.expiryTimePicker_ValueChanged);

            this.urlTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.urlTextBox, "urlTextBox");
            this.urlTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.urlTextBox.Name = "urlTextBox";
            this.urlTextBox.ReadOnly = true;

            resources.ApplyResources(this.expiryCheckBox, "expiryCheckBox");
            this.expiryCheckBox.Name = "expiryCheckBox";
            this.expiryCheckBox.UseVisualStyleBackColor = true;
            this.expiryCheckBox.CheckedChanged += new System.EventHandler(this.expiryCheckBox_CheckedChanged);

            resources.ApplyResources(this.httpRadioButton, "httpRadioButton");
            this.httpRadioButton.Checked = true;
            this.httpRadioButton.Name = "httpRadioButton";
            this.httpRadioButton.TabStop = true;
            this.httpRadioButton.UseVisualStyleBackColor = true;
            this.httpRadioButton.CheckedChanged += new System.EventHandler(this.httpRadioButton_CheckedChanged);

            resources.ApplyResources(this.httpsRadioButton, "httpsRadioButton");
            this.httpsRadioButton.Name = "httpsRadioButton";
            this.httpsRadioButton.UseVisualStyleBackColor = true;
            this.httpsRadioButton.CheckedChanged += new System.EventHandler(this.httpsRadioButton_CheckedChanged);

            this.verbComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.verbComboBox.FormattingEnabled = true;
            this.verbComboBox.Items.AddRange(new object[] {
                resources.GetString("verbComboBox.Items"),
                resources.GetString("verbComboBox.Items1"),
                resources.GetString("verbComboBox.Items2"),
                resources.GetString("verbComboBox.Items3")});
            resources.ApplyResources(this.verbComboBox, "verbComboBox");
            this.verbComboBox.Name = "verbComboBox";
            this.verbComboBox.SelectedIndexChanged += new System.EventHandler(this.verbComboBox_SelectedIndexChanged);

            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.verbComboBox);
            this.Controls.Add(verbLabel);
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

        private System.Windows.Forms.DateTimePicker expiryDatePicker;
        private System.Windows.Forms.DateTimePicker expiryTimePicker;
        private System.Windows.Forms.TextBox urlTextBox;
        private System.Windows.Forms.CheckBox expiryCheckBox;
        private System.Windows.Forms.RadioButton httpRadioButton;
        private System.Windows.Forms.RadioButton httpsRadioButton;
        private System.Windows.Forms.ComboBox verbComboBox;
    }
}
