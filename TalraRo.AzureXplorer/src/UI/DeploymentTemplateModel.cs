/*
 * Holds the state of a deployment into one slot of a hosted service. Subscription and hosted
 * service are fixed by the constructor. Slot, deployment, package container, package blob, package
 * URL and configuration text can be reassigned. All of them except the three constructor values
 * start null.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
	[Obfuscation(Feature = "properties renaming")]
	class DeploymentTemplateModel {
		public DeploymentTemplateModel(ISubscriptionProperties subcription, HostedService hostedService, DeploymentSlot slot) {
			this.Slot = slot;
			this.Subscription = subcription;
			this.HostedService = hostedService;
		}

		/// <summary>
		/// Unlike the other two constructor values, the slot can be changed later.
		/// </summary>
		public DeploymentSlot Slot { get; set; }

		public Deployment Deployment { get; set; }

		public HostedService HostedService { get; private set; }

		public ISubscriptionProperties Subscription { get; private set; }

		public Container PackageContainer { get; set; }

		public string Config { get; set; }

		public string PackageUrl { get; set; }

		public Blob PackageBlob { get; set; }
	}
}
