/*
 * Holds the settings of one account of this storage type and carries them through binary
 * serialization, XML persistence, cloning and assignment. The account name is the identity: Equals
 * and GetHashCode both compare it ignoring case. Each persistence path carries its own subset of
 * properties. A value therefore survives only the paths that write it; DisplayName, for example,
 * is kept by binary serialization but not by Save.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Properties;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
    {
        public const string DefaultEndpoint = "www.amazon.com/clouddrive";

        internal StorageAccountInfo(string accountName)
            :this(accountName, null)
        {
        }

        /// <summary>
        /// Only the account name is stored, and UseHttps starts as true.
        /// </summary>
        public StorageAccountInfo(string accountName, string accountKey)
        {
            AccountName = accountName;
            UseHttps = true;
        }

        /// <summary>
        /// Chaining to the one-argument constructor sets the defaults first, and the stored values
        /// then overwrite them. The keys must match those written by GetObjectData.
        /// </summary>
        protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
            : this(null)
        {
            AccountName = info.GetString("Name");
            UseHttps = info.GetBoolean("UseHttps");
            IsReadOnly = info.GetBoolean("IsReadOnly");
            DisplayName = info.GetString("DisplayName");
        }

        /// <summary>
        /// A new Uri is built on each read, from DefaultEndpoint with the https scheme.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                return new Uri("https://" + DefaultEndpoint);
            }
        }

        public string AccountName { get; private set; }

        public string AccountKey { get; set; }

        public bool UseHttps { get; set; }

        public bool IsReadOnly { get; set; }

        public string AdditionalInfo { get; set; }

        public string DisplayName { get; set; }

        public string GroupName { get; set; }

        public string DomainName { get; set; }

        public override bool Equals(object obj)
        {
            var other = obj as StorageAccountInfo;
            if (other != null) return Equals(other);

            return base.Equals(obj);
        }

        public bool Equals(StorageAccountInfo other)
        {
            // Case is ignored here, and GetHashCode ignores it too.
            return string.Equals(AccountName, other.AccountName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Falls back to AccountName when DisplayName is null or empty.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName)) return DisplayName;

            return AccountName;
        }

        /// <summary>
        /// Appends the localized storage label in parentheses; with DisplayName "Main" the result
        /// reads "Main (label)".
        /// </summary>
        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", ToString(), Resources.CloudDriveStorage);
        }

        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(AccountName);
        }

        /// <summary>
        /// MemberwiseClone copies every property value, AccountKey included, into a new object of
        /// the same runtime type.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("UseHttps", UseHttps);
            info.AddValue("IsReadOnly", IsReadOnly);
            info.AddValue("DisplayName", DisplayName);
        }

        /// <summary>
        /// Writes Name, UseHttps and IsReadOnly as child elements.
        /// </summary>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", AccountName));
            element.Add(new XElement("UseHttps", UseHttps));
            element.Add(new XElement("IsReadOnly", IsReadOnly));
        }

        /// <summary>
        /// A missing Name element is replaced by a new GUID string, so each such load yields a
        /// distinct account. IsReadOnly is true only when the element text equals "true" ignoring
        /// case, and a missing element leaves the default of false. UseHttps comes out as true from
        /// the constructor that the factory calls.
        /// </summary>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            var nameElement = element.Element("Name");
            element.Element("UseHttps");
            var readOnlyElement = element.Element("IsReadOnly");

            var factory = new StorageAccountInfoFactory();

            var name = nameElement != null ? nameElement.Value : null;
            var accountInfo = factory.CreateAccountInfo(name ?? Guid.NewGuid().ToString(), null, true);

            if (readOnlyElement != null)
            {
                accountInfo.IsReadOnly = "true".Equals(readOnlyElement.Value, StringComparison.OrdinalIgnoreCase);
            }

            return accountInfo;
        }

        /// <summary>
        /// Copies only the name, UseHttps and IsReadOnly. DisplayName and the other settable
        /// properties keep their current values.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            AccountName = accountInfo.AccountName;
            UseHttps = accountInfo.UseHttps;
            IsReadOnly = accountInfo.IsReadOnly;
        }
    }
}
