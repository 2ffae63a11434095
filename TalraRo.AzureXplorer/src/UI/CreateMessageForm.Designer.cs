namespace TalraRo.AzureXplorer.UI
{
    partial class CreateMessageForm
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
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.Button closeButton;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMessageForm));
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.bindingSource = new System.Windows.Forms.BindingSource(this.components);
            this.ttlDaysUpDown = new System.Windows.Forms.NumericUpDown();
            this.ttlDaysLabel = new System.Windows.Forms.Label();
            this.ttlHoursLabel = new System.Windows.Forms.Label();
            this.ttlHoursUpDown = new System.Windows.Forms.NumericUpDown();
            this.ttlMinutesLabel = new System.Windows.Forms.Label();
            this.ttlMinutesUpDown = new System.Windows.Forms.NumericUpDown();
            this.ttlSecondsLabel = new System.Windows.Forms.Label();
            this.ttlSecondsUpDown = new System.Windows.Forms.NumericUpDown();
            this.saveButton = new System.Windows.Forms.Button();
            closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label messageLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label ttlLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlDaysUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlHoursUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlMinutesUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlSecondsUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // messageLabel
            // 
            resources.ApplyResources(messageLabel, "messageLabel");
            messageLabel.Name = "messageLabel";
            // 
            // ttlLabel
            // 
            resources.ApplyResources(ttlLabel, "ttlLabel");
            ttlLabel.Name = "ttlLabel";
            // 
            // messageTextBox
            // 
            this.messageTextBox.AcceptsReturn = true;
            resources.ApplyResources(this.messageTextBox, "messageTextBox");
            this.messageTextBox.DataBindings.Add(new System.Windows.Forms.Binding("Text", this.bindingSource, "MessageText", true));
            this.messageTextBox.Name = "messageTextBox";
            this.messageTextBox.TextChanged += new System.EventHandler(this.messageTextBox_TextChanged);
            this.messageTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.messageTextBox_KeyDown);
            // 
            // bindingSource
            // 
            this.bindingSource.DataSource = typeof(CreateMessageModel);
            // 
            // ttlDaysUpDown
            // 
            resources.ApplyResources(this.ttlDaysUpDown, "ttlDaysUpDown");
            this.ttlDaysUpDown.Maximum = new decimal(new int[] { 7, 0, 0, 0 });
            this.ttlDaysUpDown.Name = "ttlDaysUpDown";
            this.ttlDaysUpDown.Value = new decimal(new int[] { 7, 0, 0, 0 });
            // 
            // ttlDaysLabel
            // 
            resources.ApplyResources(this.ttlDaysLabel, "ttlDaysLabel");
            this.ttlDaysLabel.Name = "ttlDaysLabel";
            // 
            // ttlHoursLabel
            // 
            resources.ApplyResources(this.ttlHoursLabel, "ttlHoursLabel");
            this.ttlHoursLabel.Name = "ttlHoursLabel";
            // 
            // ttlHoursUpDown
            // 
            resources.ApplyResources(this.ttlHoursUpDown, "ttlHoursUpDown");
            this.ttlHoursUpDown.Maximum = new decimal(new int[] { 23, 0, 0, 0 });
            this.ttlHoursUpDown.Name = "ttlHoursUpDown";
            // 
            // ttlMinutesLabel
            // 
            resources.ApplyResources(this.ttlMinutesLabel, "ttlMinutesLabel");
            this.ttlMinutesLabel.Name = "ttlMinutesLabel";
            // 
            // ttlMinutesUpDown
            // 
            resources.ApplyResources(this.ttlMinutesUpDown, "ttlMinutesUpDown");
            this.ttlMinutesUpDown.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            this.ttlMinutesUpDown.Name = "ttlMinutesUpDown";
            // 
            // ttlSecondsLabel
            // 
            resources.ApplyResources(this.ttlSecondsLabel, "ttlSecondsLabel");
            this.ttlSecondsLabel.Name = "ttlSecondsLabel";
            // 
            // ttlSecondsUpDown
            // 
            resources.ApplyResources(this.ttlSecondsUpDown, "ttlSecondsUpDown");
            this.ttlSecondsUpDown.Maximum = new decimal(new int[] { 59, 0, 0, 0 });
            this.ttlSecondsUpDown.Name = "ttlSecondsUpDown";
            // 
            // saveButton
            // 
            resources.ApplyResources(this.saveButton, "saveButton");
            this.saveButton.Name = "saveButton";
            this.saveButton.UseVisualStyleBackColor = true;
            this.saveButton.Click += new System.EventHandler(this.saveButton_Click);
            // 
            // CreateMessageForm
            // 
            this.AcceptButton = this.saveButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = closeButton;
            this.Controls.Add(this.saveButton);
            this.Controls.Add(this.ttlSecondsLabel);
            this.Controls.Add(this.ttlSecondsUpDown);
            this.Controls.Add(this.ttlMinutesLabel);
            this.Controls.Add(this.ttlMinutesUpDown);
            this.Controls.Add(this.ttlHoursLabel);
            this.Controls.Add(this.ttlHoursUpDown);
            this.Controls.Add(this.ttlDaysLabel);
            this.Controls.Add(this.ttlDaysUpDown);
            this.Controls.Add(ttlLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(this.messageTextBox);
            this.Controls.Add(messageLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateMessageForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateMessageForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.bindingSource)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlDaysUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlHoursUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlMinutesUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ttlSecondsUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox messageTextBox;
        private System.Windows.Forms.NumericUpDown ttlDaysUpDown;
        private System.Windows.Forms.NumericUpDown ttlHoursUpDown;
        private System.Windows.Forms.NumericUpDown ttlMinutesUpDown;
        private System.Windows.Forms.NumericUpDown ttlSecondsUpDown;
        private System.Windows.Forms.Button saveButton;
        private System.Windows.Forms.BindingSource bindingSource;
        private System.Windows.Forms.Label ttlDaysLabel;
        private System.Windows.Forms.Label ttlHoursLabel;
        private System.Windows.Forms.Label ttlMinutesLabel;
        private System.Windows.Forms.Label ttlSecondsLabel;
    }
}
