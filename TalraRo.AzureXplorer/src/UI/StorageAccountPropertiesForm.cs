/*
 * A modal dialog shows a storage account connection in a property grid and checks the account name
 * and key before it closes with OK. The designer binds the grid's SelectedObject to the binding
 * source's Connection property. On load, the binding source is pointed at the controller's model,
 * so the grid edits that model's connection. The OK handler reads the connection back from the
 * model and validates it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.AzureXplorer;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI {
    internal partial class StorageAccountPropertiesForm : Form {

        public StorageAccountPropertiesController Controller { get; private set; }
        
        public StorageAccountPropertiesForm(StorageAccountPropertiesController controller) {
            InitializeComponent();
            Controller = controller;
            // Uses the shell font when one is returned, otherwise the system icon title font.
            Font = VSXtra.Shell.VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        void ConnectionPropertiesForm_Load(object sender, EventArgs e) {
            // This must run after the constructor has set Controller.
            bindingSource.DataSource = Controller.Model;
        }

        /// <summary>
        /// Closes the dialog with DialogResult.OK only when the input passes; a refusal keeps it open.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e){

            var connection = Controller.Model.Connection;

            // The checks run in order, so only the first failing check shows its message.
            if (string.IsNullOrEmpty(connection.AccountName)) {
                VSXtra.Shell.VsMessageBox.Show(Resources.InvalidAccountName, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.None;
                return;
            }

            if (string.IsNullOrEmpty(connection.AccountKey)) {
                VSXtra.Shell.VsMessageBox.Show(Resources.InvalidAccountKey, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.None;
                return;
            }

            // The account key must be valid Base64; the decoded bytes are discarded, only a
            // failure matters.
            try {
                Convert.FromBase64String(connection.AccountKey);
            }
            catch (FormatException) {
                VSXtra.Shell.VsMessageBox.Show(Resources.InvalidAccountKey, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.None;
                return;
            }

            // Reached only with a non-empty name and a Base64 key. For example, the key "abc" has
            // a length that is not a multiple of four, so decoding throws and this line is never
            // reached.
            DialogResult = DialogResult.OK;
        }
    }
}
