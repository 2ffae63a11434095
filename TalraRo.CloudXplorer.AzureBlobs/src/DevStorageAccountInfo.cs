/*
 * Holds the settings of a local development storage account: name, key and display and access
 * flags. The blob endpoint comes from app settings, with a local fallback. Settings round-trip
 * through binary serialization (ISerializable) or through XML via Save and Load. Both paths assign
 * the name and key through the property setters, so lowercasing and key validation apply to loaded
 * data too. Two instances are equal when their account names match ignoring case, and the hash
 * code is built to agree with that.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common.Storage;
using System.Configuration;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Serializable]
    public class DevStorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<DevStorageAccountInfo>
    {
        /// <summary>
        /// App settings key read by BaseUri; its value, when present, replaces the built-in local
        /// endpoint.
        /// </summary>
        public static readonly string DefaultBlobDevStorageEndpointConfigurationString = "AzureDevStorageEndpoint";

        private string m_accountName;

        private string m_accountKey;

        public Uri BaseUri
        {
            get
            {
                string endpoint = ConfigurationManager.AppSettings[DefaultBlobDevStorageEndpointConfigurationString];

                // A missing or empty setting falls back to the local default. A non-empty but
                // malformed value makes the Uri constructor throw UriFormatException.
                if (String.IsNullOrEmpty(endpoint))
                {
                    endpoint = "http://127.0.0.1:10000/devstoreaccount1";
                }

                return new Uri(endpoint);
            }
        }

        public DevStorageAccountInfo()
        {
        }

        /// <summary>
        /// Deserialization constructor. It goes through the setters, so an empty stored name throws
        /// and a non-base64 key throws ArgumentException.
        /// </summary>
        protected DevStorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            AccountName = info.GetString("Name");
            AccountKey = info.GetString("Key");
            UseSecondaryEndpoint = info.GetBoolean("UseSecondaryEndpoint");
        }

        /// <exception cref="ArgumentNullException"><paramref name="value"/> is null or empty,</exception>
        public string AccountName
        {
            get
            {
                return m_accountName;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                // Stored lowercased using the current culture, e.g. "DevStoreAccount1" becomes
                // "devstoreaccount1".
                m_accountName = value.ToLower();
            }
        }

        /// <exception cref="ArgumentException"><paramref name="value"/> is not a base 64 string.</exception>
        public string AccountKey
        {
            get
            {
                return m_accountKey;
            }
            set
            {
                // Null or empty clears the key. Anything else must decode as base64, e.g. "abc" is
                // rejected because its length is not a multiple of four.
                if (!String.IsNullOrEmpty(value) && !IsBase64String(value))
                {
                    throw new ArgumentException(Error.InvalidAccountKey);
                }

                m_accountKey = value;
            }
        }

        public string AdditionalInfo
        {
            get;
            set;
        }

        public string GroupName
        {
            get;
            set;
        }

        public string DisplayName
        {
            get;
            set;
        }

        public bool IsReadOnly
        {
            get;
            set;
        }

        public bool UseHttps
        {
            get;
            set;
        }

        public string DomainName
        {
            get;
            set;
        }

        public string SharedAccessUri
        {
            get;
            private set;
        }

        public bool UseSecondaryEndpoint
        {
            get;
            set;
        }

        public override string ToString()
        {
            return AccountName;
        }

        /// <summary>
        /// Name followed by the dev-storage label in parentheses, e.g. "devstoreaccount1 (label)".
        /// </summary>
        public string ToQualifiedString()
        {
            return String.Format("{0} ({1})", ToString(), Resources.AzureBlobsDevStorage);
        }

        /// <summary>
        /// Validates by attempting the decode; only FormatException counts as invalid.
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
            }

            return false;
        }

        /// <summary>
        /// Objects of any other type fall back to object equality, which compares references.
        /// </summary>
        public override bool Equals(object obj)
        {
            DevStorageAccountInfo other = obj as DevStorageAccountInfo;

            if (other != null)
            {
                return Equals(other);
            }

            return base.Equals(obj);
        }

        public bool Equals(DevStorageAccountInfo other)
        {
            return String.Equals(other.AccountName, AccountName, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Lowercases before hashing so names that differ only in case hash alike, matching Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return AccountName.ToLower().GetHashCode();
        }

        /// <summary>
        /// Shallow copy; the string fields are immutable, so the clone's values cannot change
        /// through the original.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        /// <summary>
        /// These key names must match those read by the deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.AccountName);
            info.AddValue("Key", this.AccountKey);
            info.AddValue("UseSecondaryEndpoint", this.UseSecondaryEndpoint);
            info.AddValue("IsReadOnly", this.IsReadOnly);
        }

        /// <summary>
        /// Writes Name, Key, UseSecondaryEndpoint and IsReadOnly as child elements, which is the
        /// layout Load reads back.
        /// </summary>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", AccountName));
            element.Add(new XElement("Key", AccountKey));
            element.Add(new XElement("UseSecondaryEndpoint", UseSecondaryEndpoint));
            element.Add(new XElement("IsReadOnly", IsReadOnly));
        }

        /// <summary>
        /// Returns null unless both Name and Key exist with non-empty text. The two flags stay
        /// false when their element is absent. Any text other than "true" in any case gives false,
        /// e.g. "True" gives true and "1" gives false. A Key that is not base64 throws from the
        /// setter.
        /// </summary>
        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            XElement accountName = element.Element("Name");
            XElement key = element.Element("Key");
            XElement secondaryEndpoint = element.Element("UseSecondaryEndpoint");
            XElement isReadOnly = element.Element("IsReadOnly");

            if (accountName != null && !String.IsNullOrEmpty(accountName.Value) && key != null && !String.IsNullOrEmpty(key.Value))
            {
                DevStorageAccountInfo accountInfo = new DevStorageAccountInfo() { AccountName = accountName.Value, AccountKey = key.Value };

                if (secondaryEndpoint != null)
                {
                    accountInfo.UseSecondaryEndpoint = "true".Equals(secondaryEndpoint.Value, StringComparison.OrdinalIgnoreCase);
                }

                if (isReadOnly != null)
                {
                    accountInfo.IsReadOnly = "true".Equals(isReadOnly.Value, StringComparison.OrdinalIgnoreCase);
                }

                return accountInfo;
            }

            return null;
        }

        /// <summary>
        /// Name and key are assigned before the casts. If the argument is not a
        /// DevStorageAccountInfo, InvalidCastException is thrown after those two values have
        /// already changed.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            AccountName = accountInfo.AccountName;
            AccountKey = accountInfo.AccountKey;
            UseSecondaryEndpoint = ((DevStorageAccountInfo)accountInfo).UseSecondaryEndpoint;
            IsReadOnly = ((DevStorageAccountInfo)accountInfo).IsReadOnly;
        }
    }
}
