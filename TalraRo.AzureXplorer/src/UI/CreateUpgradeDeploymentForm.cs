using System.IO;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Asks for the package (.cspkg) and configuration (.cscfg) of a new deployment, or of an
    /// upgrade of the given one, with its name, label, the role to upgrade and whether it starts.
    /// </summary>
    internal class CreateUpgradeDeploymentForm : Form
    {
        private readonly TextBox nameTextBox = new TextBox();
        private readonly TextBox labelTextBox = new TextBox();
        private readonly TextBox packageTextBox = new TextBox();
        private readonly TextBox configTextBox = new TextBox();
        private readonly TextBox roleTextBox = new TextBox();
        private readonly CheckBox autoStartCheckBox = new CheckBox { Text = "Start the deployment", Checked = true };
        private readonly Button okButton = new Button();
        private readonly Button cancelButton = new Button();

        public CreateUpgradeDeploymentController Controller { get; private set; }

        public CreateUpgradeDeploymentForm(ISubscriptionProperties subscription, DeploymentSlot slot)
            : this(subscription, slot, null)
        {
        }

        public CreateUpgradeDeploymentForm(ISubscriptionProperties subscription, DeploymentSlot slot, Deployment deployment)
        {
            Controller = new CreateUpgradeDeploymentController(subscription, slot, deployment);
            var model = Controller.Model;
            var table = DialogLayout.Begin(this, (deployment == null ? "Create " : "Upgrade ") + slot + " Deployment", okButton, cancelButton);
            DialogLayout.Row(table, "Name:", nameTextBox).Text = model.DeploymentName;
            DialogLayout.Row(table, "Label:", labelTextBox).Text = model.DeploymentLabel;
            DialogLayout.Row(table, "Package file or URL:", packageTextBox);
            AddBrowseButton(table, packageTextBox, "Service packages (*.cspkg)|*.cspkg|All files (*.*)|*.*");
            DialogLayout.Row(table, "Configuration file:", configTextBox);
            AddBrowseButton(table, configTextBox, "Service configurations (*.cscfg)|*.cscfg|All files (*.*)|*.*");
            if (deployment != null)
            {
                DialogLayout.Row(table, "Role:", roleTextBox).Text = model.RoleName;
            }
            else
            {
                DialogLayout.Row(table, string.Empty, autoStartCheckBox);
            }

            okButton.Click += (sender, e) =>
            {
                model.DeploymentName = nameTextBox.Text.Trim();
                model.DeploymentLabel = labelTextBox.Text.Trim();
                var package = packageTextBox.Text.Trim();
                if (File.Exists(package))
                {
                    model.PackageFile = package;
                }
                else
                {
                    model.PackageUrl = package;
                }
                model.ConfigFile = configTextBox.Text.Trim();
                model.RoleName = roleTextBox.Text.Trim().Length > 0 ? roleTextBox.Text.Trim() : model.RoleName;
                model.AutoStart = autoStartCheckBox.Checked;
                if (Controller.LoadConfig(model.ConfigFile, exc => VsMessageBox.Show(exc.Message, icon: MessageBoxIcon.Stop)))
                {
                    DialogResult = DialogResult.OK;
                }
            };
        }

        private static void AddBrowseButton(TableLayoutPanel table, TextBox textBox, string filter)
        {
            var button = new Button { Text = "Browse...", AutoSize = true };
            button.Click += (sender, e) =>
            {
                using (var dialog = new OpenFileDialog { Filter = filter })
                {
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        textBox.Text = dialog.FileName;
                    }
                }
            };
            table.Controls.Add(new Label());
            table.Controls.Add(button);
        }
    }
}
