using System;
using System.Security.Cryptography;
using System.Text;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;
using System.Configuration;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// A simple class that holds Windows Azure storage account settings.
    /// </summary>
    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable
    {
        #region Fields
        /// <summary>
        /// Defines the name of the configuration setting
        /// which defines the custom blob storage endpoint for default account.
        /// </summary>
        public static readonly string DefaultBlobStorageEndpointConfigurationString = "AzureStorageEndpoint";

        /// <summary>
        /// The account name is stored lower-cased, so comparisons and hashing do not depend on how
        /// it was typed.
        /// </summary>
        string _AccountName;
        string _AccountKey;
        bool _UseHttps;
        string _DomainName;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="StorageAccountInfo"/> class.
        /// </summary>
        public StorageAccountInfo()
        {
            UseHttps = false;
        }

        /// <summary>
        /// Initializes a new instance of <see cref="StorageAccountInfo"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            // The key is stored as base64 of data protected for the current Windows user, so a
            // saved file only decrypts under that same user account.
            AccountName = info.GetString("Name");
            var key = info.GetString("Key");
            if (!string.IsNullOrEmpty(key))
            {
                AccountKey = Encoding.UTF8.GetString(
                    ProtectedData.Unprotect(
                    Convert.FromBase64String(key),
                    null,
                    DataProtectionScope.CurrentUser));
            }
            // DomainName is set before UseHttps; both setters rebuild BaseUri, and the second call
            // sees both values.
            DomainName = info.GetString("DomainName");
            UseHttps = info.GetBoolean("UseHttps");
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Gets the base <see cref="Uri"/> of the storage endpoint.
        /// </summary>
        public Uri BaseUri { get; private set; }
        #endregion

        #region Public properties
        /// <summary>
        /// Gets or sets the name of the storage account.
        /// </summary>
        public string AccountName
        {
            get { return _AccountName; }
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    // An empty name is rejected with ArgumentNullException as well as null.
                    throw new ArgumentNullException("value");
                }
                _AccountName = value.ToLower();
            }
        }

        /// <summary>
        /// Gets or sets the key of the storage account.
        /// </summary>
        public string AccountKey
        {
            get { return _AccountKey; }
            set
            {
                // Null or empty keys are allowed and mean no key; any other value must decode as
                // base64.
                if (!string.IsNullOrEmpty(value) && !IsBase64String(value))
                {
                    throw new ArgumentException(Properties.Error.InvalidAccountKey);
                }
                _AccountKey = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether Https is to be used.
        /// </summary>
        /// <value>true if use https; otherwise, false.</value>
        public bool UseHttps
        {
            get { return _UseHttps; }
            set
            {
                _UseHttps = value;
                // BaseUri is recomputed on every change, so it never lags behind the scheme or
                // domain.
                BaseUri = ConstructUri(DomainName, value);
            }
        }

        /// <summary>
        /// Gets or sets the name of the domain for storage URLs.
        /// </summary>
        public string DomainName
        {
            get { return _DomainName; }
            set
            {
                _DomainName = value;
                BaseUri = ConstructUri(value, UseHttps);
            }
        }

        /// <summary>
        /// Gets or sets the display name of the storage account.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the name of the group the storage account belongs to, or null if it doesn't belong to a group.
        /// </summary>
        public string GroupName { get; set; }
        #endregion

        #region Internal Methods
        /// <summary>
        /// Determines whether the specified value is a valid base64 string.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>
        /// <c>true</c> if the specified value is valid base64 string; otherwise, <c>false</c>.
        /// </returns>
        internal static bool IsBase64String(string value)
        {
            // Validity is decided only by whether decoding throws; the decoded length is not
            // checked.
            try
            {
                Convert.FromBase64String(value);
                return true;
            }
            catch (FormatException) { }

            return false;
        }
        #endregion

        #region Private Methods
        static Uri ConstructUri(string domain, bool useHttps)
        {
            // With no domain, the endpoint comes from the app setting, and only then can UseHttps
            // change the scheme.
            var useDefaultEndpoint = string.IsNullOrEmpty(domain);
            if (useDefaultEndpoint)
            {
                domain = ConfigurationManager.AppSettings[DefaultBlobStorageEndpointConfigurationString];
            }

            if (!string.IsNullOrEmpty(domain))
            {
                if (!domain.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                    && !domain.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                {
                    // A bare host gets https only for the configured default endpoint; an explicit
                    // domain without a scheme is always http.
                    domain = ((useHttps && useDefaultEndpoint) ? "https://" : "http://") + domain;
                }
                else
                {
                    // An explicit scheme on the default endpoint is forced to match UseHttps; a
                    // user-supplied domain is always forced to http.
                    if (useHttps && useDefaultEndpoint)
                    {
                        if (domain.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
                        {
                            domain = domain.Replace("http://", "https://");
                        }
                    }
                    else
                    {
                        if (domain.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                        {
                            domain = domain.Replace("https://", "http://");
                        }
                    }
                }
                try
                {
                    // If the text is still not a valid URI, the parse error is swallowed and the
                    // public endpoint below is used.
                    return new Uri(domain);
                }
                catch (ArgumentException) { }
            }

            return new Uri(useHttps ?
                "https://blob.core.windows.net"
                : "http://blob.core.windows.net");
        }
        #endregion

        #region Operator Overrides
        /// <summary>
        /// Determines if two storage accounts are same.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// <c>true</c> if the object are the same; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var account = obj as StorageAccountInfo;
            if (account != null)
            {
                // Equality uses only the account name, ignoring key, domain and scheme, so two
                // entries with the same name count as the same account.
                return string.Compare(account.AccountName, AccountName, StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Gets the hash code.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Hashes the lower-cased name so that names equal under Equals produce the same hash.
            return AccountName.ToLower().GetHashCode();
        }
        #endregion

        #region ICloneable Members
        /// <summary>
        /// Clones the instance.
        /// </summary>
        /// <returns>The clone.</returns>
        public object Clone()
        {
            // A shallow copy; the strings are immutable, so the clone shares no state that can
            // change.
            return MemberwiseClone();
        }
        #endregion

        #region ISerializable Members
        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            // An empty key is stored as null, which the deserializing constructor reads back as no
            // key.
            info.AddValue("Key", String.IsNullOrEmpty(AccountKey) ?
                null : Convert.ToBase64String(
                    ProtectedData.Protect(
                    Encoding.UTF8.GetBytes(AccountKey),
                    null,
                    DataProtectionScope.CurrentUser)));
            info.AddValue("DomainName", DomainName);
            info.AddValue("UseHttps", UseHttps);
        }
        #endregion
    }
}
