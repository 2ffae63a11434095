/*
 * Edit model for an account form: copies fields out of a stored account record and builds a new
 * SimpleDB account record from the edited values.
 */
using System;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.SimpleDB;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    internal class AccountDetailsModel
    {
        public string AccountName { get; set; }

        public string AccountKey { get; set; }

        public bool UseHttps { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public string Region { get; set; }

        public AccountDetailsModel(IStorageAccountInfo accountInfo)
        {
            // A different IStorageAccountInfo implementation makes the cast throw; null passes,
            // leaving every property at its default.
            StorageAccountInfo info = (StorageAccountInfo)accountInfo;
            if (null != info)
            {
                this.AccountName = info.AccountName;
                this.AccountKey = info.AccountKey;
                this.UseHttps = info.UseHttps;
                this.DisplayName = info.DisplayName;
                this.GroupName = info.GroupName;
                // A null AdditionalInfo becomes an empty Region.
                this.Region = info.AdditionalInfo ?? String.Empty;
            }
        }

        public IStorageAccountInfo ToStorageAccountInfo()
        {
            IStorageAccountInfoFactory f = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AmazonSimpleDB);
            // Name and key are trimmed; Region is copied as entered.
            IStorageAccountInfo info = f.CreateAccountInfo(this.AccountName.Trim(), this.AccountKey.Trim(), this.UseHttps);
            info.AdditionalInfo = this.Region;
            // Blank or whitespace-only display and group names leave whatever the factory set;
            // others are trimmed, e.g. "  Prod " becomes "Prod".
            if (false == String.IsNullOrWhiteSpace(this.DisplayName))
            {
                info.DisplayName = this.DisplayName.Trim();
            }
            if (false == String.IsNullOrWhiteSpace(this.GroupName))
            {
                info.GroupName = this.GroupName.Trim();
            }
            return info;
        }
    }
}
