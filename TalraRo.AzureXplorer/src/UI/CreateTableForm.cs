/*
 * A dialog that asks for a table name and creates the table through the controller. OK stays
 * disabled while the trimmed name is empty. Clicking OK locks the input and shows a busy cursor
 * until the controller's callback arrives. The callback either closes the dialog with OK or
 * restores the input and shows the error.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using VSXtra.Shell;

using TalraRo.AzureXplorer;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class CreateTableForm : Form
    {
        private CreateTableController _controller;

        public CreateTableForm(CreateTableController controller)
        {
            InitializeComponent();

            _controller = controller;
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        private void EnableOkButton()
        {
            // A name of only whitespace counts as empty: for example, "   " trims to length 0 and
            // disables OK.
            okButton.Enabled = textBox.Text.Trim().Length > 0;
        }

        #region Event Handlers

        private void CreateTableForm_Load(object sender, EventArgs e)
        {
        }

        private void textBox_TextChanged(object sender, EventArgs e)
        {
            EnableOkButton();
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            // Disabling both controls stops a second CreateTable from starting while the first is
            // still running.
            textBox.Enabled = false;
            okButton.Enabled = false;
            this.Cursor = Cursors.AppStarting;

            // The callback can arrive after the user has cancelled and the form has been disposed,
            // so it checks IsDisposed before it touches any control.
            _controller.CreateTable(textBox.Text.Trim(), delegate(Exception exc, object result)
            {
                //Instead of CancelAsync
                if (this.IsDisposed)
                    return;

                this.Cursor = Cursors.Default;
                if (exc == null && result != null)
                {
                    // Setting DialogResult on a modal form closes it.
                    this.DialogResult = DialogResult.OK;
                    return;
                }

                textBox.Enabled = true;
                EnableOkButton();

                // If there is no exception but the result is null, the generic resource message is
                // shown instead.
                string message = exc == null
                               ? Resources.CannotCreateTable
                               : exc.Message;

                VsMessageBox.Show(message, null,
                                  MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
        }

        #endregion
    }
}
