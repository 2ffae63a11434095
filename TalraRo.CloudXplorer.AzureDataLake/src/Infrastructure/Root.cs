/*
 * Represents the top of a Data Lake account: an account paired with the properties that give its
 * name, both required and non-null. Uri is the account's base URI as text. Equality and hashing
 * combine Account and Properties. Serialization writes both parts under the keys "Account" and
 * "Properties", and the protected constructor reads them back from the same keys.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    [Serializable]
    public class Root : ISerializable, IEquatable<Root>
    {
        public IStorageAccount Account { get; private set; }

        public BaseProperties Properties { get; private set; }

        internal Root(IStorageAccount account, BaseProperties properties)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            this.Account = account;
            this.Properties = properties;
        }

        protected Root(SerializationInfo info, StreamingContext context)
        {
            this.Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            this.Properties = (BaseProperties)info.GetValue("Properties", typeof(BaseProperties));
        }

        public string Uri
        {
            get { return this.Account.AccountInfo.BaseUri.ToString(); }
        }

        public bool Equals(Root other)
        {
            // BaseProperties does not override Equals, so the result depends on the runtime type
            // of Properties; for a FileProperties instance it compares names, ignoring case.
            return this.Account.Equals(other.Account) && this.Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var root = obj as Root;
            return root != null ? this.Equals(root) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Built from the same two parts as Equals, so equal roots hash alike.
            return this.Account.GetHashCode() ^ this.Properties.GetHashCode();
        }

        public string Name
        {
            get { return this.Properties.Name; }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", this.Account);
            info.AddValue("Properties", this.Properties);
        }
    }
}
