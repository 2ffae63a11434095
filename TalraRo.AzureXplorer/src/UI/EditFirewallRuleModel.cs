/*
 * Holds the fields of the firewall rule dialog. A null rule leaves IsEditing false and the text
 * fields null. Otherwise the rule's name and IP range are copied, with the addresses turned into
 * strings.
 */
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class EditFirewallRuleModel
    {
        public bool IsEditing { get; private set; }
        public bool AutoDetect { get; set; }
        public string Name { get; set; }
        public string StartIpAddress { get; set; }
        public string EndIpAddress { get; set; }

        public EditFirewallRuleModel(SqlAzureFirewallRule rule)
        {
            if (rule != null)
            {
                IsEditing = true;

                Name = rule.Name;
                StartIpAddress = rule.StartIpAddress.ToString();
                EndIpAddress = rule.EndIpAddress.ToString();
            }
        }
    }
}
