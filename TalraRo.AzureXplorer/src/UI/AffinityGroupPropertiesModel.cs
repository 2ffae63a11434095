using TalraRo.AzureXplorer.Services.ManagementService;

namespace TalraRo.AzureXplorer.UI
{
    internal class AffinityGroupPropertiesModel
    {
        public AffinityGroupPropertiesModel(AffinityGroup affinityGroup)
        {
            this.AffinityGroup = affinityGroup;
        }

        public AffinityGroup AffinityGroup { get; private set; }

        /// <summary>
        /// The group's hosted services and storage accounts; null until loaded.
        /// </summary>
        public AffinityGroupProperties Properties { get; set; }
    }
}
