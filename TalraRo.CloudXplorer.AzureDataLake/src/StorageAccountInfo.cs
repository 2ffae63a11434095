using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake
{
    /// <summary>
    /// StorageAccountInfo in <see cref="TalraRo.CloudXplorer.Azure.DataLake"/>
    /// </summary>
    /// <seealso cref="IStorageAccountInfo" />
    /// <seealso cref="System.ICloneable" />
    /// <seealso cref="ISerializable" />
    /// <seealso cref="System.IEquatable{StorageAccountInfo}" />
    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StorageAccountInfo" /> class.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        internal StorageAccountInfo(string accountName)
            : this(accountName, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageAccountInfo" /> class.
        /// </summary>
        /// <param name="accountName">Name of the account.</param>
        /// <param name="accountKey">The account key.</param>
        public StorageAccountInfo(string accountName, string accountKey)
        {
            // An empty name is rejected too, with the same exception as null.
            if (String.IsNullOrEmpty(accountName))
            {
                throw new ArgumentNullException("accountName");
            }

            this.AccountName = accountName;
            this.AccountKey = accountKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="StorageAccountInfo" /> class.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            // The keys must match GetObjectData. The key and display-related HTTPS, group and
            // domain values are not carried across.
            this.AccountName = info.GetString("Name");
            this.IsReadOnly = info.GetBoolean("IsReadOnly");
            this.DisplayName = info.GetString("DisplayName");
            this.AdditionalInfo = info.GetString("Tenant");
        }

        /// <summary>
        /// Gets the base URI.
        /// </summary>
        /// <value>
        /// The base URI.
        /// </value>
        public Uri BaseUri
        {
            get { return new Uri(String.Format(System.Configuration.ConfigurationManager.AppSettings["DataLakeEndpoint"] ?? "https://{0}.azuredatalakestore.net", this.AccountName)); }
        }

        /// <summary>
        /// Gets or sets the name of the account.
        /// </summary>
        /// <value>
        /// The name of the account.
        /// </value>
        public string AccountName { get; private set; }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        /// <value>
        /// The account key.
        /// </value>
        public string AccountKey { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to use HTTPS or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> to use HTTPS; otherwise, <c>false</c>.
        /// </value>
        public bool UseHttps { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the additional info.
        /// </summary>
        /// <value>
        /// The additional info.
        /// </value>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name group.
        /// </summary>
        /// <value>
        /// The group of the account.
        /// </value>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the domain name of the account.
        /// </summary>
        /// <value>
        /// The domain name.
        /// </value>
        public string DomainName { get; set; }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var info = obj as StorageAccountInfo;
            if (info != null)
            {
                return this.Equals(info);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="other" /> parameter; otherwise, false.
        /// </returns>
        public bool Equals(StorageAccountInfo other)
        {
            // Account name and subscription are compared case-insensitively; the key, display name
            // and read-only flag are not compared. Throws if other is null.
            return String.Equals(this.AccountName, other.AccountName, StringComparison.InvariantCultureIgnoreCase) &&
                   String.Equals(this.AdditionalInfo, other.AdditionalInfo, StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            if (!String.IsNullOrEmpty(this.DisplayName))
            {
                return this.DisplayName;
            }

            return this.AccountName;
        }

        /// <summary>
        /// Returns a qualified string representation (uses Storage Account instead of AccountName).
        /// </summary>
        /// <returns></returns>
        public string ToQualifiedString()
        {
            return String.Format("{0} ({1})", this.ToString(), Resources.AzureDataLakeStorage);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes case-insensitively, matching Equals; a null AdditionalInfo hashes as zero.
            return StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.AccountName) ^
                   (this.AdditionalInfo == null ? 0 : StringComparer.InvariantCultureIgnoreCase.GetHashCode(this.AdditionalInfo));
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // A shallow copy; the members are immutable strings and bools.
            return this.MemberwiseClone();
        }

        /// <summary>
        /// Populates a <see cref="T:System.Runtime.Serialization.SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="T:System.Runtime.Serialization.StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.AccountName);
            info.AddValue("IsReadOnly", this.IsReadOnly);
            info.AddValue("DisplayName", this.DisplayName);
            info.AddValue("Tenant", this.AdditionalInfo);
        }

        /// <summary>
        /// Saves the object to the specified XML element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="encrypt">if set to <c>true</c> encrypt.</param>
        /// <param name="userScope">if set to <c>true</c> user scope.</param>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            // Only the name, the read-only flag and the subscription are written; the key and
            // display name are not saved.
            element.Add(new XElement("Name", this.AccountName));
            element.Add(new XElement("IsReadOnly", this.IsReadOnly));
            element.Add(new XElement("Tenant", this.AdditionalInfo));
        }

        /// <summary>
        /// Loads the object from the specified XML element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="decrypt">if set to <c>true</c> decrypt.</param>
        /// <param name="userScope">if set to <c>true</c> user scope.</param>
        /// <returns></returns>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            XElement nameElement = element.Element("Name");
            XElement isReadOnlyElement = element.Element("IsReadOnly");
            XElement additionalElement = element.Element("Tenant");

            // Both name and subscription are required; without either the entry is dropped and
            // null is returned.
            if (nameElement == null || String.IsNullOrEmpty(nameElement.Value) ||
                additionalElement == null || String.IsNullOrEmpty(additionalElement.Value))
            {
                return null;
            }

            var factory = new StorageAccountInfoFactory();
            // The key and HTTPS arguments are ignored by this factory.
            IStorageAccountInfo accountInfo = factory.CreateAccountInfo(nameElement.Value, null, true);
            accountInfo.AdditionalInfo = additionalElement.Value;

            if (isReadOnlyElement != null)
            {
                // Only the text "true", in any case, sets the flag, so any other value means
                // false.
                accountInfo.IsReadOnly = "true".Equals(isReadOnlyElement.Value, StringComparison.OrdinalIgnoreCase);
            }

            return accountInfo;
        }

        /// <summary>
        /// Assigns values from another account info.
        /// </summary>
        /// <param name="accountInfo">The account info.</param>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            // The display name, HTTPS, group and domain values are not copied.
            this.AccountName = accountInfo.AccountName;
            this.AccountKey = accountInfo.AccountKey;
            this.AdditionalInfo = accountInfo.AdditionalInfo;
            this.IsReadOnly = accountInfo.IsReadOnly;
        }
    }
}
