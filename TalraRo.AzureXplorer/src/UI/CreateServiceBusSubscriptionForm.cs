/*
 * Modal dialog that collects a name, a time-to-live, a lock duration and four flags for a new
 * subscription under the given topic, and passes them to CreateServiceBusSubscriptionController.
 * OK is enabled only while the trimmed name is non-empty. Pressing it locks the inputs and starts
 * the create request. The callback then either closes the dialog with OK or unlocks the inputs and
 * shows the error.
 */
using TalraRo.AzureXplorer.Common;
using Microsoft.ServiceBus.Messaging;
using System;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateServiceBusSubscriptionForm : System.Windows.Forms.Form
    {
        public CreateServiceBusSubscriptionForm(IServiceNamespaceProperties props, TopicDescription topic)
        {
            InitializeComponent();

            // Built once here. okButton_Click sends every create request through it, so it must
            // exist before the first click.
            this.Controller = new CreateServiceBusSubscriptionController(props, topic);
            // Falls back to the system icon-title font when the shell returns none. It is set
            // after InitializeComponent, so it replaces the designer font.
            this.Font = (VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont);
        }

        public CreateServiceBusSubscriptionController Controller { get; private set; }

        /// <summary>
        /// A name made only of whitespace counts as empty, matching the trimmed value that is sent.
        /// </summary>
        private void EnableOkButton()
        {
            this.okButton.Enabled =
                this.pathTextBox.Text.Trim().Length > 0;
        }

        private void CreateServiceBusSubscriptionForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to pathTextBox.TextChanged in InitializeComponent, so every edit rechecks whether
        /// OK may be pressed.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Inputs are locked while the request runs so a second click cannot create the
            // subscription twice.
            this.pathTextBox.Enabled = false;
            this.okButton.Enabled = false;
            this.Cursor = System.Windows.Forms.Cursors.AppStarting;

            // Both spinners are read as seconds; lock duration is capped at 1000000 by the
            // designer.
            decimal ttlTicks = this.ttlNumericUpDown.Value * TimeSpan.TicksPerSecond;
            // Example: 10 seconds gives 100,000,000 ticks and a 10 second TimeSpan. A tick count
            // at or above TimeSpan.MaxValue.Ticks is clamped to MaxValue, because casting a
            // decimal beyond the long range would throw OverflowException.
            TimeSpan ttl = ttlTicks >= TimeSpan.MaxValue.Ticks ? TimeSpan.MaxValue : TimeSpan.FromTicks((long)ttlTicks);
            // The trimmed name is sent, so leading and trailing spaces never reach the request.
            // The callback receives either an exception or the result.
            this.Controller.CreateSubscription(
                this.pathTextBox.Text.Trim(),
                ttl,
                TimeSpan.FromSeconds((double)this.lockDurationNumericUpDown.Value),
                this.deadLetteringCheckBox.Checked,
                this.deadLetteringFilterCheckBox.Checked,
                this.requiresSessionsCheckBox.Checked,
                this.batchedCheckBox.Checked,
                (exc, result) =>
                {
                    // The request may complete after the dialog has been closed.
                    if (this.IsDisposed)
                        return;

                    this.Cursor = System.Windows.Forms.Cursors.Default;
                    // A null result without an exception also counts as failure and shows the
                    // generic message.
                    if (exc == null && result != null)
                    {
                        // Setting DialogResult on a modal form closes it, so no explicit Close is
                        // needed.
                        this.DialogResult = System.Windows.Forms.DialogResult.OK;
                    }
                    else
                    {
                        // After a failure the name box is unlocked, and OK is re-enabled only if
                        // the name is still non-empty, so the user can correct it and retry.
                        this.pathTextBox.Enabled = true;
                        this.EnableOkButton();
                        // A controller exception shows its own message. A null result with no
                        // exception shows the resource message.
                        VsMessageBox.Show(exc == null ? Resources.CannotCreateServiceBusSubscription : exc.Message, null, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
                    }
                });
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.Windows.Forms.TextBox pathTextBox;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.NumericUpDown ttlNumericUpDown;
        private System.Windows.Forms.NumericUpDown lockDurationNumericUpDown;
        private System.Windows.Forms.CheckBox deadLetteringCheckBox;
        private System.Windows.Forms.CheckBox deadLetteringFilterCheckBox;
        private System.Windows.Forms.CheckBox requiresSessionsCheckBox;
        private System.Windows.Forms.CheckBox batchedCheckBox;

        /// <summary>
        /// Labels and the cancel button are locals because no other code touches them. AcceptButton
        /// makes Enter run okButton_Click, and cancelButton's DialogResult.Cancel lets Escape close
        /// the dialog.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateServiceBusSubscriptionForm));
            System.Windows.Forms.Button cancelButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Label nameLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label ttlLabel = new System.Windows.Forms.Label();
            System.Windows.Forms.Label lockDurationLabel = new System.Windows.Forms.Label();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.okButton = new System.Windows.Forms.Button();
            this.ttlNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.lockDurationNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.deadLetteringCheckBox = new System.Windows.Forms.CheckBox();
            this.deadLetteringFilterCheckBox = new System.Windows.Forms.CheckBox();
            this.requiresSessionsCheckBox = new System.Windows.Forms.CheckBox();
            this.batchedCheckBox = new System.Windows.Forms.CheckBox();
            ((System.ComponentModel.ISupportInitialize)(this.ttlNumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lockDurationNumericUpDown)).BeginInit();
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
            // lockDurationLabel
            // 
            resources.ApplyResources(lockDurationLabel, "lockDurationLabel");
            lockDurationLabel.Name = "lockDurationLabel";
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
            // deadLetteringCheckBox
            // 
            resources.ApplyResources(this.deadLetteringCheckBox, "deadLetteringCheckBox");
            this.deadLetteringCheckBox.Name = "deadLetteringCheckBox";
            this.deadLetteringCheckBox.UseVisualStyleBackColor = true;
            // 
            // deadLetteringFilterCheckBox
            // 
            resources.ApplyResources(this.deadLetteringFilterCheckBox, "deadLetteringFilterCheckBox");
            this.deadLetteringFilterCheckBox.Name = "deadLetteringFilterCheckBox";
            this.deadLetteringFilterCheckBox.UseVisualStyleBackColor = true;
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
            // CreateServiceBusSubscriptionForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.batchedCheckBox);
            this.Controls.Add(this.requiresSessionsCheckBox);
            this.Controls.Add(this.deadLetteringFilterCheckBox);
            this.Controls.Add(this.deadLetteringCheckBox);
            this.Controls.Add(this.lockDurationNumericUpDown);
            this.Controls.Add(lockDurationLabel);
            this.Controls.Add(this.ttlNumericUpDown);
            this.Controls.Add(ttlLabel);
            this.Controls.Add(cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(nameLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CreateServiceBusSubscriptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.CreateServiceBusSubscriptionForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ttlNumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lockDurationNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
