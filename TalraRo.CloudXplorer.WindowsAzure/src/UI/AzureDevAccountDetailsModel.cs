/*
 * Holds the account name, key and group name edited for a local development storage account, and
 * turns them into an IStorageAccountInfo through the factory registered for the WindowsAzureDev
 * account type.
 */
using System.Reflection;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    // AzureDevAccountDetailsModel

    [Obfuscation(Feature = "properties renaming")]
    internal class AzureDevAccountDetailsModel
    {
        public string AccountName
        {
            get;
            set;
        }

        public string AccountKey
        {
            get;
            set;
        }

        public string GroupName
        {
            get;
            set;
        }

        public AzureDevAccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // With no existing account, a fixed default development account name and key are
            // filled in. GroupName is never set here and stays null until assigned.
            if (accountInfo != null)
            {
                this.AccountName = accountInfo.AccountName;
                this.AccountKey = accountInfo.AccountKey;
            }
            else
            {
                this.AccountName = "devstoreaccount1";
                this.AccountKey = "Eby8vdM02xNOcqFlqUwJPLlmEtlCDXJ1OUzFT50uSRZ6IFsuFq2UVErCz4I6tq/K1SZFPTOtr/KBHBeksoGMGw==";
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfoFactory factory = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzureDev);

            // The group name is passed through, while the two null arguments and false are the
            // same for every account built here.
            return factory.CreateAccountInfo(this.AccountName, this.AccountKey,
                null, null, this.GroupName, false); 
        }
    }
}
