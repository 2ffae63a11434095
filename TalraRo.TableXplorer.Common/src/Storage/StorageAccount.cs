using System;

namespace TalraRo.TableXplorer.Common.Storage
{
    /// <summary>
    /// A configured account: the provider's account info and the account type that picks the
    /// provider. Names and equality come from the account info.
    /// </summary>
    public class StorageAccount : IStorageAccount, ICloneable, IEquatable<StorageAccount>
    {
        public StorageAccount(IStorageAccountInfo accountInfo, StorageAccountType type)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException("accountInfo");
            }
            AccountInfo = accountInfo;
            Type = type;
        }

        public IStorageAccountInfo AccountInfo { get; private set; }

        public StorageAccountType Type { get; private set; }

        public string DisplayName
        {
            get { return AccountInfo.DisplayName; }
        }

        public string GroupName
        {
            get { return AccountInfo.GroupName; }
        }

        /// <summary>
        /// Copies the other account's settings into this one, so references to it stay valid.
        /// </summary>
        public void Assign(StorageAccount account)
        {
            AccountInfo.Assign(account.AccountInfo);
            AccountInfo.DisplayName = account.AccountInfo.DisplayName;
            AccountInfo.GroupName = account.AccountInfo.GroupName;
            Type = account.Type;
        }

        public object Clone()
        {
            return new StorageAccount((IStorageAccountInfo)((ICloneable)AccountInfo).Clone(), Type);
        }

        public bool Equals(StorageAccount other)
        {
            return other != null && Type == other.Type && AccountInfo.Equals(other.AccountInfo);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StorageAccount);
        }

        public override int GetHashCode()
        {
            return AccountInfo.GetHashCode() ^ Type.GetHashCode();
        }

        public override string ToString()
        {
            return AccountInfo.ToString();
        }
    }
}
