using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateQueueForm : Form
    {
        private readonly TextBox textBox = new TextBox();
        private readonly Button okButton = new Button { Enabled = false };
        private readonly Button cancelButton = new Button();
        private readonly CreateQueueController controller;

        public CreateQueueForm(CreateQueueController controller)
        {
            this.controller = controller;
            var table = DialogLayout.Begin(this, "Create Queue", okButton, cancelButton);
            DialogLayout.Row(table, "Queue name:", textBox);
            textBox.TextChanged += (sender, e) => okButton.Enabled = textBox.Text.Trim().Length > 0;
            okButton.Click += (sender, e) =>
            {
                textBox.Enabled = okButton.Enabled = false;
                Cursor = Cursors.AppStarting;
                this.controller.CreateQueue(textBox.Text.Trim(), (exc, result) =>
                {
                    if (IsDisposed)
                        return;
                    Cursor = Cursors.Default;
                    if (exc == null && result != null)
                    {
                        DialogResult = DialogResult.OK;
                    }
                    else
                    {
                        textBox.Enabled = okButton.Enabled = true;
                        VsMessageBox.Show(exc == null ? Resources.CannotCreateQueue : exc.Message, icon: MessageBoxIcon.Stop);
                    }
                });
            };
        }
    }
}
