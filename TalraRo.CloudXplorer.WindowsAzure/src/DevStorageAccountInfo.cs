/*
 * Describes a development storage account: a name, a key, display data and an endpoint taken from
 * the app config or a fixed loopback default. AccountName is lower-cased when set, and identity in
 * Equals and GetHashCode rests on the name alone. Custom serialization stores only Name and Key.
 * BaseUri is rebuilt from config on deserialization, and GroupName, DisplayName, UseHttps and
 * DomainName are not stored.
 */
using System;
using System.Configuration;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    [Serializable]
    public class DevStorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable
    {
        /// <summary>
        /// App settings key that ConstructUri reads for the endpoint.
        /// </summary>
        public static readonly string DefaultBlobDevStorageEndpointConfigurationString = "AzureDevStorageEndpoint";

        public Uri BaseUri { get; set; }

        public DevStorageAccountInfo()
        {
            BaseUri = ConstructUri();
        }

        private string _AccountName;
        private string _AccountKey;

        /// <summary>
        /// Deserialization goes through the property setters, so the name is lower-cased and the
        /// key checked again.
        /// </summary>
        protected DevStorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            AccountName = info.GetString("Name");
            AccountKey = info.GetString("Key");
            BaseUri = ConstructUri();

        }

        public string AccountName
        {
            get { return _AccountName; }
            set
            {
                // An empty name is refused the same way as null, with ArgumentNullException.
                if (String.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("value");
                }
                _AccountName = value.ToLower();
            }
        }

        public string AccountKey
        {
            get { return _AccountKey; }
            set
            {
                // A null or empty key is accepted; any other value must decode as Base64.
                if (!string.IsNullOrEmpty(value) && !IsBase64String(value))
                {
                    throw new ArgumentException(Error.InvalidAccountKey);
                }
                _AccountKey = value;
            }
        }

        public String GroupName { get; set; }

        public String DisplayName { get; set; }

        public Boolean UseHttps { get; set; }

        public String DomainName { get; set; }        

        private static Uri ConstructUri()
        {
            string baseUri = ConfigurationManager.AppSettings[DefaultBlobDevStorageEndpointConfigurationString];
            if (string.IsNullOrEmpty(baseUri))
            {
                baseUri = @"http://127.0.0.1:10000";
            }
            return new Uri(baseUri);
        }

        internal static bool IsBase64String(string value)
        {
            try
            {
                // The decoded bytes are discarded; only whether decoding succeeds matters.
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
            DevStorageAccountInfo account = obj as DevStorageAccountInfo;
            if (account != null)
            {
                // Accounts with the same name in any case are equal, whatever their keys or
                // endpoints.
                return
                    String.Compare(account.AccountName, AccountName,
                            StringComparison.CurrentCultureIgnoreCase) == 0;
            }

            // Any object that is not a DevStorageAccountInfo falls back to object reference
            // equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return AccountName.ToLower().GetHashCode();
        }

        public object Clone()
        {
            // Shallow copy: the clone shares the same Uri instance and strings.
            return MemberwiseClone();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("Key", AccountKey);
        }
    }
}
