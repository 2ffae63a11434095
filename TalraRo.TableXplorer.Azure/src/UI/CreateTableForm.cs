using System;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// Asks for a table name and creates the table; OK closes the dialog once the service has
    /// created it.
    /// </summary>
    internal class CreateTableForm : DpiAwareForm
    {
        private readonly TextBox textBox;
        private readonly Button okButton;

        public CreateTableForm(IStorageAccount account)
        {
            Controller = new CreateTableController(account);

            Text = "Create Table";
            Font = SystemFonts.DialogFont;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(360, 100);

            var label = new Label { Text = "Table name:", Location = new Point(12, 15), AutoSize = true };
            textBox = new TextBox { Name = "textBox", Location = new Point(100, 12), Size = new Size(248, 23) };
            okButton = new Button { Name = "okButton", Text = "OK", Location = new Point(192, 64), Size = new Size(75, 25), Enabled = false };
            var cancelButton = new Button { Text = "Cancel", Location = new Point(273, 64), Size = new Size(75, 25), DialogResult = DialogResult.Cancel };
            textBox.TextChanged += (sender, e) => okButton.Enabled = textBox.Text.Trim().Length > 0;
            okButton.Click += okButton_Click;
            Controls.AddRange(new Control[] { label, textBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        public CreateTableController Controller { get; private set; }

        /// <summary>
        /// Input stays disabled while the table is created; a failure shows the service's message
        /// and enables it again.
        /// </summary>
        private void okButton_Click(object sender, EventArgs e)
        {
            textBox.Enabled = okButton.Enabled = false;
            Cursor = Cursors.AppStarting;
            Controller.CreateTable(textBox.Text.Trim(), exc =>
            {
                if (IsDisposed)
                {
                    return;
                }

                Cursor = Cursors.Default;
                if (exc == null)
                {
                    DialogResult = DialogResult.OK;
                    return;
                }

                textBox.Enabled = okButton.Enabled = true;
                TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(exc), Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
        }
    }
}
