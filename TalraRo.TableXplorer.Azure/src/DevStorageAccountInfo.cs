using System;
using System.Configuration;
using System.Runtime.Serialization;
using System.Xml.Linq;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// Stores Azure account information.
    /// </summary>
    [Serializable]
    public class DevStorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<DevStorageAccountInfo>
    {
        /// <summary>
        /// Name of the appSettings key that can override the emulator table endpoint.
        /// </summary>
        public static readonly string DefaultBlobDevStorageEndpointConfigurationString = "AzureDevStorageEndpoint";

        private string m_accountName;
        private string m_accountKey;

        /// <summary>
        /// Checks if the SecondaryEndpoint should be used when connecting to the service.
        /// </summary>
        public bool UseSecondaryEndpoint { get; set; }

        /// <summary>
        /// Gets the development storage account base Uri.
        /// </summary>
        public Uri BaseUri
        {
            get
            {
                // Read on every access, so a config change is picked up without rebuilding the
                // object.
                var configEndpoint = ConfigurationManager.AppSettings[DefaultBlobDevStorageEndpointConfigurationString];

                if (string.IsNullOrEmpty(configEndpoint))
                {
                    // Fallback when the setting is missing or empty; any non-empty value must be
                    // an absolute URI or the Uri constructor throws.
                    configEndpoint = "http://127.0.0.1:10002";
                }

                return new Uri(configEndpoint);
            }
        }

        #region Constructors

        /// <summary>
        /// Initializes a new DevStorageAccountInfo instance.
        /// </summary>
        public DevStorageAccountInfo()
        {
        }

        /// <summary>
        /// Initializes a new DevStorageAccountInfo instance.
        /// </summary>
        /// <param name="info">SerializationInfo object.</param>
        /// <param name="context">Streaming context.</param>
        protected DevStorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            // Goes through the property setters, so a missing or empty name throws and the name is
            // lower-cased on load.
            AccountName = info.GetString("Name");
            AccountKey = info.GetString("Key");
            UseSecondaryEndpoint = info.GetBoolean("UseSecondaryEndpoint");
        }

        #endregion Constructors
        #region Properties

        /// <summary>
        /// Gets or sets the account name.
        /// </summary>
        public string AccountName
        {
            get { return m_accountName; }
            set
            {
                // An empty name is rejected because Equals, GetHashCode and ToString all rely on
                // it.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                // Stored lower-cased, so "DevStoreAccount1" and "devstoreaccount1" are the same
                // account.
                m_accountName = value.ToLower();
            }
        }

        /// <summary>
        /// Gets or sets the account key.
        /// </summary>
        public string AccountKey
        {
            get { return m_accountKey; }
            set
            {
                // Null or empty is allowed and means no key; anything else must decode as base64.
                if (!string.IsNullOrEmpty(value) && !IsBase64String(value))
                {
                    throw new ArgumentException(Error.InvalidAccountKey);
                }
                m_accountKey = value;
            }
        }

        #endregion Properties
        #region IStorageInfo

        /// <summary>
        /// Gets or sets additional information about the <see cref="IStorageInfo"/>.
        /// </summary>
        public string AdditionalInfo { get; set; }

        /// <summary>
        /// Gets or sets the group name of the <see cref="IStorageInfo"/>.
        /// </summary>
        public string GroupName { get; set; }

        /// <summary>
        /// Gets or sets the display name of the <see cref="IStorageInfo"/>.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets a value indicating whether to use HTTPS instead of HTTP.
        /// </summary>
		public bool UseHttps { get; set; }

        /// <summary>
        /// Gets or sets the domain name of the <see cref="IStorageInfo"/>.
        /// </summary>
		public string DomainName { get; set; }

        /// <summary>
        /// Gets or sets shared access uri.
        /// </summary>
        public string SharedAccessUri { get; set; }

        #endregion IStorageInfo
        #region ToString

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object
        /// </returns>
        public override string ToString()
        {
            return AccountName;
        }

        /// <summary>
        /// Returns a displayable string that represents the current object.
        /// </summary>
        /// <returns>
        /// A displayable string that represents the current object.
        /// </returns>
        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", ToString(), Resources.AzureTablesDevStorage);
        }

        /// <summary>
        /// True only if Convert.FromBase64String accepts the text, for example "AAAA" passes and
        /// "abc" (length 3) fails.
        /// </summary>
        internal static bool IsBase64String(string value)
        {
            try
            {
                Convert.FromBase64String(value);
                return true;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        #endregion ToString
        #region IEquatable<AccountInfo>

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>. </param>
        public override bool Equals(object obj)
        {
            var other = obj as DevStorageAccountInfo;
            // Any object that is not a DevStorageAccountInfo falls back to reference equality.
            return other != null ? Equals(other) : base.Equals(obj);
        }

        /// <summary>
        /// Determines whether the specified DevStorageAccountInfo is equal to the current DevStorageAccountInfo.
        /// </summary>
        /// <param name="other">The DevStorageAccountInfo to compare with the current DevStorageAccountInfo.</param>
        /// <returns>
        /// true if the specified DevStorageAccountInfo is equal to the current DevStorageAccountInfo; otherwise, false.
        /// </returns>
        public bool Equals(DevStorageAccountInfo other)
        {
            // Identity is the account name alone; key, endpoint choice and display fields are
            // ignored.
            return other != null && string.Equals(other.AccountName, AccountName, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion IEquatable<AccountInfo>
        #region GetHashCode

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            // Throws if AccountName was never set, as with the parameterless constructor.
            return AccountName.ToLower().GetHashCode();
        }

        #endregion GetHashCode
        #region ICloneable

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>
        /// A new object that is a copy of this instance.
        /// </returns>
        public object Clone()
        {
            // Shallow copy; every field is a string, bool or auto-property value, so the copy
            // shares no mutable state.
            return MemberwiseClone();
        }

        #endregion ICloneable
        #region ISerializable

        /// <summary>
        /// Field names here must match those read by the serialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("Key", AccountKey);
            info.AddValue("UseSecondaryEndpoint", UseSecondaryEndpoint);
        }

        #endregion ISerializable
        #region ISerializable

        /// <summary>
        /// The encrypt and userScope flags are not used, so the key is written as plain text.
        /// Element names must match those read by Load.
        /// </summary>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", AccountName));
            element.Add(new XElement("Key", AccountKey));
            element.Add(new XElement("UseSecondaryEndpoint", UseSecondaryEndpoint));
        }

        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            var name = element.Element("Name");
            var key = element.Element("Key");
            var secondary = element.Element("UseSecondaryEndpoint");

            // Returns null instead of throwing when name or key is missing or empty; callers must
            // handle null.
            if (name != null && !string.IsNullOrEmpty(name.Value) && key != null && !string.IsNullOrEmpty(key.Value))
            {
                var info = new DevStorageAccountInfo
                               {
                                   AccountName = name.Value,
                                   AccountKey = key.Value
                               };
                if (secondary != null)
                {
                    // Anything other than "true" in any letter case reads as false; a missing
                    // element leaves the default of false.
                    info.UseSecondaryEndpoint = string.Equals(secondary.Value, "true", StringComparison.OrdinalIgnoreCase);
                }
                return info;
            }

            return null;
        }

        #endregion ISerializable

        public void Assign(IStorageAccountInfo accountInfo)
        {
            AccountName = accountInfo.AccountName;
            AccountKey = accountInfo.AccountKey;
            // The cast throws InvalidCastException if accountInfo is a different
            // IStorageAccountInfo type.
            UseSecondaryEndpoint = ((DevStorageAccountInfo) accountInfo).UseSecondaryEndpoint;
        }
    }
}
