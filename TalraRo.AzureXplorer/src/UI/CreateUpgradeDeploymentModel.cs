/*
 * Holds the values a deployment create-or-upgrade dialog edits. Slot, subscription and the
 * existing deployment are fixed at construction, and every other field is settable.
 */
using System;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature="properties renaming")]
    internal class CreateUpgradeDeploymentModel
    {
        public DeploymentSlot Slot { get; private set; }

        public ISubscriptionProperties Subscription { get; private set; }

        public Deployment Deployment { get; private set; }

        public string DeploymentName { get; set; }

        public string DeploymentLabel { get; set; }

        public string PackageFile { get; set; }

        public string PackageUrl { get; set; }

        public string ConfigFile { get; set; }

        public string ConfigUrl { get; set; }

        public string Config { get; set; }

        public string RoleName { get; set; }

        public bool AutoStart { get; set; }

        public CreateUpgradeDeploymentModel(ISubscriptionProperties subscription, DeploymentSlot slot, Deployment deployment)
        {
            this.Slot = slot;
            this.Deployment = deployment;
            this.Subscription = subscription;

            // The role name starts as the all-roles resource string rather than a specific role.
            this.RoleName = Resources.All;

            // With an existing deployment its name and label are copied; with null, a new GUID
            // string becomes the name and the label stays null.
            if (this.Deployment != null)
            {
                this.DeploymentName = this.Deployment.Name;
                this.DeploymentLabel = this.Deployment.Label;
            }
            else
            {
                this.DeploymentName = Guid.NewGuid().ToString();
            }
        }
    }
}
