using System.Collections.Generic;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class AddAffinityGroupModel
    {
        private string groupName;

        public AddAffinityGroupModel(ISubscriptionProperties subscription)
        {
            this.Subscription = subscription;
            this.Locations = new List<Location>();
        }

        public ISubscriptionProperties Subscription { get; private set; }

        /// <summary>
        /// The dialog asks only for a label; unless set, the group is named after it.
        /// </summary>
        public string GroupName
        {
            get { return this.groupName ?? (this.GroupLabel == null ? null : this.GroupLabel.Trim()); }
            set { this.groupName = value; }
        }

        public string GroupLabel { get; set; }

        public string GroupDescription { get; set; }

        public List<Location> Locations { get; private set; }

        public Location SelectedLocation { get; set; }

        /// <summary>
        /// The group created by the dialog; null until creation succeeds.
        /// </summary>
        public AffinityGroup AffinityGroup { get; set; }
    }
}
