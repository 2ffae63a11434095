/*
 * Edit state for a deployment's configuration. The slot is fixed when the model is built, and the
 * configuration text can be replaced.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class ConfigureDeploymentModel
    {
        public DeploymentSlot Slot
        {
            get;
            private set;
        }

        public string Configuration
        {
            get;
            set;
        }

        public ConfigureDeploymentModel(DeploymentSlot slot, string config)
        {
            Slot = slot;
            Configuration = config;
        }
    }
}
