/*
 * Dialog that asks for a container name and passes the trimmed text to CreateContainerController.
 * The input and OK button are locked while the asynchronous call runs. On failure they are
 * unlocked again and an error is shown.
 */
using System;
using System.Windows.Forms;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
	sealed partial class CreateContainerForm : Form
	{
		private CreateContainerController _controller;

		public CreateContainerForm(CreateContainerController controller) {
			this.InitializeComponent();
			_controller = controller;
			this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
		}

		private void EnableOkButton() {
			this.okButton.Enabled = this.textBox.Text.Trim().Length > 0;
		}

		private void CreateContainerForm_Load(object sender, EventArgs e) {
		}

		private void textBox_TextChanged(object sender, EventArgs e) {
			this.EnableOkButton();
		}

		private void okButton_Click(object sender, EventArgs e) {
			this.textBox.Enabled = false;
			this.okButton.Enabled = false;
			this.Cursor = Cursors.AppStarting;
			_controller.CreateContainer(this.textBox.Text.Trim(), (exc, result) => {
				if (this.IsDisposed)
					return;
				this.Cursor = Cursors.Default;
				// A null result without an exception also counts as failure and shows the generic
				// CannotCreateContainer text.
				if (exc == null && result != null) {
					// On a modally shown form, setting DialogResult closes it.
					this.DialogResult = DialogResult.OK;
				}
				else {
					this.textBox.Enabled = true;
					this.EnableOkButton();
					VsMessageBox.Show(exc == null ? Resources.CannotCreateContainer : exc.Message, icon: MessageBoxIcon.Stop);
				}
			});
		}
	}
}
