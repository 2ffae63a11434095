/*
 * Holds one storage account's settings (name, signing key, project ID, read-only flag, endpoint)
 * and moves them between memory, .NET binary serialization and an XML element. Save and the static
 * Load form a pair: Save writes the project ID, the read-only flag and an optionally
 * DPAPI-protected key, and Load rebuilds the account through GsStorageAccountInfoFactory. Binary
 * serialization carries neither the key nor UseHttps. Equality and hashing rest on the account
 * name alone.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Serializable]
    public class GsStorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<GsStorageAccountInfo>
    {
        internal GsStorageAccountInfo(string accountName) : this(accountName, null)
        {
        }

        public GsStorageAccountInfo(string accountName, string accountKey)
        {
            // An empty name is rejected as well as null, because equality and hashing rely on
            // AccountName.
            if (string.IsNullOrEmpty(accountName))
            {
                throw new ArgumentNullException("accountName");
            }
            AccountName = accountName;
            AccountKey = accountKey;
            UseHttps = true;
        }

        /// <summary>
        /// Restores what GetObjectData wrote; AccountKey stays null and UseHttps is set true, since
        /// neither is serialized.
        /// </summary>
        protected GsStorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
            AccountName = info.GetString("Name");
            UseHttps = true;
            IsReadOnly = info.GetBoolean("IsReadOnly");
            DisplayName = info.GetString("DisplayName");
            AdditionalInfo = info.GetString("ProjectID");
        }

        public Uri BaseUri
        {
            get
            {
                // The GoogleStorageEndpoint setting (the program's .config) points the plug-in at another server.
                return new Uri(System.Configuration.ConfigurationManager.AppSettings["GoogleStorageEndpoint"] ?? ((UseHttps ? "https://" : "http://") + "storage.googleapis.com"));
            }
        }
        public string AccountName { get; private set; }
        public string AccountKey { get; set; }
        public bool UseHttps { get; set; }
        public bool IsReadOnly { get; set; }
        public string AdditionalInfo { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public string DomainName { get; set; }

        /// <summary>
        /// Other GsStorageAccountInfo instances compare by account name; any other object falls
        /// back to object's reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as GsStorageAccountInfo;
            return other != null ? Equals(other) : base.Equals(obj);
        }
        public bool Equals(GsStorageAccountInfo other)
        {
            // Compares names with the invariant culture; display name, key and the other settings
            // take no part.
            return string.Equals(AccountName, other.AccountName, StringComparison.InvariantCulture);
        }
        public override string ToString()
        {
            return !string.IsNullOrEmpty(DisplayName) ? DisplayName : AccountName;
        }
        public string ToQualifiedString()
        {
            return string.Format("{0} ({1})", ToString(), Resources.GoogleStorage);
        }
        public override int GetHashCode()
        {
            return AccountName.GetHashCode();
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", AccountName);
            info.AddValue("IsReadOnly", IsReadOnly);
            info.AddValue("DisplayName", DisplayName);
            info.AddValue("ProjectID", AdditionalInfo);
        }

        /// <summary>
        /// IsReadOnly, ProjectID and the signing key (encrypted for the user or the machine when
        /// asked) are written; the account name is rebuilt from ProjectID on load.
        /// </summary>
        public void Save(XElement element, bool encrypt, bool userScope)
        {
            element.Add(new XElement("IsReadOnly", IsReadOnly));
            element.Add(new XElement("ProjectID", AdditionalInfo));
            // With no key, no Key element is written, and Load then gives an account with a null
            // key. For example, without encryption the key "abc" is stored as its UTF-8 bytes in
            // Base64, "YWJj".
            if (!string.IsNullOrEmpty(AccountKey))
            {
                var key = Encoding.UTF8.GetBytes(AccountKey);
                element.Add(new XElement("Key", Convert.ToBase64String(encrypt ? ProtectedData.Protect(key, null, Scope(userScope)) : key)));
            }
        }

        /// <summary>
        /// Picks the DPAPI scope: CurrentUser lets only the same Windows user unprotect the key,
        /// and LocalMachine lets any user on that machine do so.
        /// </summary>
        private static DataProtectionScope Scope(bool userScope)
        {
            return userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine;
        }

        public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
        {
            XElement xProjectID = element.Element("ProjectID");
            XElement xIsReadOnly = element.Element("IsReadOnly");
            XElement xKey = element.Element("Key");
            // A missing or empty ProjectID leaves no account to build, so null is returned instead
            // of an exception.
            if (xProjectID == null || string.IsNullOrEmpty(xProjectID.Value))
            {
                return null;
            }
            GsStorageAccountInfoFactory factory = new GsStorageAccountInfoFactory();
            // The project ID doubles as the account name; the key is there once one was entered.
            var key = xKey == null || string.IsNullOrEmpty(xKey.Value) ? null : Convert.FromBase64String(xKey.Value);
            // The key goes through Base64, then an optional Unprotect, then UTF-8, which reverses
            // Save, so decrypt and userScope must match the flags used when saving.
            IStorageAccountInfo accountInfo = factory.CreateAccountInfo(xProjectID.Value,
                key == null ? null : Encoding.UTF8.GetString(decrypt ? ProtectedData.Unprotect(key, null, Scope(userScope)) : key), true);
            accountInfo.AdditionalInfo = xProjectID.Value;
            if (xIsReadOnly != null)
            {
                // Only a case-insensitive "true" sets the flag and any other text clears it; a
                // missing element keeps the factory's default of false.
                accountInfo.IsReadOnly = "true".Equals(xIsReadOnly.Value, StringComparison.OrdinalIgnoreCase);
            }
            return accountInfo;
        }

        /// <summary>
        /// Copies another account's connection settings, its name included, so this instance's
        /// identity under Equals and GetHashCode changes with it.
        /// </summary>
        public void Assign(IStorageAccountInfo accountInfo)
        {
            // GroupName, DomainName and DisplayName are left unchanged.
            this.AccountName = accountInfo.AccountName;
            this.AccountKey = accountInfo.AccountKey;
            this.UseHttps = accountInfo.UseHttps;
            this.IsReadOnly = accountInfo.IsReadOnly;
            this.AdditionalInfo = accountInfo.AdditionalInfo;
        }
    }
}
