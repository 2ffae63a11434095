/*
 * Holds the settings of one Google Drive account. Its identity is AccountName compared without
 * regard to case, and both Equals and GetHashCode use it. Binary serialization writes the name,
 * HTTPS flag, read-only flag and display name. Save writes only the name, HTTPS flag and read-only
 * flag to XML. Load rebuilds an instance through StorageAccountInfoFactory. BaseUri is built from
 * DefaultEndpoint with the https scheme and does not read UseHttps.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using System;
    using System.Xml.Linq;
    using System.Runtime.Serialization;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleDrive.Properties;

    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
    {
        public const string DefaultEndpoint = "www.googleapis.com/drive";

        #region Constructors

        internal StorageAccountInfo(string accountName) : this(accountName, null)
        {
        }

        /// <summary>
        /// Stores the name and turns UseHttps on; the other properties keep their defaults until
        /// set.
        /// </summary>
        public StorageAccountInfo(string accountName, string accountKey)
        { 
            this.AccountName = accountName;
            this.UseHttps = true;
        }

        /// <summary>
        /// Chains to the one-argument constructor, then overwrites with the four values
        /// GetObjectData writes under the same keys.
        /// </summary>
        protected StorageAccountInfo(SerializationInfo info, StreamingContext context) : this(null)
        {
            this.AccountName = info.GetString("Name");
            this.UseHttps = info.GetBoolean("UseHttps");
            this.IsReadOnly = info.GetBoolean("IsReadOnly");
            this.DisplayName = info.GetString("DisplayName");
        }

        #endregion

        #region StorageAccountInfo Implementation

        public Uri BaseUri
        {
            get 
            {
                return new Uri(string.Format("https://{0}", DefaultEndpoint));
            }
        }

        public string AccountName
        {
            get;
            private set;
        }

        public string AccountKey
        {
            get;
            set;
        }

        public bool UseHttps
        {
            get;
            set;
        }

        public bool IsReadOnly
        {
            get;
            set;
        }

        public string AdditionalInfo 
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public string GroupName
        {
            get;
            set;
        }

        public string DomainName
        {
            get;
            set;
        }

        #endregion

        public override bool Equals(object obj)
        {
            StorageAccountInfo storageAccountInfo = obj as StorageAccountInfo;
            if (storageAccountInfo != null)
            {
                return Equals(storageAccountInfo);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Only AccountName is compared, ignoring case, so "Me" and "me" are equal even if their
        /// other settings differ.
        /// </summary>
        public bool Equals(StorageAccountInfo other)
        {
            return string.Equals(this.AccountName, other.AccountName, StringComparison.OrdinalIgnoreCase);
        }
        /// <summary>
        /// The display name wins when it is set; otherwise the account name is shown.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(this.DisplayName))
            {
                return DisplayName;
            }

            return AccountName;
        }

        /// <summary>
        /// Appends the localized storage name in parentheses after ToString's text.
        /// </summary>
        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", ToString(), Resources.GoogleDriveStorage);
        }

        /// <summary>
        /// Uses the same case-insensitive comparer as Equals, so names equal ignoring case hash
        /// alike.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.AccountName);
        }

        /// <summary>
        /// A shallow copy suffices because every property is a string or a bool.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #region ISerializable Implementation

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.AccountName);
            info.AddValue("UseHttps", this.UseHttps);
            info.AddValue("IsReadOnly", this.IsReadOnly);
            info.AddValue("DisplayName", this.DisplayName);
        }

        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", this.AccountName));
            element.Add(new XElement("UseHttps", this.UseHttps));
            element.Add(new XElement("IsReadOnly", this.IsReadOnly));
        }

        /// <summary>
        /// Rebuilds through the factory with HTTPS on. A missing Name element gets a new GUID name
        /// so the account still has an identity. IsReadOnly becomes true only when the element's
        /// text is "true", in any case.
        /// </summary>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            XElement nameElement = element.Element("Name");
            XElement httpsElement = element.Element("UseHttps");
            XElement isReadOnlyElement = element.Element("IsReadOnly");
            StorageAccountInfoFactory storageAccountInfoFactory = new StorageAccountInfoFactory();
            IStorageAccountInfo info = storageAccountInfoFactory.CreateAccountInfo((nameElement != null ? nameElement.Value : null) ?? Guid.NewGuid().ToString(), null, true);
            if (isReadOnlyElement != null)
            {
                info.IsReadOnly = "true".Equals(isReadOnlyElement.Value, StringComparison.OrdinalIgnoreCase);
            }

            return info;
        }
        #endregion ISerializable Implementation

        /// <summary>
        /// Copies just the name, HTTPS flag and read-only flag from the given info.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            this.AccountName = accountInfo.AccountName;
            this.UseHttps = accountInfo.UseHttps;
            this.IsReadOnly = accountInfo.IsReadOnly;
        }
    }
}
