/*
 * Dialog that collects a rule name, filter and action for the given topic subscription. It passes
 * the trimmed values to CreateServiceBusRuleController.CreateRule. All inputs stay locked until
 * the callback runs. On success it closes with OK. On failure the inputs are re-enabled and the
 * exception text, or a generic message, is shown.
 */
using System;
using System.Windows.Forms;
using Microsoft.ServiceBus.Messaging;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    sealed partial class CreateServiceBusRuleForm : Form
    {
		public CreateServiceBusRuleForm(IServiceNamespaceProperties props, TopicDescription topic, SubscriptionDescription subscription) {
			this.InitializeComponent();
			this.Controller = new CreateServiceBusRuleController(props, topic, subscription);
			this.Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
		}

	    public CreateServiceBusRuleController Controller { get; private set; }

	    private void EnableOkButton() {
			// All three fields must contain non-whitespace text. For example, a filter of only
			// spaces keeps OK disabled.
			this.okButton.Enabled = this.pathTextBox.Text.Trim().Length > 0 && this.filterTextBox.Text.Trim().Length > 0 && this.actionTextBox.Text.Trim().Length > 0;
		}

		private void CreateServiceBusRuleForm_Load(object sender, EventArgs e) {
		}

		private void textBox_TextChanged(object sender, EventArgs e) {
			this.EnableOkButton();
		}

		private void okButton_Click(object sender, EventArgs e) {
			this.pathTextBox.Enabled = false;
			this.filterTextBox.Enabled = false;
			this.actionTextBox.Enabled = false;
			this.okButton.Enabled = false;
			this.Cursor = Cursors.AppStarting;
			this.Controller.CreateRule(this.pathTextBox.Text.Trim(), this.filterTextBox.Text.Trim(), this.actionTextBox.Text.Trim(), (exc, result) => {
				if (this.IsDisposed)
					return;
				this.Cursor = Cursors.Default;
				// A null result with no exception still counts as failure.
				if (exc == null && result != null) {
					this.DialogResult = DialogResult.OK;
				}
				else {
					this.pathTextBox.Enabled = true;
					this.filterTextBox.Enabled = true;
					this.actionTextBox.Enabled = true;
					this.EnableOkButton();
					// CannotCreateServiceBusRule covers the case with no exception, where there is
					// no message to show.
					VsMessageBox.Show(exc == null ? Resources.CannotCreateServiceBusRule : exc.Message, icon: MessageBoxIcon.Stop);
				}
			});
		}
    }
}
