using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Linq;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Helpers
{
    /// <summary>
    /// Reads a .publishsettings file: each subscription of each publish profile, with the profile's
    /// management certificate installed in the current user's personal store.
    /// </summary>
    internal static class PublishSettingsHelper
    {
        public static List<ISubscriptionProperties> ParsePublishSettings(string path)
        {
            var result = new List<ISubscriptionProperties>();
            foreach (var profile in XDocument.Load(path).Root.Elements("PublishProfile"))
            {
                var certificate = InstallCertificate((string)profile.Attribute("ManagementCertificate"));
                foreach (var subscription in profile.Elements("Subscription"))
                {
                    result.Add(new SubscriptionProperties
                    {
                        SubscriptionId = (string)subscription.Attribute("Id"),
                        DisplayName = (string)subscription.Attribute("Name"),
                        Certificate = certificate == null ? null : (SubscriptionCertificate)certificate.Clone()
                    });
                }
            }
            return result;
        }

        private static SubscriptionCertificate InstallCertificate(string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            var certificate = new X509Certificate2(Convert.FromBase64String(data), string.Empty,
                X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            try
            {
                store.Add(certificate);
            }
            finally
            {
                store.Close();
            }
            return new SubscriptionCertificate
            {
                IsStoreCertificate = true,
                StoreName = StoreName.My,
                StoreLocation = StoreLocation.CurrentUser,
                Thumbprint = certificate.Thumbprint
            };
        }
    }
}
