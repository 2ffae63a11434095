/*
 * Holds the diagnostics context for one role instance of a deployment. Subscription, deployment
 * and role instance are fixed by the constructor. The monitor configuration and the storage
 * account name and key are assigned later, and they are null until then.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using Microsoft.WindowsAzure.Diagnostics;

namespace TalraRo.AzureXplorer.UI
{
	[Obfuscation(Feature = "properties renaming")]
	sealed class DiagnosticsModel {
		public DiagnosticsModel(ISubscriptionProperties subscription, Deployment deployment, RoleInstance roleInstance) {
			this.Subscription = subscription;
			this.Deployment = deployment;
			this.RoleInstance = roleInstance;
		}

		public ISubscriptionProperties Subscription { get; private set; }

		public Deployment Deployment { get; private set; }

		public RoleInstance RoleInstance { get; private set; }

		public DiagnosticMonitorConfiguration Config { get; set; }

		public string AccountName { get; set; }

		public string AccountKey { get; set; }
	}
}
