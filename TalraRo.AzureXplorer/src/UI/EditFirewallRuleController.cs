/*
 * Controller that wraps the firewall rule it is given in a new edit model, exposed as Model.
 */
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class EditFirewallRuleController
    {
        public EditFirewallRuleModel Model { get; private set; }

        public EditFirewallRuleController(SqlAzureFirewallRule rule)
        {
            this.Model = new EditFirewallRuleModel(rule);
        }
    }
}
