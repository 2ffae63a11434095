/*
 * Holds a storage account's settings as plain properties whose DisplayName, Description, Category
 * and DefaultValue attributes tell a property grid how to label and group them. ToStorageAccount
 * and FromStorageAccount convert between these settings and an IStorageAccount, copying name, key,
 * retries, HTTPS flag and domain name each way. Clone gives an independent copy that can be edited
 * and then discarded.
 */
using System;
using System.Xml.Serialization;
using System.Linq.Expressions;
using System.Reflection;
using System.Xml.XPath;
using System.Windows.Forms;
using VSXtra.Shell;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Common;
using System.ComponentModel;

namespace TalraRo.AzureXplorer
{
    [Obfuscation(Feature = "properties renaming")]
    public class StorageAccountProperties : IStorageAccountProperties, ICloneable
    {
        public StorageAccountProperties() { }

        [DisplayName("Account Name"),
        Description("Please specify your account name."),
        Category("Authentication")]
        public string AccountName { get; set; }

        [DisplayName("Account Key"),
        Category("Authentication"),
        Description("Please specify your account key.")]
        public string AccountKey { get; set; }

        [Description("Whether or not to use secure HTTPS connections.")]
        [DisplayName("Use secure connection"), Category("Misc"),
            DefaultValue(false)]
        public bool UseHttps { get; set; }

        [Description("Specifies how many times operations will be retried."),
        DefaultValue(0), DisplayName("# of Retries"), Category("Misc")]
        public int Retries { get; set; }

        [DefaultValue(null)]
        [DisplayName("Domain name"),
        Description("Specifies the domain name of the service."),
        Category("Connection")]
        public string DomainName { get; set; }

        public IStorageAccount ToStorageAccount()
        {
            // The account name is lowercased on the way out, so "MyAccount" becomes "myaccount";
            // FromStorageAccount copies the name back exactly as the account reports it.
            return new StorageAccount(AccountName.ToLower(), AccountKey) { 
                UseHttps = UseHttps, 
                Retries = Retries, 
                DomainName = DomainName
            };
        }

        public static StorageAccountProperties FromStorageAccount(IStorageAccount account)
        {
            if (account == null)
                throw new ArgumentNullException("account");

            return new StorageAccountProperties
            {
                AccountName = account.AccountName,
                AccountKey = account.AccountKey,
                Retries = account.Retries,
                UseHttps = account.UseHttps,
                DomainName = account.DomainName
            };
        }

        public object Clone()
        {
            // A memberwise copy is enough here because every field is a string, bool or int, and
            // strings cannot be changed in place.
            return MemberwiseClone();
        }
    }


}
