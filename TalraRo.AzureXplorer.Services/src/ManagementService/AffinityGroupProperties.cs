/*
 * Holds the hosted services and storage accounts of an affinity group as two settable lists; the
 * class carries data only, and nothing here fills the lists or guards them against null.
 */
namespace TalraRo.AzureXplorer.Services.ManagementService {
    using System.Web;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Reflection;

    #region --Properties--

    #region --AffinityGroup--
    [Obfuscation(Feature = "properties renaming")]
    public class AffinityGroupProperties {

        public List<HostedService> HostedServices { get; set; }

        public List<SubscriptionStorageAccount> StorageAccounts { get; set; }
    }
    #endregion
    #endregion
}
