/*
 * Holds the subscription given at construction and a settable Server for adding an SQL server.
 */
using TalraRo.AzureXplorer.Services.ManagementService;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class AddSqlServerModel
    {
        public AddSqlServerModel(ISubscriptionProperties subscription)
        {
            this.Subscription = subscription;
        }

        public ISubscriptionProperties Subscription { get; private set; }

        public SqlAzureServer Server { get; set; }
    }
}
