namespace TalraRo.CloudXplorer.UI {
    partial class FatalExceptionForm {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FatalExceptionForm));
            this.stackTraceLabel = new System.Windows.Forms.Label();
            this.messageTextBox = new System.Windows.Forms.TextBox();
            this.sendButton = new System.Windows.Forms.Button();
            this.abortButton = new System.Windows.Forms.Button();
            this.restartButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            System.Windows.Forms.Label messageDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label traceDescLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
            panel.SuspendLayout();
            this.SuspendLayout();
            // 
            // label
            // 
            resources.ApplyResources(label, "label");
            label.Name = "label";
            // 
            // messageDescLabel
            // 
            resources.ApplyResources(messageDescLabel, "messageDescLabel");
            messageDescLabel.Name = "messageDescLabel";
            // 
            // traceDescLabel
            // 
            resources.ApplyResources(traceDescLabel, "traceDescLabel");
            traceDescLabel.Name = "traceDescLabel";
            // 
            // panel
            // 
            resources.ApplyResources(panel, "panel");
            panel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            panel.Controls.Add(this.stackTraceLabel);
            panel.Name = "panel";
            // 
            // stackTraceLabel
            // 
            resources.ApplyResources(this.stackTraceLabel, "stackTraceLabel");
            this.stackTraceLabel.Name = "stackTraceLabel";
            // 
            // messageTextBox
            // 
            resources.ApplyResources(this.messageTextBox, "messageTextBox");
            this.messageTextBox.Name = "messageTextBox";
            // 
            // sendButton
            // 
            resources.ApplyResources(this.sendButton, "sendButton");
            this.sendButton.Name = "sendButton";
            this.sendButton.UseVisualStyleBackColor = true;
            this.sendButton.Click += new System.EventHandler(this.sendButton_Click);
            // 
            // abortButton
            // 
            resources.ApplyResources(this.abortButton, "abortButton");
            this.abortButton.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.abortButton.Name = "abortButton";
            this.abortButton.UseVisualStyleBackColor = true;
            // 
            // restartButton
            // 
            resources.ApplyResources(this.restartButton, "restartButton");
            this.restartButton.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.restartButton.Name = "restartButton";
            this.restartButton.UseVisualStyleBackColor = true;
            // 
            // FatalExceptionForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.restartButton);
            this.Controls.Add(this.abortButton);
            this.Controls.Add(this.sendButton);
            this.Controls.Add(panel);
            this.Controls.Add(traceDescLabel);
            this.Controls.Add(this.messageTextBox);
            this.Controls.Add(messageDescLabel);
            this.Controls.Add(label);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FatalExceptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.FeedbackForm_Load);
            panel.ResumeLayout(false);
            panel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox messageTextBox;
        private System.Windows.Forms.Label stackTraceLabel;
        private System.Windows.Forms.Button sendButton;
        private System.Windows.Forms.Button abortButton;
        private System.Windows.Forms.Button restartButton;
    }
}
