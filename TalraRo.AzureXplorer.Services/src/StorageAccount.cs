/*
 * Holds storage account credentials and connection settings, and checks at construction that the
 * key is Base64. Two accounts are equal when their names match ignoring case and their dev-storage
 * flags match; dev accounts must also share a domain name. GetHashCode uses the same name and
 * flag. GetObjectData writes six named values, and the protected constructor reads them back under
 * the same names.
 */
using System;
using System.Runtime.Serialization;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services {
    /// <summary>
    /// Represents an Azure storage account.
    /// </summary>
    [Serializable]
    public class StorageAccount : IStorageAccount, ISerializable {
        #region Constructors (3) 

        public StorageAccount(string accountName, string accountKey)
            : this(accountName, accountKey, false) { }

        /// <summary>
        /// The name and key must be non-empty and the key must decode as Base64; otherwise
        /// ArgumentNullException or ArgumentException is thrown. UseHttps, DomainName and Retries
        /// keep their defaults until set.
        /// </summary>
        public StorageAccount(string accountName, string accountKey, bool isDevStorage) {
            if (string.IsNullOrEmpty(accountName)) {
                throw new ArgumentNullException("accountName");
            }
            if (string.IsNullOrEmpty(accountKey)) {
                throw new ArgumentNullException("accountKey");
            }
            if (!IsBase64Valid(accountKey)) {
                throw new ArgumentException(Resources.Error_InvalidAccountKey, "accountKey");
            }

            this.AccountName = accountName;
            this.AccountKey = accountKey;
            this.IsDevStorage = isDevStorage;
        }

        // for serialization
        protected StorageAccount(SerializationInfo info, StreamingContext context) {
            // These keys must match those written in GetObjectData; renaming one on either side
            // breaks reading data serialized before.
            this.AccountName = info.GetString("Name");
            this.AccountKey = info.GetString("Key");
            this.IsDevStorage = info.GetBoolean("IsDevStorage");
            this.UseHttps = info.GetBoolean("UseHttps");
            this.DomainName = info.GetString("HostName");
            this.Retries = info.GetInt32("Retries");
        }

        #endregion Constructors 

        #region Properties (6) 

        public string AccountName { get; private set; }

        public string AccountKey { get; private set; }

        public bool UseHttps { get; set; }

        public string DomainName { get; set; }

        public int Retries { get; set; }

        public bool IsDevStorage { get; private set; }

        #endregion Properties 

        #region Methods (4) 

        // Public Methods (4) 

        public override bool Equals(object obj) {
            // Examples: two non-dev accounts named Data and data are equal whatever their domain
            // names. Two dev accounts with the same name but different DomainName values are not.
            var account = obj as StorageAccount;
            if (account != null) {
                if (account.IsDevStorage != IsDevStorage) {
                    return false;
                }
                if (IsDevStorage && string.Compare(account.DomainName, DomainName, true) != 0) {
                    return false;
                }
                return string.Compare(account.AccountName, this.AccountName, true) == 0;
            }
            // Arguments that are not a StorageAccount fall back to object equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Uses only the name and the dev flag, both of which Equals also checks. The name is
        /// hashed ignoring case, matching the comparison in Equals.
        /// </summary>
        public override int GetHashCode() {
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(AccountName) ^ IsDevStorage.GetHashCode();
        }

        /// <summary>
        /// Returns the string representation of this instance.
        /// </summary>
        public override string ToString() {
            return AccountName;
        }

        /// <summary>
        /// A string is valid when Convert.FromBase64String accepts it, and a FormatException yields
        /// false. Null or empty input throws instead of returning false.
        /// </summary>
        public static bool IsBase64Valid(string value) {
            if (string.IsNullOrEmpty(value)) {
                throw new ArgumentNullException("value");
            }
            try {
                Convert.FromBase64String(value);
                return true;
            }
            catch (FormatException) { }
            return false;
        }

        #endregion Methods 

        #region ISerializable Members

        /// <summary>
        /// <see cref="ISerializable"/>
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            // Six values are written, the account key among them, and the serialization
            // constructor reads them under the same names.
            info.AddValue("Name", AccountName);
            info.AddValue("Key", AccountKey);
            info.AddValue("IsDevStorage", IsDevStorage);
            info.AddValue("UseHttps", UseHttps);
            info.AddValue("HostName", DomainName);
            info.AddValue("Retries", Retries);
        }

        #endregion
    }
}
