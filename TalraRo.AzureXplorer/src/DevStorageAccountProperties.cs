using System;
using System.ComponentModel;
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer
{
    /// <summary>
    /// Property editor settings for the local development storage account: the account name and
    /// key are the fixed development ones, only the host and the retries can be edited.
    /// </summary>
    [Obfuscation(Feature = "properties renaming")]
    public class DevStorageAccountProperties : IStorageAccountProperties, ICloneable
    {
        public const string DevAccountName = "devstoreaccount1";
        public const string DevAccountKey = "Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg==";
        public const string DefaultHost = "127.0.0.1";

        public DevStorageAccountProperties()
        {
            Host = DefaultHost;
        }

        [Browsable(false)]
        public string AccountName
        {
            get { return DevAccountName; }
        }

        [Browsable(false)]
        public string AccountKey
        {
            get { return DevAccountKey; }
        }

        [DisplayName("Host"),
        Description("Specifies the host of the development storage."),
        Category("Connection"),
        DefaultValue(DefaultHost)]
        public string Host { get; set; }

        [Description("Specifies how many times operations will be retried."),
        DefaultValue(0), DisplayName("# of Retries"), Category("Misc")]
        public int Retries { get; set; }

        public IStorageAccount ToStorageAccount()
        {
            return new StorageAccount(DevAccountName, DevAccountKey, true)
            {
                Retries = Retries,
                DomainName = string.IsNullOrEmpty(Host) ? DefaultHost : Host
            };
        }

        public static DevStorageAccountProperties FromStorageAccount(IStorageAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            return new DevStorageAccountProperties
            {
                Host = string.IsNullOrEmpty(account.DomainName) ? DefaultHost : account.DomainName,
                Retries = account.Retries
            };
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
