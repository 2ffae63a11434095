using System;
using System.Security.Cryptography.X509Certificates;

namespace TalraRo.AzureXplorer.Common
{
    /// <summary>
    /// Where a management certificate is found: in an X509 store by thumbprint, or in a file by path.
    /// </summary>
    [Serializable]
    public class SubscriptionCertificate : ICloneable
    {
        public bool IsStoreCertificate { get; set; }

        public StoreName StoreName { get; set; }

        public StoreLocation StoreLocation { get; set; }

        public string Thumbprint { get; set; }

        public string Path { get; set; }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
