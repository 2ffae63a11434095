/*
 * Holds the credentials and endpoint settings of one storage account: a lower-cased account name,
 * a key that must decode as base64, and a protocol flag whose setter re-derives BaseUri from an
 * app setting. ServiceBaseUri combines BaseUri with the account name, and the data service context
 * uses it as its root address. Two instances are equal when their account names match ignoring
 * case, and the hash comes from the lower-cased name so it agrees with that. BaseUri is recomputed
 * every time UseHttps is set, so a BaseUri assigned earlier is overwritten; set UseHttps first if
 * a custom BaseUri is wanted.
 */
using System;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;

namespace TalraRo.TableXplorer.Azure
{
    [Serializable]
    public class TableStorageAccountInfo : Common.IStorageAccountInfo, ICloneable
    {
        /// <summary>
        /// Assigns through the UseHttps setter rather than the field, so a new instance already has
        /// BaseUri read from configuration for plain HTTP.
        /// </summary>
        public TableStorageAccountInfo()
        {
            this.UseHttps = false;
        }

        private string _AccountName;
        private string _AccountKey;
        private bool _UseHttps;

        /// <summary>
        /// App setting key that the UseHttps setter looks up; when it is absent or unusable, the
        /// built-in default base URI for the chosen protocol is used.
        /// </summary>
        public static readonly string DefaultBlobStorageEndpointConfigurationString = "DefaultBlobEndpoint";

        public Uri BaseUri { get; set; }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Lowercase needed for cache name")]
        public string AccountName
        {
            get
            {
                return _AccountName;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                // Stored lower-cased, so "MyAccount" becomes "myaccount". Later uses of the name,
                // such as the request path and the hash code, then see one spelling.
                _AccountName = value.ToLower();
            }
        }

        public string AccountKey
        {
            get
            {
                return _AccountKey;
            }

            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }

                // Only base64 decodability is checked, not length or content: "abcd" passes while
                // "abc" fails. The request signer decodes this same string again on every request.
                if (!IsValidKey(value))
                {
                    throw new ArgumentException(ResourceStrings.GetDefaultString());
                }

                _AccountKey = value;
            }
        }

        public bool UseHttps
        {
            get
            {
                return _UseHttps;
            }

            set
            {
                _UseHttps = value;
                BaseUri = GetBlobStorageBaseUri(DefaultBlobStorageEndpointConfigurationString, value);
            }
        }

        /// <summary>
        /// Determines if the credentials key is a valid shared access key
        /// </summary>
        /// <param name="key">key to validate</param>
        /// <returns>true if the key is valid, false otherwise</returns>
        private static bool IsValidKey(string key)
        {
            // FromBase64String is called only to see whether it throws FormatException; the
            // decoded bytes are discarded.
            try
            {
                Convert.FromBase64String(key);

                return true;
            }
            catch (FormatException)
            {
            }

            return false;
        }

        /// <summary>
        /// Reads the storage base URI from the given app setting and switches its scheme
        /// to match the requested protocol. Falls back to the default base URI when the
        /// setting is missing.
        /// </summary>
        private static Uri GetBlobStorageBaseUri(string baseUriConfigurationString, bool useHttps)
        {
            // A missing key yields null, which skips straight to the protocol default at the end.
            var configurationString = ConfigurationManager.AppSettings[baseUriConfigurationString];
            if (!string.IsNullOrEmpty(configurationString))
            {
                try
                {
                    // Only the scheme prefix is swapped to match useHttps; a setting that already
                    // matches, or that starts with neither prefix, is used as it stands.
                    if (useHttps)
                    {
                        if (
                            configurationString.StartsWith(
                                StorageDefaults.HttpBaseUriStorageConfigurationString,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            configurationString =
                                configurationString.Replace(
                                    StorageDefaults.HttpBaseUriStorageConfigurationString,
                                    StorageDefaults.HttpsBaseUriStorageConfigurationString);
                        }
                    }
                    else
                    {
                        if (
                            configurationString.StartsWith(
                                StorageDefaults.HttpsBaseUriStorageConfigurationString,
                                StringComparison.OrdinalIgnoreCase))
                        {
                            configurationString =
                                configurationString.Replace(
                                    StorageDefaults.HttpsBaseUriStorageConfigurationString,
                                    StorageDefaults.HttpBaseUriStorageConfigurationString);
                        }
                    }

                    // A value that does not parse as a URI falls through the catch blocks to the
                    // protocol default instead of failing the property set.
                    return new Uri(configurationString);
                }
                catch (ArgumentException)
                {
                }
                catch (UriFormatException)
                {
                }
            }

            //  default none are found, return the default based on the usage scenario.
            return useHttps ? StorageDefaults.DefaultHttpsBaseUri : StorageDefaults.DefaultHttpBaseUri;
        }

        public override bool Equals(object obj)
        {
            var other = obj as TableStorageAccountInfo;
            if (other != null)
            {
                // The case-insensitive comparison matches the lower-casing in the AccountName
                // setter. Key and protocol are not compared, so two accounts with the same name
                // but different keys are equal.
                return
                    string.Compare(other.AccountName, this.AccountName, StringComparison.CurrentCultureIgnoreCase) ==
                    0;
            }

            // Any obj that is null or not a TableStorageAccountInfo reaches this line and gives
            // false, since object equality compares references.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return AccountName.ToLower().GetHashCode();
        }

        public object Clone()
        {
            // Shallow copy: the clone shares the same BaseUri instance and copies the name, key
            // and flag fields directly, so no setter validation runs.
            return MemberwiseClone();
        }


        public Uri ServiceBaseUri
        {
            // Built fresh on each read from the current BaseUri and AccountName, so it reflects
            // later changes to either.
            get { return StorageHelper.BuildRequestUri(BaseUri, new TableRequestPath(AccountName)); }
        }
    }
}
