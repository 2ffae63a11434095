/*
 * Holds the connection settings for one Azure Blob storage account, either an account name with a
 * shared key or a shared access signature URI, and derives the service base URI from them.
 * Settings persist in two ways: binary serialization through ISerializable, which protects the key
 * with Windows DPAPI for the current user, and XML through Save and Load, where the caller chooses
 * whether to encrypt and with which scope. Load rebuilds instances through
 * StorageAccountInfoFactory, so it must read the same element names that Save writes. Equality and
 * hashing use the SAS URI as the identity when one is present, and otherwise the account name
 * combined with AdditionalInfo.
 */
namespace TalraRo.CloudXplorer.AzureBlobs
{
    using System;
    using System.ComponentModel.Composition;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Xml.Linq;
    using TalraRo.CloudXplorer.AzureBlobs.Properties;
    using TalraRo.CloudXplorer.Common.Storage;

    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
    {
        /// <summary>
        /// BaseUri uses this host whenever AdditionalInfo is empty.
        /// </summary>
        public const string DefaultEndpoint = "blob.core.windows.net";
        public const string ChinaCloudEndpoint = "blob.core.chinacloudapi.cn";
        public const string GovCloudEndpoint = "blob.core.usgovcloudapi.net";
        public const string GermanyCloudEndpoint = "blob.core.cloudapi.de";

        private string m_accountName;
        private string m_accountKey;

        /// <summary>
        /// Passes no SAS URI, so IsSharedAccess is false and the account relies on AccountName and
        /// AccountKey.
        /// </summary>
        public StorageAccountInfo(string accountName)
            : this(accountName, null, false)
        {
        }

        public StorageAccountInfo(string accountName, string sharedAccessUri, bool isAccountSas)
        {
            // An empty name is rejected the same way as null, with ArgumentNullException.
            if (string.IsNullOrEmpty(accountName))
            {
                throw new ArgumentNullException("accountName");
            }

            // The setter lowercases the name, so "MyAcct" is stored as "myacct".
            this.AccountName = accountName;
            this.IsAccountSas = isAccountSas;
            this.SharedAccessUri = sharedAccessUri;
            // BaseUri builds an http URI until a caller sets UseHttps.
            this.UseHttps = false;
        }

        /// <summary>
        /// Deserialization constructor that reads the names GetObjectData writes. GroupName is
        /// neither written nor read, so it comes back null.
        /// </summary>
        protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            this.AccountName = info.GetString("Name");

            var encodedKey = info.GetString("Key");

            // GetObjectData writes null when there is no key, so that case skips decryption.
            // CurrentUser scope means only the same Windows user can unprotect the value.
            if (!string.IsNullOrEmpty(encodedKey))
            {
                // Assigns through the AccountKey setter, so the decrypted text must also be valid
                // Base64.
                this.AccountKey = Encoding.UTF8.GetString(
                    ProtectedData.Unprotect(Convert.FromBase64String(encodedKey), null, DataProtectionScope.CurrentUser));
            }

            this.SharedAccessUri = info.GetString("SharedAccessUri");
            this.IsAccountSas = info.GetBoolean("IsAccountSas");
            this.UseHttps = info.GetBoolean("UseHttps");
            this.IsReadOnly = info.GetBoolean("IsReadOnly");
            this.AdditionalInfo = info.GetString("AdditionalInfo");
            this.UseSecondaryEndpoint = info.GetBoolean("UseSecondaryEndpoint");
            this.DisplayName = info.GetString("DisplayName");
            this.DomainName = info.GetString("DomainName");
        }

        public Uri BaseUri
        {
            get
            {
                Uri uri;

                // A SAS URI is used exactly as stored, with no scheme or host rewriting.
                if (this.IsSharedAccess)
                {
                    uri = new Uri(this.SharedAccessUri);
                }
                else
                {
                    var endpoint = string.IsNullOrEmpty(this.AdditionalInfo) ? DefaultEndpoint : "blob." + this.AdditionalInfo;

                    uri = new Uri(string.Format("{0}://{1}", this.UseHttps ? "https" : "http", endpoint));
                }

                return uri;
            }
        }

        public bool UseSecondaryEndpoint { get; set; }

        public bool IsAccountSas { get; private set; }

        public bool IsSharedAccess
        {
            get
            {
                // Any non-empty SharedAccessUri switches the account to SAS mode, whatever
                // IsAccountSas says.
                return !string.IsNullOrEmpty(this.SharedAccessUri);
            }
        }

        public string AccountName
        {
            get
            {
                return this.m_accountName;
            }

            private set
            {
                // ToLower uses the current culture. The constructor's empty check keeps value from
                // being null on that path.
                this.m_accountName = value.ToLower();
            }
        }

        public string AccountKey
        {
            get
            {
                return this.m_accountKey;
            }

            set
            {
                // Null or empty clears the key. Any other text must decode as Base64, so "abc" is
                // rejected because its length is not a multiple of four.
                if (!string.IsNullOrEmpty(value) && !IsBase64String(value))
                {
                    throw new ArgumentException(Error.InvalidAccountKey);
                }

                this.m_accountKey = value;
            }
        }

        public bool UseHttps { get; set; }
        public bool IsReadOnly { get; set; }
        public string SharedAccessUri { get; private set; }
        public string AdditionalInfo { get; set; }
        public string DomainName { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }

        /// <summary>
        /// Only FormatException is caught, so a null argument still throws. The setter avoids this
        /// by checking for empty first.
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

        public override bool Equals(object obj)
        {
            var info = obj as StorageAccountInfo;
            // Objects of any other type fall back to object.Equals, which compares references.
            return info != null ? this.Equals(info) : base.Equals(obj);
        }

        /// <summary>
        /// Names match ignoring case. If either side has a SAS URI, both URIs must match ignoring
        /// case. Otherwise AdditionalInfo must match ordinally, with null and "" counting as equal,
        /// while "X" and "x" differ.
        /// </summary>
        public bool Equals(StorageAccountInfo other)
        {
            if (string.Equals(this.AccountName, other.AccountName, StringComparison.CurrentCultureIgnoreCase))
            {
                if (!string.IsNullOrEmpty(this.SharedAccessUri) || !string.IsNullOrEmpty(other.SharedAccessUri))
                {
                    return string.Equals(this.SharedAccessUri, other.SharedAccessUri, StringComparison.CurrentCultureIgnoreCase);
                }

                return string.IsNullOrEmpty(this.AdditionalInfo) && string.IsNullOrEmpty(other.AdditionalInfo)
                    ? true
                    : string.Equals(this.AdditionalInfo, other.AdditionalInfo);
            }

            return false;
        }

        public override string ToString()
        {
            return string.IsNullOrEmpty(this.DisplayName) ? this.AccountName : this.DisplayName;
        }

        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", this.ToString(), Resources.AzureBlobs);
        }

        /// <summary>
        /// The SAS URI hash alone is used when present. Otherwise the lowercased name hash is XORed
        /// with the lowercased AdditionalInfo hash, if there is one.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(this.SharedAccessUri))
            {
                return this.SharedAccessUri.GetHashCode();
            }

            var hash = this.AccountName.ToLowerInvariant().GetHashCode();

            if (!string.IsNullOrEmpty(this.AdditionalInfo))
            {
                hash ^= this.AdditionalInfo.ToLowerInvariant().GetHashCode();
            }

            return hash;
        }

        public object Clone()
        {
            // Every field is a string or a bool, so the shallow copy shares no mutable state with
            // the original.
            return this.MemberwiseClone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.AccountName);

            // The key is DPAPI-protected for the current user and Base64-encoded. With no key,
            // null is written instead.
            info.AddValue(
                "Key", 
                string.IsNullOrEmpty(this.AccountKey) ? null : Convert.ToBase64String(
                    ProtectedData.Protect(Encoding.UTF8.GetBytes(this.AccountKey), null, DataProtectionScope.CurrentUser)));

            info.AddValue("UseHttps", this.UseHttps);
            info.AddValue("IsReadOnly", this.IsReadOnly);
            info.AddValue("SharedAccessUri", this.SharedAccessUri);
            info.AddValue("IsAccountSas", this.IsAccountSas);
            info.AddValue("AdditionalInfo", this.AdditionalInfo);
            info.AddValue("UseSecondaryEndpoint", this.UseSecondaryEndpoint);
            info.AddValue("DisplayName", this.DisplayName);
            info.AddValue("DomainName", this.DomainName);
        }

        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("Name", this.AccountName));

            // Key-based accounts write Key and AdditionalInfo. Otherwise the SAS URI is written in
            // their place. DisplayName and GroupName are never saved.
            if (!string.IsNullOrEmpty(this.AccountKey))
            {
                // When encrypt is false, the key is only UTF-8 Base64 encoded. userScope chooses
                // CurrentUser or LocalMachine protection, and Load must be called with the same
                // decrypt and userScope values to read it back.
                element.Add(
                    new XElement("Key",
                    Convert.ToBase64String(
                        encrypt ? ProtectedData.Protect(Encoding.UTF8.GetBytes(this.AccountKey), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : Encoding.UTF8.GetBytes(this.AccountKey))));

                element.Add(new XElement("AdditionalInfo", this.AdditionalInfo));
            }
            else
            {
                element.Add(
                    new XElement(
                        "SharedAccessUri",
                        Convert.ToBase64String(
                            encrypt ? ProtectedData.Protect(Encoding.UTF8.GetBytes(this.SharedAccessUri), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : Encoding.UTF8.GetBytes(this.SharedAccessUri))));
            }

            element.Add(new XElement("UseHttps", this.UseHttps));
            element.Add(new XElement("IsReadOnly", this.IsReadOnly));
            element.Add(new XElement("UseSecondaryEndpoint", this.UseSecondaryEndpoint));
            element.Add(new XElement("DomainName", this.DomainName));
        }

        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            var keyElement = element.Element("Key");
            var nameElement = element.Element("Name");
            var useSsl = element.Element("UseHttps");
            var isReadOnly = element.Element("IsReadOnly");
            var sasElement = element.Element("SharedAccessUri");
            var infoElement = element.Element("AdditionalInfo");
            var secondaryElement = element.Element("UseSecondaryEndpoint");
            var domainElement = element.Element("DomainName");

            // Without a SAS URI, both Name and Key are required. A missing or empty one makes Load
            // return null rather than throw.
            if (sasElement == null || string.IsNullOrEmpty(sasElement.Value))
            {
                if (nameElement == null || string.IsNullOrEmpty(nameElement.Value)
                    || keyElement == null || string.IsNullOrEmpty(keyElement.Value))
                {
                    return null;
                }
            }

            IStorageAccountInfo info;

            var factory = new StorageAccountInfoFactory();

            // The same test selects the branch: key-based when SharedAccessUri is absent or empty,
            // SAS otherwise.
            if (sasElement == null || string.IsNullOrEmpty(sasElement.Value))
            {
                // Reverses Save: Base64-decode, optionally unprotect with the matching scope, then
                // read as UTF-8.
                var key = Encoding.UTF8.GetString(
                    decrypt ? ProtectedData.Unprotect(Convert.FromBase64String(keyElement.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : Convert.FromBase64String(keyElement.Value));

                // UseHttps is true only for "true" in any letter case. Any other value or a
                // missing element gives false.
                info = factory.CreateAccountInfo(nameElement.Value, key, useSsl != null && "true".Equals(useSsl.Value, StringComparison.OrdinalIgnoreCase) ? true : false);

                // The cast assumes the factory returns a StorageAccountInfo.
                if (secondaryElement != null)
                {
                    ((StorageAccountInfo)info).UseSecondaryEndpoint = "true".Equals(secondaryElement.Value, StringComparison.OrdinalIgnoreCase);
                }

                if (infoElement != null)
                {
                    info.AdditionalInfo = infoElement.Value;
                }
            }
            else
            {
                var uri = Encoding.UTF8.GetString(
                    decrypt ? ProtectedData.Unprotect(Convert.FromBase64String(sasElement.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : Convert.FromBase64String(sasElement.Value));

                // The SAS branch ignores the Name, UseHttps, AdditionalInfo and
                // UseSecondaryEndpoint elements even if they are present.
                info = factory.CreateAccountInfo(uri);
            }

            if (domainElement != null)
            {
                info.DomainName = domainElement.Value;
            }

            // Parsed like UseHttps: only a case-insensitive "true" sets it.
            if (isReadOnly != null)
            {
                info.IsReadOnly = "true".Equals(isReadOnly.Value, StringComparison.OrdinalIgnoreCase);
            }

            return info;
        }

        /// <summary>
        /// Copies settings through the same setters, so the name is lowercased and the key is
        /// Base64-checked. The casts require a StorageAccountInfo or they throw
        /// InvalidCastException. DisplayName and GroupName are not copied.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            this.AccountName = accountInfo.AccountName;
            this.AccountKey = accountInfo.AccountKey;
            this.UseHttps = accountInfo.UseHttps;
            this.IsReadOnly = accountInfo.IsReadOnly;
            this.DomainName = accountInfo.DomainName;
            this.AdditionalInfo = accountInfo.AdditionalInfo;

            this.SharedAccessUri = ((StorageAccountInfo)accountInfo).SharedAccessUri;
            this.IsAccountSas = ((StorageAccountInfo)accountInfo).IsAccountSas;
            this.UseSecondaryEndpoint = ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint;
        }
    }
}
