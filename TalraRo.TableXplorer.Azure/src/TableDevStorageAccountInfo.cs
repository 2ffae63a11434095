using System;
using System.Configuration;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// Stores account information for emulated storage.
    /// </summary>
    [Serializable]
    public class TableDevStorageAccountInfo : IStorageAccountInfo, ICloneable
    {
        private string _AccountName;
        private string _AccountKey;

        /// <summary>
        /// Create a new development table storage account.
        /// </summary>
        public TableDevStorageAccountInfo()
        {
            // The endpoint is read from configuration once per instance, so a changed setting only
            // affects accounts created afterwards.
            BaseUri = GetDefaultBaseUri();
        }

        /// <summary>
        /// The name of the connection string value.
        /// </summary>
        public static readonly string DefaultBlobDevStorageEndpointConfigurationString = "BlobDevStorageEndpoint";

        /// <summary>
        /// Base URI.
        /// </summary>
        public Uri BaseUri { get; set; }

        /// <summary>
        /// The account name.
        /// </summary>
        public string AccountName
        {
            get
            {
                return _AccountName;
            }
            set
            {
                // Empty is rejected as well as null. A freshly constructed instance still returns
                // null here until a name is assigned.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("AccountName");
                }
                _AccountName = value;
            }
        }

        /// <summary>
        /// The account's SAS key.
        /// </summary>
        public string AccountKey
        {
            get
            {
                return _AccountKey;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("AccountName");
                }
                // Only the Base64 format is checked; the decoded bytes are discarded. For example,
                // "abcd" passes, while "abc" fails because its length is not a multiple of four.
                if (!ValidateAccountKey(value))
                {
                    throw new ArgumentException(ResourceStrings.GetDefaultString());
                }
                _AccountKey = value;
            }
        }

        /// <summary>
        /// If HTTPS should be used.
        /// </summary>
        public bool UseHttps { get; set; }

        private static bool ValidateAccountKey(string accountKey)
        {
            // No null or empty check needed - done by the caller.
            try
            {
                Convert.FromBase64String(accountKey);
                return true;
            }
            catch (FormatException) { }
            return false;
        }

        private static Uri GetDefaultBaseUri()
        {
            var url = ConfigurationManager.AppSettings[DefaultBlobDevStorageEndpointConfigurationString];

            // A missing or empty app setting falls back to the local emulator address. A malformed
            // setting makes the Uri constructor throw during construction.
            if (string.IsNullOrEmpty(url))
            {
                url = "http://127.0.0.1:10002";
            }

            return new Uri(url);
        }


        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            var info2 = obj as TableDevStorageAccountInfo;
            if (info2 != null)
            {
                // Only the name counts, compared case-insensitively under the current culture.
                // Key, BaseUri and UseHttps are ignored, so two accounts that differ only in key
                // are equal.
                return string.Compare(info2.AccountName, this.AccountName, StringComparison.CurrentCultureIgnoreCase) == 0;
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            return AccountName.GetHashCode();
        }

        /// <summary>
        /// Performs a clone operation.
        /// </summary>
        /// <returns>The cloned object.</returns>
        public object Clone()
        {
            // This is a shallow copy. Every field is a string, a Uri or a bool, all immutable, so
            // the clone shares no state that can change.
            return MemberwiseClone();
        }

        /// <summary>
        /// Gets the Service Base Uri.
        /// </summary>
        /// <value>The Service Base Uri.</value>
        public Uri ServiceBaseUri
        {
            get
            {
                // This is rebuilt on every read from the current BaseUri and AccountName.
                return StorageHelper.BuildRequestUri(BaseUri, new TableRequestPath(AccountName));
            }
        }
    }
}
