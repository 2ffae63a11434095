/*
 * Holds an Amazon S3 account's name, secret key and connection options, and keeps the key
 * protected with Windows DPAPI when stored. Binary serialization always protects the key for the
 * current user. Save and Load use XML, where the key is either protected under a chosen scope or
 * plain Base64 of its UTF-8 bytes. Equality and hashing use only the account name, which lets
 * PersistenceManager find accounts from a name-only instance.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3
{
    [Serializable]
    public class S3StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<S3StorageAccountInfo>
    {
        /// <summary>
        /// Builds an instance with a name and no key, used as a lookup value since equality ignores
        /// the key.
        /// </summary>
        internal S3StorageAccountInfo(string accountName) : this(accountName, null)
        {
            
        }

        /// <summary>
        /// Rejects a null or empty name, since equality, hashing and ToString rely on it. The key
        /// may be null, and HTTPS starts off.
        /// </summary>
        public S3StorageAccountInfo(string accountName, string accountKey)
        {
            if (string.IsNullOrEmpty(accountName))
            {
                throw new ArgumentNullException("accountName");
            }

            AccountName = accountName;
            AccountKey = accountKey;
            UseHttps = false;
        }

        /// <summary>
        /// Reverses GetObjectData: the Base64 key is unprotected under CurrentUser scope, so only
        /// the Windows user who wrote it can read it back. An empty stored key leaves AccountKey
        /// null. GroupName, DomainName and AdditionalInfo are not stored, so they stay null.
        /// </summary>
        protected S3StorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            AccountName = info.GetString("Name");

            string storedKey = info.GetString("Key");

            if (!string.IsNullOrEmpty(storedKey))
            {
                AccountKey = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(storedKey), null,
                    DataProtectionScope.CurrentUser));
            }

            UseHttps = info.GetBoolean("UseHttps");
            IsReadOnly = info.GetBoolean("IsReadOnly");
            DisplayName = info.GetString("DisplayName");
        }

        public Uri BaseUri
        {
            // Built on each read from the US Standard region endpoint, with the scheme chosen by
            // UseHttps.
            get { return new Uri((UseHttps ? "https://" : "http://") + S3Region.USStandard.Endpoint); }
        }

        public string AccountName { get; private set; }

        public string AccountKey { get; set; }

        public bool UseHttps { get; set; }

        public bool IsReadOnly { get; set; }

        public string AdditionalInfo { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public string DomainName { get; set; }

        /// <summary>
        /// Another S3StorageAccountInfo is compared by name; anything else uses the base reference
        /// equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            S3StorageAccountInfo x = obj as S3StorageAccountInfo;
            return x != null ? Equals(x) : base.Equals(obj);
        }

        /// <summary>
        /// The comparison is case-sensitive, so "Data" and "data" count as different accounts; the
        /// key and options are ignored.
        /// </summary>
        public bool Equals(S3StorageAccountInfo other)
        {
            return string.Equals(AccountName, other.AccountName, StringComparison.InvariantCulture);
        }

        public override string ToString()
        {
            return !string.IsNullOrEmpty(DisplayName) ? DisplayName : AccountName;
        }

        public string ToQualifiedString()
        {
            // Appends the provider label from resources in parentheses after the result of
            // ToString.
            return string.Format("{0} ({1})", ToString(), Resources.AmazonS3);
        }

        public override int GetHashCode()
        {
            return AccountName.GetHashCode();
        }

        /// <summary>
        /// Makes a shallow copy; every property is a string or a bool, so the clone shares no
        /// mutable state.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// The key is UTF-8 encoded, protected for the current user and stored as Base64.
        /// GroupName, DomainName and AdditionalInfo are not written.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("Key", Convert.ToBase64String(
                ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(AccountKey),
                    null,
                    DataProtectionScope.CurrentUser)));
            info.AddValue("UseHttps", UseHttps);
            info.AddValue("DisplayName", DisplayName);
            info.AddValue("IsReadOnly", IsReadOnly);
        }

        /// <summary>
        /// encrypt chooses between DPAPI protection and plain UTF-8 bytes, and userScope picks
        /// CurrentUser or LocalMachine scope. Load must get the same two flags to read the key
        /// back. DisplayName is not written.
        /// </summary>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", AccountName));
            element.Add(new XElement("Key", Convert.ToBase64String(
                encrypt
                    ? ProtectedData.Protect(
                        Encoding.UTF8.GetBytes(AccountKey),
                        null,
                        userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
                        : Encoding.UTF8.GetBytes(AccountKey))));
            element.Add(new XElement("UseHttps", UseHttps));
            element.Add(new XElement("IsReadOnly", IsReadOnly));
        }

        /// <summary>
        /// Returns null unless both Name and Key exist and are non-empty. UseHttps is true only for
        /// a case-insensitive "true". IsReadOnly is set only when its element exists; otherwise the
        /// factory's value stands.
        /// </summary>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            XElement keyNode = element.Element("Key");
            XElement nameNode = element.Element("Name");
            XElement useHttpsNode = element.Element("UseHttps");
            XElement isReadOnlyNode = element.Element("IsReadOnly");

            if (nameNode == null || string.IsNullOrEmpty(nameNode.Value) || keyNode == null ||
                string.IsNullOrEmpty(keyNode.Value))
            {
                return null;
            }

            S3StorageAccountInfoFactory factory = new S3StorageAccountInfoFactory();

            IStorageAccountInfo accountInfo = factory.CreateAccountInfo(
                nameNode.Value,
                Encoding.UTF8.GetString((decrypt
                    ? ProtectedData.Unprotect(Convert.FromBase64String(keyNode.Value), null,
                        userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
                    : Convert.FromBase64String(keyNode.Value))),
                useHttpsNode != null && "true".Equals(useHttpsNode.Value, StringComparison.OrdinalIgnoreCase));

            if (isReadOnlyNode != null)
            {
                accountInfo.IsReadOnly = "true".Equals(isReadOnlyNode.Value, StringComparison.OrdinalIgnoreCase);
            }
            return accountInfo;
        }

        /// <summary>
        /// Copies the name, the key and the HTTPS and read-only flags. DisplayName, GroupName,
        /// DomainName and AdditionalInfo keep their current values.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            AccountName = accountInfo.AccountName;
            AccountKey = accountInfo.AccountKey;
            UseHttps = accountInfo.UseHttps;
            IsReadOnly = accountInfo.IsReadOnly;
        }
    }
}
