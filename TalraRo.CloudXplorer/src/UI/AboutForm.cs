/*
 * Shows the About dialog: the version is taken from the running assembly, and a status area shows
 * one of three license states. On load the version is merged into the label's format text and
 * SetLicenseInformation picks the state. The license button opens InstallLicenseForm. If that
 * dialog closes with OK, SetLicenseInformation runs again so the status shows the newly installed
 * license.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using TalraRo.CloudXplorer.UI.Properties;
using TalraRo.Licensing.Helpers;
using TalraRo.CloudXplorer.Common;


namespace TalraRo.CloudXplorer.UI
{
    class AboutForm : Form
    {
        public AboutForm()
        {
            InitializeComponent();
            FormHelper.Init(this);

            // All three status controls share one bold font built from the form's current font, so
            // they look alike whichever one is shown.
            licenseKeyTextBox.Font = evaluationLabel.Font = expiredLabel.Font = 
                new System.Drawing.Font(Font, System.Drawing.FontStyle.Bold);
        }

        private void SetLicenseInformation()
        {
            // Hiding all three first means a second call, after a license install, leaves only the
            // new state visible.
            expiredLabel.Visible = 
                evaluationLabel.Visible = licenseKeyTextBox.Visible = false;

            string licenseKey;
            if (LicenseHelper.IsEvaluation(out licenseKey))
            {
                DateTime eval = LicenseHelper.GetEvaluationExpirationDate();
                // The expiration date is compared with UtcNow. A date already past shows only the
                // expired label. A future date is inserted into the Evaluation resource format.
                if (eval < DateTime.UtcNow)
                {
                    expiredLabel.Visible = true;
                }
                else
                {
                    evaluationLabel.Text = string.Format(Resources.Evaluation, eval.ToShortDateString());
                    evaluationLabel.Visible = true;
                }
            }
            else
            {
                // When this is not an evaluation, the key returned through IsEvaluation's out
                // parameter is shown in the borderless read-only text box.
                licenseKeyTextBox.Text = licenseKey;
                licenseKeyTextBox.Visible = true;
            }
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            aboutLabel.Text = string.Format(aboutLabel.Text, version.Major, version.Minor, version.Build);
            SetLicenseInformation();
        }

        private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                // The link's displayed text is passed to Process.Start. The finally block restores
                // the cursor even if the start throws.
                System.Diagnostics.Process.Start((sender as LinkLabel).Text);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void licenseButton_Click(object sender, EventArgs e)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                using (var form = new InstallLicenseForm())
                {
                    if (form.ShowDialog(this) == DialogResult.OK)
                    {
                        SetLicenseInformation();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.aboutLabel = new System.Windows.Forms.Label();
            this.evaluationLabel = new System.Windows.Forms.Label();
            this.expiredLabel = new System.Windows.Forms.Label();
            this.licenseKeyTextBox = new System.Windows.Forms.TextBox();
            System.Windows.Forms.Button licenseButton = new System.Windows.Forms.Button();
            System.Windows.Forms.Button closeButton = new System.Windows.Forms.Button();
            System.Windows.Forms.LinkLabel linkLabel = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // licenseButton
            // 
            resources.ApplyResources(licenseButton, "licenseButton");
            licenseButton.Name = "licenseButton";
            licenseButton.UseVisualStyleBackColor = true;
            licenseButton.Click += new System.EventHandler(this.licenseButton_Click);
            // 
            // closeButton
            // 
            resources.ApplyResources(closeButton, "closeButton");
            closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            closeButton.Name = "closeButton";
            closeButton.UseVisualStyleBackColor = true;
            // 
            // linkLabel
            // 
            resources.ApplyResources(linkLabel, "linkLabel");
            linkLabel.Name = "linkLabel";
            linkLabel.TabStop = true;
            linkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabel_LinkClicked);
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            // 
            // aboutLabel
            // 
            resources.ApplyResources(this.aboutLabel, "aboutLabel");
            this.aboutLabel.Name = "aboutLabel";
            // 
            // evaluationLabel
            // 
            this.evaluationLabel.ForeColor = System.Drawing.Color.FromArgb(0, 192, 0);
            resources.ApplyResources(this.evaluationLabel, "evaluationLabel");
            this.evaluationLabel.Name = "evaluationLabel";
            // 
            // expiredLabel
            // 
            this.expiredLabel.ForeColor = System.Drawing.Color.FromArgb(192, 0, 0);
            resources.ApplyResources(this.expiredLabel, "expiredLabel");
            this.expiredLabel.Name = "expiredLabel";
            // 
            // licenseKeyTextBox
            // 
            this.licenseKeyTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.licenseKeyTextBox, "licenseKeyTextBox");
            this.licenseKeyTextBox.Name = "licenseKeyTextBox";
            this.licenseKeyTextBox.ReadOnly = true;
            // 
            // AboutForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = closeButton;
            this.Controls.Add(this.licenseKeyTextBox);
            this.Controls.Add(linkLabel);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.aboutLabel);
            this.Controls.Add(closeButton);
            this.Controls.Add(licenseButton);
            this.Controls.Add(this.expiredLabel);
            this.Controls.Add(this.evaluationLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.AboutForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label evaluationLabel;
        private System.Windows.Forms.Label aboutLabel;
        private System.Windows.Forms.Label expiredLabel;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.TextBox licenseKeyTextBox;
    }
}
