/*
 * Collects a name in a modal dialog and passes it to a CreateDomainController built from the
 * storage account. Each edit of the text box re-checks whether OK may be used. Clicking OK locks
 * the input, trims the name and calls CreateTable; its completion callback either ends the dialog
 * with OK or unlocks the input and shows the error.
 */
using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.Properties;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal partial class CreateDomainForm : DpiAwareForm
    {
        public CreateDomainController Controller { get; private set; }

        #region Constructors

        public CreateDomainForm(IStorageAccount account)
        {
            InitializeComponent();

            this.Controller = new CreateDomainController(account);

            this.Font = System.Drawing.SystemFonts.DialogFont;
        }

        #endregion
        #region Controls' Events

        private void EnableOkButton()
        {
            // A name of only spaces counts as empty, so "   " leaves OK disabled.
            this.okButton.Enabled = (this.textBox.Text.Trim().Length > 0);
        }

        private void CreateDomainForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            this.EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Disable the form
            this.textBox.Enabled = this.okButton.Enabled = false;
            this.Cursor = Cursors.AppStarting;

            // The callback gets null on success and the exception on failure.
            this.Controller.CreateTable(this.textBox.Text.Trim(), exc =>
            {
                // The callback can run after the dialog was closed and disposed, when its controls
                // must not be touched.
                if (this.IsDisposed) return;

                // Re-enable the form
                this.Cursor = Cursors.Default;

                if (exc == null)
                {
                    this.DialogResult = DialogResult.OK;
                    return;
                }
                
                // Unlocking the input lets the user correct the name and retry.
                this.textBox.Enabled = true;
                this.EnableOkButton();
                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(exc), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });            
        }

        #endregion
    }
}
