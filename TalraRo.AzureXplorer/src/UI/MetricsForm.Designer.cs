namespace TalraRo.AzureXplorer.UI
{
    partial class MetricsForm
    {
        private System.ComponentModel.IContainer components;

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
            System.Windows.Forms.GroupBox loggingGroupBox;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetricsForm));
            this.loggingRetentionDaysLabel = new System.Windows.Forms.Label();
            this.loggingRetentionDescLabel = new System.Windows.Forms.Label();
            this.loggingRetentionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.loggingRetentionCheckBox = new System.Windows.Forms.CheckBox();
            this.logWriteReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.logReadReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.logDeleteReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.metricsRetentionDaysLabel = new System.Windows.Forms.Label();
            this.metricsRetentionDescLabel = new System.Windows.Forms.Label();
            this.metricsRetentionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.metricsRetentionCheckBox = new System.Windows.Forms.CheckBox();
            this.metricsIncludeApisCheckBox = new System.Windows.Forms.CheckBox();
            this.metricsEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            loggingGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.GroupBox metricsGroupBox = new System.Windows.Forms.GroupBox();
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            loggingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loggingRetentionNumericUpDown)).BeginInit();
            metricsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metricsRetentionNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // loggingGroupBox
            // 
            loggingGroupBox.Controls.Add(this.loggingRetentionDaysLabel);
            loggingGroupBox.Controls.Add(this.loggingRetentionDescLabel);
            loggingGroupBox.Controls.Add(this.loggingRetentionNumericUpDown);
            loggingGroupBox.Controls.Add(this.loggingRetentionCheckBox);
            loggingGroupBox.Controls.Add(this.logWriteReqsCheckBox);
            loggingGroupBox.Controls.Add(this.logReadReqsCheckBox);
            loggingGroupBox.Controls.Add(this.logDeleteReqsCheckBox);
            resources.ApplyResources(loggingGroupBox, "loggingGroupBox");
            loggingGroupBox.Name = "loggingGroupBox";
            loggingGroupBox.TabStop = false;
            // 
            // loggingRetentionDaysLabel
            // 
            resources.ApplyResources(this.loggingRetentionDaysLabel, "loggingRetentionDaysLabel");
            this.loggingRetentionDaysLabel.Name = "loggingRetentionDaysLabel";
            // 
            // loggingRetentionDescLabel
            // 
            resources.ApplyResources(this.loggingRetentionDescLabel, "loggingRetentionDescLabel");
            this.loggingRetentionDescLabel.Name = "loggingRetentionDescLabel";
            // 
            // loggingRetentionNumericUpDown
            // 
            resources.ApplyResources(this.loggingRetentionNumericUpDown, "loggingRetentionNumericUpDown");
            this.loggingRetentionNumericUpDown.Maximum = new decimal(new int[] { 365, 0, 0, 0 });
            this.loggingRetentionNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.loggingRetentionNumericUpDown.Name = "loggingRetentionNumericUpDown";
            this.loggingRetentionNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // loggingRetentionCheckBox
            // 
            resources.ApplyResources(this.loggingRetentionCheckBox, "loggingRetentionCheckBox");
            this.loggingRetentionCheckBox.Name = "loggingRetentionCheckBox";
            this.loggingRetentionCheckBox.UseVisualStyleBackColor = true;
            this.loggingRetentionCheckBox.CheckedChanged += new System.EventHandler(this.loggingRetentionCheckBox_CheckedChanged);
            // 
            // logWriteReqsCheckBox
            // 
            resources.ApplyResources(this.logWriteReqsCheckBox, "logWriteReqsCheckBox");
            this.logWriteReqsCheckBox.Name = "logWriteReqsCheckBox";
            this.logWriteReqsCheckBox.UseVisualStyleBackColor = true;
            // 
            // logReadReqsCheckBox
            // 
            resources.ApplyResources(this.logReadReqsCheckBox, "logReadReqsCheckBox");
            this.logReadReqsCheckBox.Name = "logReadReqsCheckBox";
            this.logReadReqsCheckBox.UseVisualStyleBackColor = true;
            // 
            // logDeleteReqsCheckBox
            // 
            resources.ApplyResources(this.logDeleteReqsCheckBox, "logDeleteReqsCheckBox");
            this.logDeleteReqsCheckBox.Name = "logDeleteReqsCheckBox";
            this.logDeleteReqsCheckBox.UseVisualStyleBackColor = true;
            // 
            // metricsGroupBox
            // 
            metricsGroupBox.Controls.Add(this.metricsRetentionDaysLabel);
            metricsGroupBox.Controls.Add(this.metricsRetentionDescLabel);
            metricsGroupBox.Controls.Add(this.metricsRetentionNumericUpDown);
            metricsGroupBox.Controls.Add(this.metricsRetentionCheckBox);
            metricsGroupBox.Controls.Add(this.metricsIncludeApisCheckBox);
            metricsGroupBox.Controls.Add(this.metricsEnableCheckBox);
            resources.ApplyResources(metricsGroupBox, "metricsGroupBox");
            metricsGroupBox.Name = "metricsGroupBox";
            metricsGroupBox.TabStop = false;
            // 
            // metricsRetentionDaysLabel
            // 
            resources.ApplyResources(this.metricsRetentionDaysLabel, "metricsRetentionDaysLabel");
            this.metricsRetentionDaysLabel.Name = "metricsRetentionDaysLabel";
            // 
            // metricsRetentionDescLabel
            // 
            resources.ApplyResources(this.metricsRetentionDescLabel, "metricsRetentionDescLabel");
            this.metricsRetentionDescLabel.Name = "metricsRetentionDescLabel";
            // 
            // metricsRetentionNumericUpDown
            // 
            resources.ApplyResources(this.metricsRetentionNumericUpDown, "metricsRetentionNumericUpDown");
            this.metricsRetentionNumericUpDown.Maximum = new decimal(new int[] { 365, 0, 0, 0 });
            this.metricsRetentionNumericUpDown.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
            this.metricsRetentionNumericUpDown.Name = "metricsRetentionNumericUpDown";
            this.metricsRetentionNumericUpDown.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // metricsRetentionCheckBox
            // 
            resources.ApplyResources(this.metricsRetentionCheckBox, "metricsRetentionCheckBox");
            this.metricsRetentionCheckBox.Name = "metricsRetentionCheckBox";
            this.metricsRetentionCheckBox.UseVisualStyleBackColor = true;
            this.metricsRetentionCheckBox.CheckedChanged += new System.EventHandler(this.metricsRetentionCheckBox_CheckedChanged);
            // 
            // metricsIncludeApisCheckBox
            // 
            resources.ApplyResources(this.metricsIncludeApisCheckBox, "metricsIncludeApisCheckBox");
            this.metricsIncludeApisCheckBox.Name = "metricsIncludeApisCheckBox";
            this.metricsIncludeApisCheckBox.UseVisualStyleBackColor = true;
            // 
            // metricsEnableCheckBox
            // 
            resources.ApplyResources(this.metricsEnableCheckBox, "metricsEnableCheckBox");
            this.metricsEnableCheckBox.Name = "metricsEnableCheckBox";
            this.metricsEnableCheckBox.UseVisualStyleBackColor = true;
            this.metricsEnableCheckBox.CheckedChanged += new System.EventHandler(this.metricsEnableCheckBox_CheckedChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // MetricsForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(metricsGroupBox);
            this.Controls.Add(loggingGroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MetricsForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.MetricsForm_Load);
            loggingGroupBox.ResumeLayout(false);
            loggingGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loggingRetentionNumericUpDown)).EndInit();
            metricsGroupBox.ResumeLayout(false);
            metricsGroupBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.metricsRetentionNumericUpDown)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.CheckBox loggingRetentionCheckBox;
        private System.Windows.Forms.CheckBox logWriteReqsCheckBox;
        private System.Windows.Forms.CheckBox logReadReqsCheckBox;
        private System.Windows.Forms.CheckBox logDeleteReqsCheckBox;
        private System.Windows.Forms.NumericUpDown loggingRetentionNumericUpDown;
        private System.Windows.Forms.Label loggingRetentionDaysLabel;
        private System.Windows.Forms.Label loggingRetentionDescLabel;
        private System.Windows.Forms.Label metricsRetentionDaysLabel;
        private System.Windows.Forms.Label metricsRetentionDescLabel;
        private System.Windows.Forms.NumericUpDown metricsRetentionNumericUpDown;
        private System.Windows.Forms.CheckBox metricsRetentionCheckBox;
        private System.Windows.Forms.CheckBox metricsIncludeApisCheckBox;
        private System.Windows.Forms.CheckBox metricsEnableCheckBox;
        private System.Windows.Forms.Button okButton;
    }
}
