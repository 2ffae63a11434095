using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Represents and provides access to a deployment in the Windows Azure fabric.
    /// </summary>
    [Serializable]
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    public class Deployment
    {
        private ISubscriptionProperties Subscription { get; set; }
        private HostedService HostedService { get; set; }

        public Deployment(ISubscriptionProperties subscription, HostedService hostedService, string name)
        {
            // All three arguments are checked here, so the request methods use them without
            // checking.
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            if (hostedService == null)
            {
                throw new ArgumentNullException("hostedService");
            }

            // An empty name is also rejected, and it is still reported as ArgumentNullException.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
            this.Subscription = subscription;
            this.HostedService = hostedService;

            // RoleInstances starts empty and its setter is private, so it is never null.
            this.RoleInstances = new List<RoleInstance>();
        }

        public string Url { get; set; }
        public string Label { get; set; }

        #region Public properties

        /// <summary>
        /// Gets the name of the deployment.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the configuration for this deployment. When getting information from a service this property contains
        /// a Base-64 encoded copy of the configuration. When sending new configuration to a service before it'll be sent as is.
        /// </summary>
        public string Configuration { get; set; }

        /// <summary>
        /// Gets the internally referenced id. Useful when using the <see cref="FabricController"/> API's.
        /// </summary>
        public string PrivateId { get; internal set; }

        /// <summary>
        /// Gets the environment used by this deployment.
        /// </summary>
        public DeploymentSlot Slot { get; internal set; }

        /// <summary>
        /// Gets the number of update domains.
        /// </summary>
        public int UpgradeDomainCount { get; internal set; }

        /// <summary>
        /// Gets the deployment status of the deployment.
        /// </summary>
        public DeploymentStatus Status { get; set; }

        /// <summary>
        /// Gets a value indicating whether the deployment is locked or not.
        /// </summary>
        public bool IsLocked { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether rollback is allowed or not.
        /// </summary>
        public bool RollbackAllowed { get; internal set; }

        /// <summary>
        /// Gets the role instances.
        /// </summary>
        public List<RoleInstance> RoleInstances { get; private set; }

        #endregion

        /// <summary>
        /// Rollback this deployment.
        /// </summary>
        /// <returns></returns>
        public string Rollback()
        {
            // The slot is sent as its lowercased enum name, e.g. DeploymentSlot.Production becomes
            // "production".
            HttpWebRequest request = ManagementRequest.RollbackDeployment(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant());
            return RequestHelper.SendDeploymentRequest(request, null);
        }

        /// <summary>
        /// Delete this deployment from the fabric.
        /// </summary>
        /// <returns></returns>
        public string Delete()
        {
            HttpWebRequest request = ManagementRequest.DeleteDeployment(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant());
            return RequestHelper.SendDeploymentRequest(request, null);
        }

        /// <summary>
        /// Swaps one deployment to the other.
        /// </summary>
        /// <param name="other">Deployment object representing the other environment.</param>
        /// <returns>Requestid.</returns>
        public string Swap(Deployment other)
        {
            System.IO.Stream bodyStream;
            // The production deployment's name always goes in the first position, whichever of the
            // two this is called on. A null other sends null for its position.
            HttpWebRequest request = ManagementRequest.SwapDeployment(Subscription, HostedService.Name, Slot == DeploymentSlot.Production ? Name : (other == null ? null : other.Name), Slot == DeploymentSlot.Production ? (other == null ? null : other.Name) : Name, out bodyStream);
            return RequestHelper.SendDeploymentRequest(request, bodyStream);
        }

        public string Configure(string config)
        {
            // An empty configuration is rejected, and it is reported as ArgumentNullException.
            if (string.IsNullOrEmpty(config)) throw new ArgumentNullException("config");

            System.IO.Stream bodyStream;
            HttpWebRequest request = ManagementRequest.ConfigureDeployment(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant(), config, out bodyStream);
            return RequestHelper.SendDeploymentRequest(request, bodyStream);
        }

        /// <summary>
        /// Resumes this deployment.
        /// </summary>
        /// <returns>A request id.</returns>
        public string Resume()
        {
            // Resume and Suspend send the same status request with different target states.
            return UpdateStatus(DeploymentStatus.Running);
        }

        /// <summary>
        /// Suspends this deployment.
        /// </summary>
        /// <returns>A request id.</returns>
        public string Suspend()
        {
            return UpdateStatus(DeploymentStatus.Suspended);
        }

        /// <summary>
        /// Updates the status of this deployment.
        /// </summary>
        /// <param name="status">The new status.</param>
        /// <returns>A request id.</returns>
        private string UpdateStatus(DeploymentStatus status)
        {
            System.IO.Stream bodyStream;
            // Every slot-based request here lowercases the slot name in the same way.
            HttpWebRequest request = ManagementRequest.UpdateDeploymentStatus(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant(), status, out bodyStream);
            return RequestHelper.SendDeploymentRequest(request, bodyStream);
        }

        /// <summary>
        /// Reboot a given role instance within a deployment slot.
        /// </summary>
        /// <param name="roleInstance">Name of the role instance to be rebooted.</param>
        /// <returns>Request Id.</returns>
        public string Reboot(string roleInstance)
        {
            HttpWebRequest request = ManagementRequest.RebootRoleInstance(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant(), roleInstance);
            // Unlike Rollback and Delete, this sends an empty stream as the body rather than null.
            // roleInstance is not checked here.
            return RequestHelper.SendDeploymentRequest(request, new MemoryStream());
        }

        /// <summary>
        /// Reimage a given role instance within a deployment slot.
        /// </summary>
        /// <param name="roleInstance">Name of the role instance to be re-imaged.</param>
        /// <returns>Request Id.</returns>
        public string Reimage(string roleInstance)
        {
            HttpWebRequest request = ManagementRequest.ReimageRoleInstance(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant(), roleInstance);
            // Same empty body as Reboot.
            return RequestHelper.SendDeploymentRequest(request, new MemoryStream());
        }

        /// <summary>
        /// Upgrades the deployment and all its services to a new package, published in an Azure storage blob and
        /// with an updated configuration.
        /// </summary>
        /// <param name="deploymentLabel">Value to uniquely identify the deployment when listing the deployments associated with the hosted service.</param>
        /// <param name="packageUrl">The URL of the blob holding the service package.</param>
        /// <param name="config">The Base-64 encoded service configuration file for the deployment.</param>
        /// <param name="roleName">The name of this role to upgrade. <code>null</code> to upgrade all roles.</param>
        /// <returns>Request Id.</returns>
        public string Upgrade(string deploymentLabel, string packageUrl, string config, string roleName)
        {
            if (string.IsNullOrEmpty(deploymentLabel)) throw new ArgumentNullException("deploymentLabel");
            if (string.IsNullOrEmpty(packageUrl)) throw new ArgumentNullException("packageUrl");
            if (string.IsNullOrEmpty(config)) throw new ArgumentNullException("config");

            if (!packageUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
                !packageUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                packageUrl = "http://" + packageUrl;
            }

            System.IO.Stream bodyStream;
            HttpWebRequest request = ManagementRequest.UpgradeDeployment(Subscription, HostedService.Name, Slot.ToString().ToLowerInvariant(), deploymentLabel, packageUrl, config, roleName, out bodyStream);
            return RequestHelper.SendDeploymentRequest(request, bodyStream);
        }
    }
}
