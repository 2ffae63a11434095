using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Properties;

namespace TalraRo.CloudXplorer.OneDrive
{
    /// <summary>
    /// OneDrive Storage Account information.
    /// </summary>
    [Serializable]
    public class OneDriveStorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<OneDriveStorageAccountInfo>
    {
        /// <summary>
        /// Default consumer DRIVE enpoint.
        /// </summary>
        public const string DefaultConsumerEndpoint = "onedrive.live.com";

        /// <summary>
        /// Default business DRIVE enpoint.
        /// </summary>
        public const string DefaultBusinessEndpoint = "{0}-my.sharepoint.com";

        /// <summary>
        /// The internal constructor lets the serialization constructor start from defaults before
        /// it reads the fields.
        /// </summary>
        internal OneDriveStorageAccountInfo(string accountName) : this(accountName, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OneDriveStorageAccountInfo" /> class.
        /// </summary>
        /// <param name="accountName">The account name.</param>
        /// <param name="accountKey">The account key.</param>
        public OneDriveStorageAccountInfo(string accountName, string accountKey)
        {
            // The key argument is not stored, so an account key never passes through this
            // constructor.
            AccountName = accountName;
            UseHttps = true;
        }

        /// <summary>
        /// GroupName, DomainName and AccountKey are not restored, because GetObjectData does not
        /// write them.
        /// </summary>
        protected OneDriveStorageAccountInfo(SerializationInfo info, StreamingContext context) : this((string)null)
        {
            AccountName = info.GetString("Name");
            UseHttps = info.GetBoolean("UseHttps");
            IsReadOnly = info.GetBoolean("IsReadOnly");
            DisplayName = info.GetString("DisplayName");
            AdditionalInfo = info.GetString("Tenant");
        }

        public Uri BaseUri
        {
            get
            {
                string endpoint = IsBusiness ? string.Format(DefaultBusinessEndpoint, AdditionalInfo) : DefaultConsumerEndpoint;
                var scheme = "https://";
                return new Uri(scheme + endpoint);
            }
        }

        /// <summary>
        /// Gets the name of the account.
        /// </summary>
        /// <value>The name of the account.</value>
        public string AccountName { get; private set; }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        /// <value>The account key.</value>
        public string AccountKey { get; set; }

        /// <summary>
        /// Gets or sets the http scheme.
        /// </summary>
        /// <value>The http scheme.</value>
        public bool UseHttps { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this account is read only.
        /// </summary>
        /// <value><c>true</c> if this account is read only; otherwise, <c>false</c>.</value>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Gets or sets the additional info.
        /// </summary>
        /// <value>The additional info.</value>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets the optional name displayed for the account.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the optional group name for the account.
        /// </summary>
        /// <value>The name of the display.</value>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the optional display domain name for the account.
        /// </summary>
        /// <value>The name of the display.</value>
        public string DomainName { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is business..
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is business; otherwise, <c>false</c>.
        /// </value>
        public bool IsBusiness
        {
            // An account counts as business exactly when a tenant (AdditionalInfo) is set.
            get { return !string.IsNullOrEmpty(AdditionalInfo); }
        }

        /// <summary>
        /// Determines whether the specified account information is equal to the current account information.
        /// </summary>
        /// <param name="obj">The account information to compare with the current account information.</param>
        /// <returns>
        /// true if the specified account information is equal to the current account information;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            var account = obj as OneDriveStorageAccountInfo;
            if (account != null)
            {
                return Equals(account);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Equals the specified other account information.
        /// </summary>
        /// <param name="other">The other account information.</param>
        /// <returns></returns>
        public bool Equals(OneDriveStorageAccountInfo other)
        {
            // Only the account name is compared, ignoring case; other fields do not take part. A
            // null other throws.
            return string.Equals(AccountName, other.AccountName, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>A <see cref="System.String" /> that represents this instance.</returns>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName))
            {
                return DisplayName;
            }
            
            return AccountName;
        }

        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", ToString(), IsBusiness ? Resources.OneDriveBusinessService : Resources.OneDriveService);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="System.Object" />.</returns>
        public override int GetHashCode()
        {
            // This hash ignores case, matching Equals. A null AccountName throws.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(AccountName);
        }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // A shallow copy; the string members are shared.
            return MemberwiseClone();
        }

        /// <summary>
        /// Populates a <see cref="SerializationInfo" /> with the data needed to serialize the target object.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> to populate with data.</param>
        /// <param name="context">The destination (see <see cref="StreamingContext" />) for this serialization.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("UseHttps", UseHttps);
            info.AddValue("IsReadOnly", IsReadOnly);
            info.AddValue("DisplayName", DisplayName);
            // The tenant is stored under the key "Tenant", which the deserializing constructor
            // reads back.
            info.AddValue("Tenant", AdditionalInfo);
        }

        /// <summary>
        /// Saves the account information.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="encrypt">if set to <c>true</c> encrypt information.</param>
        /// <param name="userScope">if set to <c>true</c> [user scope].</param>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            // DisplayName is not saved to XML, and the encrypt and userScope arguments are not
            // used here.
            element.Add(new XElement("Name", AccountName));
            element.Add(new XElement("UseHttps", UseHttps));
            element.Add(new XElement("IsReadOnly", IsReadOnly));
            // A null tenant produces an empty "Tenant" element.
            element.Add(new XElement("Tenant", AdditionalInfo));
        }

        /// <summary>
        /// Loads the specified account information element.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="decrypt">if set to <c>true</c> decrypt information.</param>
        /// <param name="userScope">if set to <c>true</c> [user scope].</param>
        /// <returns></returns>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            var nameElement = element.Element("Name");
            var useHttpsElement = element.Element("UseHttps");
            var isReadOnlyElement = element.Element("IsReadOnly");
            var tenantElement = element.Element("Tenant");

            // When the name element is missing, a new GUID becomes the name, so the account still
            // has a unique identity. HTTPS is always forced on load and the stored UseHttps is not
            // read.
            var accountInfo = new OneDriveStorageAccountInfoFactory().CreateAccountInfo(nameElement != null ? nameElement.Value : Guid.NewGuid().ToString(), null, true);

            if (tenantElement != null)
            {
                // An empty "Tenant" element sets an empty string, which IsBusiness treats as a
                // consumer account.
                accountInfo.AdditionalInfo = tenantElement.Value;
            }

            if (isReadOnlyElement != null)
            {
                // Only the text "true", in any case, gives read-only; any other value gives false.
                accountInfo.IsReadOnly = "true".Equals(isReadOnlyElement.Value, StringComparison.OrdinalIgnoreCase);
            }

            return accountInfo;
        }

        /// <summary>
        /// Assigns the specified account information to this one.
        /// </summary>
        /// <param name="accountInfo">The account information.</param>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            // DisplayName, GroupName and DomainName are kept from this instance and not copied
            // over.
            AccountName = accountInfo.AccountName;
            UseHttps = accountInfo.UseHttps;
            IsReadOnly = accountInfo.IsReadOnly;
            AdditionalInfo = accountInfo.AdditionalInfo;
        }
    }
}
