using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Edits the service configuration (.cscfg) of a deployment slot.
    /// </summary>
    internal class ConfigureDeploymentController
    {
        public ConfigureDeploymentModel Model { get; private set; }

        public ConfigureDeploymentController(DeploymentSlot slot, string configuration)
        {
            Model = new ConfigureDeploymentModel(slot, configuration);
        }

        public DialogResult ShowDialog()
        {
            using (var form = new ConfigureDeploymentForm(this))
            {
                return DialogHelper.ShowDialog(form);
            }
        }
    }

    internal class ConfigureDeploymentForm : Form
    {
        public ConfigureDeploymentForm(ConfigureDeploymentController controller)
        {
            var okButton = new Button { DialogResult = DialogResult.OK };
            var cancelButton = new Button();
            var table = DialogLayout.Begin(this, "Configure " + controller.Model.Slot + " Deployment", okButton, cancelButton);
            var textBox = DialogLayout.Row(table, "Configuration:", new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                Height = 320,
                Text = controller.Model.Configuration
            });
            textBox.Width = 560;
            okButton.Click += (sender, e) => controller.Model.Configuration = textBox.Text;
        }
    }
}
