/*
 * Edits the certificate reference in the controller's model, either as a file path on tab 0 or as
 * a store location, store name and thumbprint on tab 1. Load copies the model into the matching
 * tab and selects it. Each input handler then recomputes whether OK and the store browse button
 * are enabled. OK writes back only the active tab's values and closes with DialogResult.OK. Store
 * browse opens the chosen X509Store and copies the thumbprint of the picked certificate into the
 * thumbprint box.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using System.Linq;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class CertificateTypeEditorForm : Form
    {
        /// <summary>
        /// Its Model.Certificate is read on load and changed in place on OK. It is set only by the
        /// constructor.
        /// </summary>
        public CertificateTypeEditorController Controller { get; private set; }

        public CertificateTypeEditorForm(CertificateTypeEditorController controller)
        {
            InitializeComponent();
            
            this.Controller = controller;
            this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
        }

        private void EnableBrowseStoreButton()
        {
            // The store click handler builds the store from both combo indexes plus one, so an
            // unselected combo (-1) would give the enum value 0. Keeping the button disabled
            // avoids that.
            this.browseStoreButton.Enabled = this.certStoreLocationComboBox.SelectedIndex >= 0 && this.certStoreNameComboBox.SelectedIndex >= 0;
        }

        private void EnableOKButton()
        {
            // Only the fields on the active tab are required.
            this.okButton.Enabled = (this.tabControl.SelectedIndex == 0 && this.certPathTextBox.Text.Trim().Length > 0) ||
                                    (this.tabControl.SelectedIndex == 1 && this.certStoreLocationComboBox.SelectedIndex >= 0 &&
                                        this.certStoreNameComboBox.SelectedIndex >= 0 && this.certThumbprintTextBox.Text.Trim().Length > 0);
        }

        private void CertificateTypeEditorForm_Load(object sender, EventArgs e)
        {
            var subCert = this.Controller.Model.Certificate;
            if (subCert.IsStoreCertificate)
            {
                // Combo indexes are enum value minus one, since StoreLocation and StoreName start
                // at 1. Out-of-range values leave no selection, which keeps OK and browse
                // disabled.
                var value = (int)subCert.StoreLocation - 1;
                this.certStoreLocationComboBox.SelectedIndex = value >= 0 && value < this.certStoreLocationComboBox.Items.Count ? value : -1;
                value = (int)subCert.StoreName - 1;
                this.certStoreNameComboBox.SelectedIndex = value >= 0 && value < this.certStoreNameComboBox.Items.Count ? value : -1;

                this.certThumbprintTextBox.Text = subCert.Thumbprint;
                // Changing the tab raises SelectedIndexChanged, which recomputes the OK state.
                this.tabControl.SelectedIndex = 1;
            }
            else
            {
                this.certPathTextBox.Text = subCert.Path;
                // Setting the path text raises TextChanged when the text differs, which recomputes
                // the OK state for tab 0.
                this.tabControl.SelectedIndex = 0;
            }
        }

        private void browseButton_Click(object sender, EventArgs e)
        {
            VsUIShell.SetWaitCursor();

            if (this.openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                // The new text raises TextChanged, so OK is enabled once a file is chosen.
                this.certPathTextBox.Text = this.openFileDialog.FileName;
            }
        }

        private void certPathTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            var subCert = this.Controller.Model.Certificate;
            // Only the active tab's values are written. The other mode's fields in the model are
            // left as they were.
            if (this.tabControl.SelectedIndex == 0)
            {
                subCert.IsStoreCertificate = false;
                // The path is trimmed the same way EnableOKButton checks it, so a blank or
                // whitespace-only path never reaches this line.
                subCert.Path = this.certPathTextBox.Text.Trim();
            }
            else
            {
                subCert.IsStoreCertificate = true;
                // This is the inverse of the load mapping, index plus one.
                subCert.StoreLocation = (StoreLocation)(this.certStoreLocationComboBox.SelectedIndex + 1);
                subCert.StoreName = (StoreName)(this.certStoreNameComboBox.SelectedIndex + 1);
                subCert.Thumbprint = this.certThumbprintTextBox.Text.Trim();
            }

            // The caller can test DialogResult.OK to know the model was updated.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void certStoreLocationComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
            // Either combo affects both checks, so both buttons are recomputed.
            this.EnableBrowseStoreButton();
        }

        private void certStoreNameComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
            this.EnableBrowseStoreButton();
        }

        private void certThumbprintTextBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOKButton();
        }

        private void browseStoreButton_Click(object sender, EventArgs e)
        {
            // For example, location index 0 becomes StoreLocation.CurrentUser (1), and name index
            // 4 becomes StoreName.My (5).
            var s = new X509Store((StoreName)(this.certStoreNameComboBox.SelectedIndex + 1), (StoreLocation)(this.certStoreLocationComboBox.SelectedIndex + 1));
            // OpenExistingOnly never creates a store, so opening a missing store throws.
            try
            {
                s.Open(OpenFlags.OpenExistingOnly);
            }
            catch (CryptographicException ex)
            {
                MessageBox.Show(this, ex.Message, this.Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The store was never opened, so it is not closed here.
                return;
            }
            try
            {
                // Cancelling returns an empty collection, so FirstOrDefault yields null and the
                // thumbprint stays unchanged.
                var cert = X509Certificate2UI.SelectFromCollection(s.Certificates, null, null, X509SelectionFlag.SingleSelection).Cast<X509Certificate2>().FirstOrDefault();
                if (cert != null)
                {
                    // Setting the thumbprint raises TextChanged, which re-enables OK when the
                    // store combos are also set.
                    this.certThumbprintTextBox.Text = cert.Thumbprint;
                }
            }
            finally
            {
                // The finally block closes the store whether the selection returns or throws.
                s.Close();
            }
        }
    }
}
