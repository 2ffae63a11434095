using System.Net;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Edits a firewall rule: its name and either an address range or the client's detected
    /// address. The name of an existing rule cannot change.
    /// </summary>
    internal class EditFirewallRuleForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox();
        private readonly CheckBox autoDetectCheckBox = new CheckBox { Text = "Detect the client's address" };
        private readonly TextBox startTextBox = new TextBox();
        private readonly TextBox endTextBox = new TextBox();
        private readonly Button okButton = new Button { DialogResult = DialogResult.OK };
        private readonly Button cancelButton = new Button();

        public EditFirewallRuleController Controller { get; private set; }

        public EditFirewallRuleForm(SqlAzureFirewallRule rule)
        {
            Controller = new EditFirewallRuleController(rule);
            var table = DialogLayout.Begin(this, "Firewall Rule", okButton, cancelButton);
            DialogLayout.Row(table, "Name:", nameTextBox);
            DialogLayout.Row(table, string.Empty, autoDetectCheckBox);
            DialogLayout.Row(table, "Start IP address:", startTextBox);
            DialogLayout.Row(table, "End IP address:", endTextBox);

            var model = Controller.Model;
            nameTextBox.Text = model.Name;
            nameTextBox.ReadOnly = model.IsEditing;
            startTextBox.Text = model.StartIpAddress;
            endTextBox.Text = model.EndIpAddress;
            nameTextBox.TextChanged += (sender, e) => EnableControls();
            startTextBox.TextChanged += (sender, e) => EnableControls();
            endTextBox.TextChanged += (sender, e) => EnableControls();
            autoDetectCheckBox.CheckedChanged += (sender, e) => EnableControls();
            okButton.Click += (sender, e) =>
            {
                model.Name = nameTextBox.Text;
                model.AutoDetect = autoDetectCheckBox.Checked;
                model.StartIpAddress = startTextBox.Text;
                model.EndIpAddress = endTextBox.Text;
            };
            EnableControls();
        }

        private void EnableControls()
        {
            IPAddress address;
            startTextBox.Enabled = endTextBox.Enabled = !autoDetectCheckBox.Checked;
            okButton.Enabled = nameTextBox.Text.Trim().Length > 0 && (autoDetectCheckBox.Checked ||
                (IPAddress.TryParse(startTextBox.Text.Trim(), out address) && IPAddress.TryParse(endTextBox.Text.Trim(), out address)));
        }
    }
}
