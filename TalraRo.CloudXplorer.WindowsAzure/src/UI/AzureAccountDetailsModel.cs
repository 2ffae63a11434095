/*
 * Holds an Azure storage account's fields for editing. The constructor copies them from an
 * IStorageAccountInfo, and ToStorageAccountInfo builds a new one through the Azure factory
 * resolved from IoC, trimming the text on the way back.
 */
using System;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class AzureAccountDetailsModel
    {
        public string AccountName { get; set; }

        public string AccountKey { get; set; }

        public bool UseHttps { get; set; }
        
        public string DisplayName { get; set; }

        public string DomainName { get; set; }
        
        public string GroupName { get; set; }

        public AzureAccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // With a null account every property keeps its default, so the model starts empty.
            if (accountInfo != null)
            {
                AccountName = accountInfo.AccountName;
                AccountKey = accountInfo.AccountKey;
                DomainName = accountInfo.DomainName;
                UseHttps = accountInfo.UseHttps;
                DisplayName = accountInfo.DisplayName;
                GroupName = accountInfo.GroupName;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            var factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzure);

            // AccountName and AccountKey must be non-null, since they are trimmed without a check.
            // Optional fields become null when null or empty, but whitespace-only text such as "
            // " is not empty and arrives as "".
            return factory.CreateAccountInfo(
                AccountName.Trim(), 
                AccountKey.Trim(), 
                string.IsNullOrEmpty(DomainName) ? null : DomainName.Trim(),
                string.IsNullOrEmpty(DisplayName) ? null : DisplayName.Trim(), 
                string.IsNullOrEmpty(GroupName) ? null : GroupName.Trim(), 
                UseHttps);
        }
    }
}
