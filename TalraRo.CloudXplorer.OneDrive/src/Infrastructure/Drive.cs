/*
 * Represents one drive of a OneDrive account as a pairing of the storage account with its
 * DriveProperties, and serializes both objects. Equality combines account equality with
 * DriveProperties equality, which compares ids only and ignores case. So two drives of the same
 * account whose ids differ only in case are equal even when their names differ. Uri builds the
 * drive address from the account's endpoint.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    [Serializable]
    public class Drive : ISerializable, IEquatable<Drive>
    {
        /// <summary>
        /// Both the account and the properties are required; null for either throws.
        /// </summary>
        internal Drive(IStorageAccount account, DriveProperties properties)
        {
            if (account == null) throw new ArgumentNullException("account");
            if (properties == null) throw new ArgumentNullException("properties");

            Account = account;
            Properties = properties;
        }

        protected Drive(SerializationInfo info, StreamingContext context)
        {
            Account = (IStorageAccount) info.GetValue("Account", typeof (IStorageAccount));
            Properties = (DriveProperties) info.GetValue("Properties", typeof (DriveProperties));
        }

        public IStorageAccount Account { get; private set; }
        public DriveProperties Properties { get; private set; }

        public string Uri
        {
            get
            {
                // The drive name is appended as is, without escaping, after a '/' separator.
                return OneDriveStorage.GetEndpoint(Account) + "/" + Properties.Name;
            }
        }

        public bool Equals(Drive other)
        {
            // Depends on Account.Equals and on DriveProperties.Equals, the latter comparing ids
            // only.
            return Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var eq = obj as Drive;

            if (eq != null)
                return Equals(eq);

            // For a non-Drive argument this falls to object.Equals, which is reference equality
            // and so returns false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the account hash and the properties hash with XOR.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        public string Name
        {
            get { return Properties.Name; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }
    }
}
