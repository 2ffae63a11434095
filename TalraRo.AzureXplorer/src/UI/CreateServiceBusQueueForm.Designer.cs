namespace TalraRo.AzureXplorer.UI
{
    internal partial class CreateServiceBusQueueForm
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
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Label nameLabel;
            System.Windows.Forms.Label ttlLabel;
            System.Windows.Forms.Label timeWindowLabel;
            System.Windows.Forms.Label lockDurationLabel;
            System.Windows.Forms.Label maxQueueSizeLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateServiceBusQueueForm));
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.ttlNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.timeWindowNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lockDurationNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.maxQueueSizeNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deadLetteringCheckBox = new System.Windows.Forms.CheckBox();
            this.requiresDuplicateDetectionCheckBox = new System.Windows.Forms.CheckBox();
            this.requiresSessionsCheckBox = new System.Windows.Forms.CheckBox();
            this.batchedCheckBox = new System.Windows.Forms.CheckBox();
            cancelButton = new System.Windows.Forms.Button();
            nameLabel = new System.Windows.Forms.Label();
            ttlLabel = new System.Windows.Forms.Label();
            timeWindowLabel = new System.Windows.Forms.Label();
            lockDurationLabel = new System.Windows.Forms.Label();
            maxQueueSizeLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.ttlNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeWindowNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lockDurationNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxQueueSizeNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // nameLabel
            // 
            resources.ApplyResources(nameLabel, "nameLabel");
            nameLabel.Name = "nameLabel";
            // 
            // ttlLabel
            // 
            resources.ApplyResources(ttlLabel, "ttlLabel");
            ttlLabel.Name = "ttlLabel";
            // 
            // timeWindowLabel
            // 
            resources.ApplyResources(timeWindowLabel, "timeWindowLabel");
            timeWindowLabel.Name = "timeWindowLabel";
            // 
            // lockDurationLabel
            // 
            resources.ApplyResources(lockDurationLabel, "lockDurationLabel");
            lockDurationLabel.Name = "lockDurationLabel";
            // 
            // maxQueueSizeLabel
            // 
            resources.ApplyResources(maxQueueSizeLabel, "maxQueueSizeLabel");
            maxQueueSizeLabel.Name = "maxQueueSizeLabel";
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.Name = "pathTextBox";
            this.pathTextBox.TextChanged += new System.EventHandler(this.textBox_TextChanged);
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // ttlNumericUpDown
            // 
            resources.ApplyResources(this.ttlNumericUpDown, "ttlNumericUpDown");
            this.ttlNumericUpDown.Maximum = new decimal(new int[] {
            -1,
            2147483647,
            0,
            0});
            this.ttlNumericUpDown.Name = "ttlNumericUpDown";
            this.ttlNumericUpDown.Value = new decimal(new int[] {
            -1080764955,
            214,
            0,
            0});
            // 
            // timeWindowNumericUpDown
            // 
            resources.ApplyResources(this.timeWindowNumericUpDown, "timeWindowNumericUpDown");
            this.timeWindowNumericUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.timeWindowNumericUpDown.Name = "timeWindowNumericUpDown";
            this.timeWindowNumericUpDown.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
            // 
            // lockDurationNumericUpDown
            // 
            resources.ApplyResources(this.lockDurationNumericUpDown, "lockDurationNumericUpDown");
            this.lockDurationNumericUpDown.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
            this.lockDurationNumericUpDown.Name = "lockDurationNumericUpDown";
            this.lockDurationNumericUpDown.Value = new decimal(new int[] {
            60,
            0,
            0,
            0});
            // 
            // maxQueueSizeNumericUpDown
            // 
            resources.ApplyResources(this.maxQueueSizeNumericUpDown, "maxQueueSizeNumericUpDown");
            this.maxQueueSizeNumericUpDown.Maximum = new decimal(new int[] {
            5 * 1024,
            0,
            0,
            0});
            this.maxQueueSizeNumericUpDown.Name = "maxQueueSizeNumericUpDown";
            this.maxQueueSizeNumericUpDown.Value = new decimal(new int[] {
            1024,
            0,
            0,
            0});
            // 
            // deadLetteringCheckBox
            // 
            resources.ApplyResources(this.deadLetteringCheckBox, "deadLetteringCheckBox");
            this.deadLetteringCheckBox.Name = "deadLetteringCheckBox";
            this.deadLetteringCheckBox.UseVisualStyleBackColor = true;
            // 
            // requiresDuplicateDetectionCheckBox
            // 
            resources.ApplyResources(this.requiresDuplicateDetectionCheckBox, "requiresDuplicateDetectionCheckBox");
            this.requiresDuplicateDetectionCheckBox.Name = "requiresDuplicateDetectionCheckBox";
            this.requiresDuplicateDetectionCheckBox.UseVisualStyleBackColor = true;
            // 
            // requiresSessionsCheckBox
            // 
            resources.ApplyResources(this.requiresSessionsCheckBox, "requiresSessionsCheckBox");
            this.requiresSessionsCheckBox.Name = "requiresSessionsCheckBox";
            this.requiresSessionsCheckBox.UseVisualStyleBackColor = true;
            // 
            // batchedCheckBox
            // 
            resources.ApplyResources(this.batchedCheckBox, "batchedCheckBox");
            this.batchedCheckBox.Name = "batchedCheckBox";
            this.batchedCheckBox.UseVisualStyleBackColor = true;
            // 
            // CreateServiceBusQueueForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.batchedCheckBox);
            this.Controls.Add(this.requiresSessionsCheckBox);
            this.Controls.Add(this.requiresDuplicateDetectionCheckBox);
            this.Controls.Add(this.deadLetteringCheckBox);
            this.Controls.Add(this.maxQueueSizeNumericUpDown);
            this.Controls.Add(maxQueueSizeLabel);
            this.Controls.Add(this.lockDurationNumericUpDown);
            this.Controls.Add(lockDurationLabel);
            this.Controls.Add(this.timeWindowNumericUpDown);
            this.Controls.Add(timeWindowLabel);
            this.Controls.Add(this.ttlNumericUpDown);
            this.Controls.Add(ttlLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateServiceBusQueueForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateServiceBusQueueForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ttlNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeWindowNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lockDurationNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maxQueueSizeNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown ttlNumericUpDown;
        private System.Windows.Forms.NumericUpDown timeWindowNumericUpDown;
        private System.Windows.Forms.NumericUpDown lockDurationNumericUpDown;
        private System.Windows.Forms.NumericUpDown maxQueueSizeNumericUpDown;
        private System.Windows.Forms.CheckBox deadLetteringCheckBox;
        private System.Windows.Forms.CheckBox requiresDuplicateDetectionCheckBox;
        private System.Windows.Forms.CheckBox requiresSessionsCheckBox;
        private System.Windows.Forms.CheckBox batchedCheckBox;
    }
}
