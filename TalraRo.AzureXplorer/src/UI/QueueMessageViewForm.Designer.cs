namespace TalraRo.AzureXplorer.UI
{
    partial class QueueMessageViewForm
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
            System.Windows.Forms.Label messageLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueueMessageViewForm));
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.encodingUtf8RadioButton = new System.Windows.Forms.RadioButton();
            this.encodingBase64RadioButton = new System.Windows.Forms.RadioButton();
            this.encodingNoneRadioButton = new System.Windows.Forms.RadioButton();
            this.hexBox = new Be.Windows.Forms.HexBox();
            this.hexRadioButton = new System.Windows.Forms.RadioButton();
            messageLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label encodingLabel = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // messageLabel
            // 
            resources.ApplyResources(messageLabel, "messageLabel");
            messageLabel.Name = "messageLabel";
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // encodingLabel
            // 
            resources.ApplyResources(encodingLabel, "encodingLabel");
            encodingLabel.Name = "encodingLabel";
            // 
            // messageTextBox
            // 
            resources.ApplyResources(this.messageTextBox, "messageTextBox");
            this.messageTextBox.BackColor = System.Drawing.SystemColors.Window;
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.ReadOnly = true;
            this.messageTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.messageTextBox_KeyDown);
            // 
            // encodingUtf8RadioButton
            // 
            resources.ApplyResources(this.encodingUtf8RadioButton, "encodingUtf8RadioButton");
            this.encodingUtf8RadioButton.Name = "encodingUtf8RadioButton";
            this.encodingUtf8RadioButton.UseVisualStyleBackColor = true;
            this.encodingUtf8RadioButton.CheckedChanged += new System.EventHandler(this.encodingUtf8RadioButton_CheckedChanged);
            // 
            // encodingBase64RadioButton
            // 
            resources.ApplyResources(this.encodingBase64RadioButton, "encodingBase64RadioButton");
            this.encodingBase64RadioButton.Name = "encodingBase64RadioButton";
            this.encodingBase64RadioButton.UseVisualStyleBackColor = true;
            this.encodingBase64RadioButton.CheckedChanged += new System.EventHandler(this.encodingBase64RadioButton_CheckedChanged);
            // 
            // encodingNoneRadioButton
            // 
            resources.ApplyResources(this.encodingNoneRadioButton, "encodingNoneRadioButton");
            this.encodingNoneRadioButton.Checked = true;
            this.encodingNoneRadioButton.Name = "encodingNoneRadioButton";
            this.encodingNoneRadioButton.TabStop = true;
            this.encodingNoneRadioButton.UseVisualStyleBackColor = true;
            this.encodingNoneRadioButton.CheckedChanged += new System.EventHandler(this.encodingNoneRadioButton_CheckedChanged);
            // 
            // hexBox
            // 
            resources.ApplyResources(this.hexBox, "hexBox");
            this.hexBox.BackColor = System.Drawing.SystemColors.Window;
            this.hexBox.BackColorDisabled = System.Drawing.SystemColors.Window;
            this.hexBox.LineInfoForeColor = System.Drawing.Color.Empty;
            this.hexBox.LineInfoVisible = true;
            this.hexBox.Name = "hexBox";
            this.hexBox.ReadOnly = true;
            this.hexBox.SelectionBackColor = System.Drawing.SystemColors.HotTrack;
            this.hexBox.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            this.hexBox.ShadowSelectionColor = System.Drawing.Color.FromArgb(100, 60, 188, 255);
            this.hexBox.StringViewVisible = true;
            this.hexBox.UseFixedBytesPerLine = true;
            this.hexBox.VScrollBarVisible = true;
            // 
            // hexRadioButton
            // 
            resources.ApplyResources(this.hexRadioButton, "hexRadioButton");
            this.hexRadioButton.Name = "hexRadioButton";
            this.hexRadioButton.UseVisualStyleBackColor = true;
            this.hexRadioButton.CheckedChanged += new System.EventHandler(this.hexRadioButton_CheckedChanged);
            // 
            // QueueMessageViewForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(this.hexRadioButton);
            this.Controls.Add(this.encodingNoneRadioButton);
            this.Controls.Add(this.encodingBase64RadioButton);
            this.Controls.Add(this.encodingUtf8RadioButton);
            this.Controls.Add(encodingLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.messageTextBox);
            this.Controls.Add(messageLabel);
            this.Controls.Add(this.hexBox);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueueMessageViewForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MessageViewForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.TextBox messageTextBox;
        private System.Windows.Forms.RadioButton encodingUtf8RadioButton;
        private System.Windows.Forms.RadioButton encodingBase64RadioButton;
        private System.Windows.Forms.RadioButton encodingNoneRadioButton;
        private Be.Windows.Forms.HexBox hexBox;
        private System.Windows.Forms.RadioButton hexRadioButton;
    }
}
