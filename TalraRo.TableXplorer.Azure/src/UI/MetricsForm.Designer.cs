namespace TalraRo.TableXplorer.Azure.UI
{
    partial class MetricsForm
    {
        /// <summary> 
        /// Limpiar los recursos que se estén utilizando.
        /// </summary>
        /// <param name="disposing">true si los recursos administrados se deben desechar; false en caso contrario.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Código generado por el Diseñador de Windows Forms

        /// <summary> 
        /// Método necesario para admitir el Diseñador. No se puede modificar
        /// el contenido de este método con el editor de código.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.GroupBox loggingGroupBox;
            System.Windows.Forms.GroupBox metricsGroupBox;
            System.Windows.Forms.Button cancelButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MetricsForm));
            this.loggingRetentionDaysLabel = new System.Windows.Forms.Label();
            this.loggingRetentionDescLabel = new System.Windows.Forms.Label();
            this.loggingRetentionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.loggingRetentionCheckBox = new System.Windows.Forms.CheckBox();
            this.logWriteReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.logReadReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.logDeleteReqsCheckBox = new System.Windows.Forms.CheckBox();
            this.minuteMetricsRetentionDaysLabel = new System.Windows.Forms.Label();
            this.minuteMetricsRetentionDescLabel = new System.Windows.Forms.Label();
            this.minuteMetricsRetentionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.minuteMetricsRetentionCheckBox = new System.Windows.Forms.CheckBox();
            this.minuteMetricsIncludeApisCheckBox = new System.Windows.Forms.CheckBox();
            this.minuteMetricsEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.hourMetricsRetentionDaysLabel = new System.Windows.Forms.Label();
            this.hourMetricsRetentionDescLabel = new System.Windows.Forms.Label();
            this.hourMetricsRetentionNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.hourMetricsRetentionCheckBox = new System.Windows.Forms.CheckBox();
            this.hourMetricsIncludeApisCheckBox = new System.Windows.Forms.CheckBox();
            this.hourMetricsEnableCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            loggingGroupBox = new System.Windows.Forms.GroupBox();
            metricsGroupBox = new System.Windows.Forms.GroupBox();
            cancelButton = new System.Windows.Forms.Button();
            loggingGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.loggingRetentionNumericUpDown)).BeginInit();
            metricsGroupBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.minuteMetricsRetentionNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourMetricsRetentionNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // loggingGroupBox
            // 
            resources.ApplyResources(loggingGroupBox, "loggingGroupBox");
            loggingGroupBox.Controls.Add(this.loggingRetentionDaysLabel);
            loggingGroupBox.Controls.Add(this.loggingRetentionDescLabel);
            loggingGroupBox.Controls.Add(this.loggingRetentionNumericUpDown);
            loggingGroupBox.Controls.Add(this.loggingRetentionCheckBox);
            loggingGroupBox.Controls.Add(this.logWriteReqsCheckBox);
            loggingGroupBox.Controls.Add(this.logReadReqsCheckBox);
            loggingGroupBox.Controls.Add(this.logDeleteReqsCheckBox);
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
            this.loggingRetentionNumericUpDown.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
            this.loggingRetentionNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.loggingRetentionNumericUpDown.Name = "loggingRetentionNumericUpDown";
            this.loggingRetentionNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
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
            resources.ApplyResources(metricsGroupBox, "metricsGroupBox");
            metricsGroupBox.Controls.Add(this.minuteMetricsRetentionDaysLabel);
            metricsGroupBox.Controls.Add(this.minuteMetricsRetentionDescLabel);
            metricsGroupBox.Controls.Add(this.minuteMetricsRetentionNumericUpDown);
            metricsGroupBox.Controls.Add(this.minuteMetricsRetentionCheckBox);
            metricsGroupBox.Controls.Add(this.minuteMetricsIncludeApisCheckBox);
            metricsGroupBox.Controls.Add(this.minuteMetricsEnableCheckBox);
            metricsGroupBox.Controls.Add(this.hourMetricsRetentionDaysLabel);
            metricsGroupBox.Controls.Add(this.hourMetricsRetentionDescLabel);
            metricsGroupBox.Controls.Add(this.hourMetricsRetentionNumericUpDown);
            metricsGroupBox.Controls.Add(this.hourMetricsRetentionCheckBox);
            metricsGroupBox.Controls.Add(this.hourMetricsIncludeApisCheckBox);
            metricsGroupBox.Controls.Add(this.hourMetricsEnableCheckBox);
            metricsGroupBox.Name = "metricsGroupBox";
            metricsGroupBox.TabStop = false;
            // 
            // minuteMetricsRetentionDaysLabel
            // 
            resources.ApplyResources(this.minuteMetricsRetentionDaysLabel, "minuteMetricsRetentionDaysLabel");
            this.minuteMetricsRetentionDaysLabel.Name = "minuteMetricsRetentionDaysLabel";
            // 
            // minuteMetricsRetentionDescLabel
            // 
            resources.ApplyResources(this.minuteMetricsRetentionDescLabel, "minuteMetricsRetentionDescLabel");
            this.minuteMetricsRetentionDescLabel.Name = "minuteMetricsRetentionDescLabel";
            // 
            // minuteMetricsRetentionNumericUpDown
            // 
            resources.ApplyResources(this.minuteMetricsRetentionNumericUpDown, "minuteMetricsRetentionNumericUpDown");
            this.minuteMetricsRetentionNumericUpDown.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
            this.minuteMetricsRetentionNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.minuteMetricsRetentionNumericUpDown.Name = "minuteMetricsRetentionNumericUpDown";
            this.minuteMetricsRetentionNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // minuteMetricsRetentionCheckBox
            // 
            resources.ApplyResources(this.minuteMetricsRetentionCheckBox, "minuteMetricsRetentionCheckBox");
            this.minuteMetricsRetentionCheckBox.Name = "minuteMetricsRetentionCheckBox";
            this.minuteMetricsRetentionCheckBox.UseVisualStyleBackColor = true;
            this.minuteMetricsRetentionCheckBox.CheckedChanged += new System.EventHandler(this.minuteMetricsRetentionCheckBox_CheckedChanged);
            // 
            // minuteMetricsIncludeApisCheckBox
            // 
            resources.ApplyResources(this.minuteMetricsIncludeApisCheckBox, "minuteMetricsIncludeApisCheckBox");
            this.minuteMetricsIncludeApisCheckBox.Name = "minuteMetricsIncludeApisCheckBox";
            this.minuteMetricsIncludeApisCheckBox.UseVisualStyleBackColor = true;
            // 
            // minuteMetricsEnableCheckBox
            // 
            resources.ApplyResources(this.minuteMetricsEnableCheckBox, "minuteMetricsEnableCheckBox");
            this.minuteMetricsEnableCheckBox.Name = "minuteMetricsEnableCheckBox";
            this.minuteMetricsEnableCheckBox.UseVisualStyleBackColor = true;
            this.minuteMetricsEnableCheckBox.CheckedChanged += new System.EventHandler(this.minuteMetricsEnableCheckBox_CheckedChanged);
            // 
            // hourMetricsRetentionDaysLabel
            // 
            resources.ApplyResources(this.hourMetricsRetentionDaysLabel, "hourMetricsRetentionDaysLabel");
            this.hourMetricsRetentionDaysLabel.Name = "hourMetricsRetentionDaysLabel";
            // 
            // hourMetricsRetentionDescLabel
            // 
            resources.ApplyResources(this.hourMetricsRetentionDescLabel, "hourMetricsRetentionDescLabel");
            this.hourMetricsRetentionDescLabel.Name = "hourMetricsRetentionDescLabel";
            // 
            // hourMetricsRetentionNumericUpDown
            // 
            resources.ApplyResources(this.hourMetricsRetentionNumericUpDown, "hourMetricsRetentionNumericUpDown");
            this.hourMetricsRetentionNumericUpDown.Maximum = new decimal(new int[] {
            365,
            0,
            0,
            0});
            this.hourMetricsRetentionNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.hourMetricsRetentionNumericUpDown.Name = "hourMetricsRetentionNumericUpDown";
            this.hourMetricsRetentionNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // hourMetricsRetentionCheckBox
            // 
            resources.ApplyResources(this.hourMetricsRetentionCheckBox, "hourMetricsRetentionCheckBox");
            this.hourMetricsRetentionCheckBox.Name = "hourMetricsRetentionCheckBox";
            this.hourMetricsRetentionCheckBox.UseVisualStyleBackColor = true;
            this.hourMetricsRetentionCheckBox.CheckedChanged += new System.EventHandler(this.hourMetricsRetentionCheckBox_CheckedChanged);
            // 
            // hourMetricsIncludeApisCheckBox
            // 
            resources.ApplyResources(this.hourMetricsIncludeApisCheckBox, "hourMetricsIncludeApisCheckBox");
            this.hourMetricsIncludeApisCheckBox.Name = "hourMetricsIncludeApisCheckBox";
            this.hourMetricsIncludeApisCheckBox.UseVisualStyleBackColor = true;
            // 
            // hourMetricsEnableCheckBox
            // 
            resources.ApplyResources(this.hourMetricsEnableCheckBox, "hourMetricsEnableCheckBox");
            this.hourMetricsEnableCheckBox.Name = "hourMetricsEnableCheckBox";
            this.hourMetricsEnableCheckBox.UseVisualStyleBackColor = true;
            this.hourMetricsEnableCheckBox.CheckedChanged += new System.EventHandler(this.hourMetricsEnableCheckBox_CheckedChanged);
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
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
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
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
            ((System.ComponentModel.ISupportInitialize)(this.minuteMetricsRetentionNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hourMetricsRetentionNumericUpDown)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.CheckBox loggingRetentionCheckBox;
        private System.Windows.Forms.CheckBox logWriteReqsCheckBox;
        private System.Windows.Forms.CheckBox logReadReqsCheckBox;
        private System.Windows.Forms.CheckBox logDeleteReqsCheckBox;
        private System.Windows.Forms.NumericUpDown loggingRetentionNumericUpDown;
        private System.Windows.Forms.Label loggingRetentionDaysLabel;
        private System.Windows.Forms.Label loggingRetentionDescLabel;
        private System.Windows.Forms.NumericUpDown hourMetricsRetentionNumericUpDown;
        private System.Windows.Forms.CheckBox hourMetricsRetentionCheckBox;
        private System.Windows.Forms.CheckBox hourMetricsIncludeApisCheckBox;
        private System.Windows.Forms.CheckBox hourMetricsEnableCheckBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown minuteMetricsRetentionNumericUpDown;
        private System.Windows.Forms.CheckBox minuteMetricsRetentionCheckBox;
        private System.Windows.Forms.CheckBox minuteMetricsIncludeApisCheckBox;
        private System.Windows.Forms.CheckBox minuteMetricsEnableCheckBox;
        private System.Windows.Forms.Label minuteMetricsRetentionDaysLabel;
        private System.Windows.Forms.Label minuteMetricsRetentionDescLabel;
        private System.Windows.Forms.Label hourMetricsRetentionDaysLabel;
        private System.Windows.Forms.Label hourMetricsRetentionDescLabel;
    }
}
