using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class ChangeSqlServerPasswordModel
    {
        public ChangeSqlServerPasswordModel(SqlAzureServer server)
        {
            this.Server = server;
        }

        public SqlAzureServer Server { get; private set; }
    }
}
