/*
 * Ties an IStorageAccountInfo to a StorageAccountType. The display properties just read through to
 * the info. Two accounts are equal when both the type and the info are equal, and the hash
 * combines the same two values. Clone gives a copy with its own info, while Assign overwrites this
 * account's existing info in place. Custom serialization stores the info and the type, the type as
 * an int.
 */
namespace TalraRo.CloudXplorer.Common.Storage
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class StorageAccount : IStorageAccount, ICloneable, ISerializable, IEquatable<StorageAccount>
    {
        public StorageAccount(IStorageAccountInfo accountInfo, StorageAccountType type)
        {
            if (accountInfo == null)
            {
                throw new ArgumentNullException("accountInfo");
            }

            this.AccountInfo = accountInfo;
            this.Type = type;
        }

        protected StorageAccount(SerializationInfo info, StreamingContext context)
        {
            // This must read the same keys that GetObjectData writes. The type is read back from
            // its int value.
            this.AccountInfo = (IStorageAccountInfo)info.GetValue("AccountInfo", typeof(IStorageAccountInfo));
            this.Type = (StorageAccountType)info.GetInt32("Type");
        }

        public string DisplayName
        {
            get { return this.AccountInfo.DisplayName; }
        }

        public string ExtendedDisplayName
        {
            get
            {
                return this.AccountInfo.ToQualifiedString();
            }
        }

        public string GroupName
        {
            get { return this.AccountInfo.GroupName; }
        }

        public bool IsReadOnly
        {
            get { return this.AccountInfo.IsReadOnly; }
        }

        public IStorageAccountInfo AccountInfo
        {
            get;
            private set;
        }

        public StorageAccountType Type
        {
            get;
            private set;
        }

        public override int GetHashCode()
        {
            // The hash uses the same two values as Equals, so equal accounts hash alike.
            return this.Type.GetHashCode() ^ this.AccountInfo.GetHashCode();
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                return this.DisplayName;
            }

            // This falls back to the info's own text when DisplayName is null or empty.
            return this.AccountInfo.ToString();
        }

        public override bool Equals(object obj)
        {
            var account = obj as StorageAccount;
            if (account != null)
            {
                return Equals(account);
            }

            // Any non-StorageAccount falls through to object.Equals, which compares references, so
            // it is never equal to this account.
            return base.Equals(obj);
        }

        public bool Equals(StorageAccount other)
        {
            return (other != null)
                && (other.Type == this.Type)
                && object.Equals(other.AccountInfo, this.AccountInfo);
        }

        /// <summary>
        /// This copies the other account's info into the existing info object, so anything holding
        /// that object sees the change. Type is not copied, and a null account throws.
        /// </summary>
        public void Assign(StorageAccount account)
        {
            var info = account.AccountInfo;
            this.AccountInfo.Assign(info);
            this.AccountInfo.DisplayName = info.DisplayName;
            this.AccountInfo.GroupName = info.GroupName;
            this.AccountInfo.AdditionalInfo = info.AdditionalInfo;
        }

        public object Clone()
        {
            var account = (StorageAccount)this.MemberwiseClone();
            // MemberwiseClone would share the info, so it is replaced with a clone. Edits to the
            // copy's info then leave the original alone.
            account.AccountInfo = (IStorageAccountInfo)this.AccountInfo.Clone();
            return account;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("AccountInfo", this.AccountInfo);
            info.AddValue("Type", (int)this.Type);
        }
    }
}
