namespace TalraRo.AzureXplorer.UI
{
    partial class QueueSharedAccessSignatureForm
    {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DateTimePicker startDateTimePicker;
        private System.Windows.Forms.Label expiryLabel;
        private System.Windows.Forms.CheckBox processCheckBox;
        private System.Windows.Forms.CheckBox updateCheckBox;
        private System.Windows.Forms.CheckBox addCheckBox;
        private System.Windows.Forms.CheckBox readCheckBox;
        private System.Windows.Forms.Label permissionsLabel;
        private System.Windows.Forms.DateTimePicker expiryDateTimePicker;
        private System.Windows.Forms.Label policyLabel;
        private System.Windows.Forms.TextBox policyTextBox;
        private System.Windows.Forms.Button browseButton;
        private System.Windows.Forms.Button clearPolicyButton;
        private System.Windows.Forms.Label startLabel;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox signatureTextBox;
        private System.Windows.Forms.Button copyButton;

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
            System.Windows.Forms.Button closeButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QueueSharedAccessSignatureForm));
            this.startLabel = new System.Windows.Forms.Label();
            this.startDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.expiryLabel = new System.Windows.Forms.Label();
            this.processCheckBox = new System.Windows.Forms.CheckBox();
            this.updateCheckBox = new System.Windows.Forms.CheckBox();
            this.addCheckBox = new System.Windows.Forms.CheckBox();
            this.readCheckBox = new System.Windows.Forms.CheckBox();
            this.permissionsLabel = new System.Windows.Forms.Label();
            this.expiryDateTimePicker = new System.Windows.Forms.DateTimePicker();
            this.policyLabel = new System.Windows.Forms.Label();
            this.policyTextBox = new System.Windows.Forms.TextBox();
            this.browseButton = new System.Windows.Forms.Button();
            this.clearPolicyButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.signatureTextBox = new System.Windows.Forms.TextBox();
            this.copyButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // startLabel
            // 
            resources.ApplyResources(this.startLabel, "startLabel");
            this.startLabel.Name = "startLabel";
            // 
            // startDateTimePicker
            // 
            this.startDateTimePicker.Checked = false;
            resources.ApplyResources(this.startDateTimePicker, "startDateTimePicker");
            this.startDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.startDateTimePicker.Name = "startDateTimePicker";
            this.startDateTimePicker.ShowCheckBox = true;
            this.startDateTimePicker.ValueChanged += new System.EventHandler(this.startDateTimePicker_ValueChanged);
            // 
            // expiryLabel
            // 
            resources.ApplyResources(this.expiryLabel, "expiryLabel");
            this.expiryLabel.Name = "expiryLabel";
            // 
            // processCheckBox
            // 
            resources.ApplyResources(this.processCheckBox, "processCheckBox");
            this.processCheckBox.Name = "processCheckBox";
            this.processCheckBox.UseVisualStyleBackColor = true;
            this.processCheckBox.CheckedChanged += new System.EventHandler(this.processCheckBox_CheckedChanged);
            // 
            // updateCheckBox
            // 
            resources.ApplyResources(this.updateCheckBox, "updateCheckBox");
            this.updateCheckBox.Name = "updateCheckBox";
            this.updateCheckBox.UseVisualStyleBackColor = true;
            this.updateCheckBox.CheckedChanged += new System.EventHandler(this.updateCheckBox_CheckedChanged);
            // 
            // addCheckBox
            // 
            resources.ApplyResources(this.addCheckBox, "addCheckBox");
            this.addCheckBox.Name = "addCheckBox";
            this.addCheckBox.UseVisualStyleBackColor = true;
            this.addCheckBox.CheckedChanged += new System.EventHandler(this.addCheckBox_CheckedChanged);
            // 
            // readCheckBox
            // 
            resources.ApplyResources(this.readCheckBox, "readCheckBox");
            this.readCheckBox.Name = "readCheckBox";
            this.readCheckBox.UseVisualStyleBackColor = true;
            this.readCheckBox.CheckedChanged += new System.EventHandler(this.readCheckBox_CheckedChanged);
            // 
            // permissionsLabel
            // 
            resources.ApplyResources(this.permissionsLabel, "permissionsLabel");
            this.permissionsLabel.Name = "permissionsLabel";
            // 
            // expiryDateTimePicker
            // 
            this.expiryDateTimePicker.Checked = false;
            resources.ApplyResources(this.expiryDateTimePicker, "expiryDateTimePicker");
            this.expiryDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.expiryDateTimePicker.Name = "expiryDateTimePicker";
            this.expiryDateTimePicker.ShowCheckBox = true;
            this.expiryDateTimePicker.ValueChanged += new System.EventHandler(this.expiryDateTimePicker_ValueChanged);
            // 
            // policyLabel
            // 
            resources.ApplyResources(this.policyLabel, "policyLabel");
            this.policyLabel.Name = "policyLabel";
            // 
            // policyTextBox
            // 
            this.policyTextBox.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.policyTextBox, "policyTextBox");
            this.policyTextBox.Name = "policyTextBox";
            this.policyTextBox.ReadOnly = true;
            this.policyTextBox.TextChanged += new System.EventHandler(this.policyTextBox_TextChanged);
            // 
            // browseButton
            // 
            resources.ApplyResources(this.browseButton, "browseButton");
            this.browseButton.Name = "browseButton";
            this.browseButton.UseVisualStyleBackColor = true;
            this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // clearPolicyButton
            // 
            resources.ApplyResources(this.clearPolicyButton, "clearPolicyButton");
            this.clearPolicyButton.Name = "clearPolicyButton";
            this.clearPolicyButton.UseVisualStyleBackColor = true;
            this.clearPolicyButton.Click += new System.EventHandler(this.clearPolicyButton_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // signatureTextBox
            // 
            resources.ApplyResources(this.signatureTextBox, "signatureTextBox");
            this.signatureTextBox.Name = "signatureTextBox";
            this.signatureTextBox.ReadOnly = true;
            // 
            // copyButton
            // 
            resources.ApplyResources(this.copyButton, "copyButton");
            this.copyButton.Name = "copyButton";
            this.copyButton.UseVisualStyleBackColor = true;
            this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
            // 
            // QueueSharedAccessSignatureForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(this.copyButton);
            this.Controls.Add(this.signatureTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.clearPolicyButton);
            this.Controls.Add(this.browseButton);
            this.Controls.Add(this.policyTextBox);
            this.Controls.Add(this.policyLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.expiryLabel);
            this.Controls.Add(this.processCheckBox);
            this.Controls.Add(this.updateCheckBox);
            this.Controls.Add(this.addCheckBox);
            this.Controls.Add(this.readCheckBox);
            this.Controls.Add(this.permissionsLabel);
            this.Controls.Add(this.expiryDateTimePicker);
            this.Controls.Add(this.startLabel);
            this.Controls.Add(this.startDateTimePicker);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QueueSharedAccessSignatureForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.SharedAccessSignatureForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
