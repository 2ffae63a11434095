/*
 * Event arguments carrying one deployment status, set at construction and read-only afterwards.
 */
using System;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class DeploymentStatusChangedEventArgs : EventArgs
    {
        public DeploymentStatus Status { get; private set; }

        public DeploymentStatusChangedEventArgs(DeploymentStatus status)
        {
            this.Status = status;
        }
    }
}
