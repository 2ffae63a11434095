using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Form for prompting for Windows Azure subscription properties.
    /// </summary>
    internal partial class SubscriptionPropertiesForm : Form
    {
        /// <summary>
        /// Controller for this form.
        /// </summary>
        public SubscriptionPropertiesController Controller { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="SubscriptionPropertiesForm"/> class.
        /// </summary>
        /// <param name="controller">Controller for this form.</param>
        public SubscriptionPropertiesForm(SubscriptionPropertiesController controller)
        {
            this.InitializeComponent();

            this.Controller = controller;

            // GetShellFont may return null, in which case the system icon title font is used.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        private void SubscriptionPropertiesForm_Load(object sender, EventArgs e)
        {
            // The designer binds only the model type; the controller's instance replaces it here
            // so the grid edits the real subscription.
            this.bindingSource.DataSource = this.Controller.Model;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var subscription = this.Controller.Model.Subscription;

            if (string.IsNullOrEmpty(subscription.SubscriptionId))
            {
                VsMessageBox.Show(Resources.InvalidSubscription, icon: MessageBoxIcon.Error);
                // The dialog stays open so the user can correct the input.
                this.DialogResult = DialogResult.None;
                return;
            }

            // Remove leading and trailing white-space characters from the subscription.
            ((SubscriptionProperties)this.Controller.Model.Subscription).SubscriptionId = this.Controller.Model.Subscription.SubscriptionId.Trim();

            var certificate = subscription.Certificate;
            if (null == certificate)
            {
                VsMessageBox.Show(Resources.InvalidCertificate, icon: MessageBoxIcon.Error);
                this.DialogResult = DialogResult.None;
                return;
            }

            // A file certificate needs a path and a store certificate needs a thumbprint; only the
            // one that applies is checked.
            if ((!certificate.IsStoreCertificate && string.IsNullOrEmpty(certificate.Path))
                || (certificate.IsStoreCertificate && string.IsNullOrEmpty(certificate.Thumbprint)))
            {
                VsMessageBox.Show(Resources.InvalidCertificate, icon: MessageBoxIcon.Error);
                this.DialogResult = DialogResult.None;
                return;
            }

            this.DialogResult = DialogResult.OK;
        }
    }
}
