/*
 * Describes one Azure Table storage account: its name, a key or a shared-access URI, and endpoint
 * options, and turns them into a base URI. Save writes the data to XML, and the static Load reads
 * it back and creates objects through StorageAccountInfoFactory. The data can also travel through
 * .NET serialization. Both paths protect secrets with Windows DPAPI (ProtectedData). Equality and
 * hashing rest on the lowercased name and, when present, the shared-access URI.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;

using TalraRo.TableXplorer.Common.Storage;
using System.Text;
using System.Security.Cryptography;

namespace TalraRo.TableXplorer.Azure {
  [Serializable]
  public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo> {

    /// <summary>
    /// Host names for the public, China and US government table endpoints.
    /// </summary>
    public const string DefaultEndpoint = "table.core.windows.net";
    public const string ChinaCloudEndpoint = "table.core.chinacloudapi.cn";
    public const string GovCloudEndpoint = "table.core.usgovcloudapi.net";

    private string m_accountName;

    private string m_accountKey;

    public StorageAccountInfo(string accountName)
      : this(accountName, null, false) {
    }

    /// <summary>
    /// A null or empty name throws ArgumentNullException, and the private setter stores the name
    /// lowercased.
    /// </summary>
    public StorageAccountInfo(string accountName, string sharedAccessUri, bool isAccountSas) {
      if (string.IsNullOrEmpty(accountName)) {
        throw new ArgumentNullException("accountName");
      }
      AccountName = accountName;
      IsAccountSas = isAccountSas;
      SharedAccessUri = sharedAccessUri;
      UseHttps = false;
    }

    /// <summary>
    /// Counterpart of GetObjectData: the key arrives as Base64 of DPAPI data protected for the
    /// current user, so it only decrypts under the same Windows user that serialized it.
    /// </summary>
    protected StorageAccountInfo(SerializationInfo info, StreamingContext context) {
      AccountName = info.GetString("Name");
      string key = info.GetString("Key");
      if (!string.IsNullOrEmpty(key)) {
        AccountKey = Encoding.UTF8.GetString(
          ProtectedData.Unprotect(Convert.FromBase64String(key), null, DataProtectionScope.CurrentUser));
      }
      SharedAccessUri = info.GetString("SharedAccessUri");
      IsAccountSas = info.GetBoolean("IsAccountSas");
      UseHttps = info.GetBoolean("UseHttps");
      AdditionalInfo = info.GetString("AdditionalInfo");
      UseSecondaryEndpoint = info.GetBoolean("UseSecondaryEndpoint");
      DisplayName = info.GetString("DisplayName");
    }

    public Uri BaseUri {
      get {
        // A shared-access URI takes precedence and is used as it stands.
        if (IsSharedAccess) {
          return new Uri(SharedAccessUri);
        }
        if (string.IsNullOrEmpty(AdditionalInfo)) {
          return new Uri(string.Concat(UseHttps ? "https://" : "http://", DefaultEndpoint));
        } else {
          return new Uri(string.Format("{0}://table.{1}", UseHttps ? "https" : "http", AdditionalInfo));
        }
      }
    }

    public bool UseSecondaryEndpoint { get; set; }

    public bool IsAccountSas { get; private set; }

    public bool IsSharedAccess {
      get { return !string.IsNullOrEmpty(SharedAccessUri); }
    }

    public string AccountName {
      get { return m_accountName; }
      // Lowercasing here keeps comparison and hashing consistent; a null value throws
      // NullReferenceException.
      private set { m_accountName = value.ToLower(); }
    }

    public string AccountKey {
      get { return m_accountKey; }
      set {
        // Null or empty clears the key; any other value must decode as Base64, so a key containing
        // a stray character such as # throws ArgumentException.
        if (!string.IsNullOrEmpty(value) && !IsBase64String(value)) {
          throw new ArgumentException(Properties.Error.InvalidAccountKey);
        }
        m_accountKey = value;
      }
    }

    /// <summary>
    /// if true will use the https protocol to connect
    /// </summary>
    public bool UseHttps { get; set; }

    /// <summary>
    /// URI
    /// </summary>
    public string SharedAccessUri { get; set; }

    /// <summary>
    /// Additional info such as the suffix of the account, e.g. core.windows.net, core.chinacloudapi.cn etc.
    /// </summary>
    public string AdditionalInfo { get; set; }

    /// <summary>
    /// Display name for account.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Group name for account.
    /// </summary>
    public string GroupName { get; set; }

    /// <summary>
    /// Tries a full decode and treats a FormatException as not Base64.
    /// </summary>
    internal static bool IsBase64String(string value) {
      try {
        Convert.FromBase64String(value);
        return true;
      } catch (FormatException) {
        // ignore
      }
      return false;
    }

    public override bool Equals(object obj) {
      StorageAccountInfo info = obj as StorageAccountInfo;
      if (info != null) {
        return Equals(info);
      }
      // Objects of other types fall back to reference equality.
      return base.Equals(obj);
    }

    public bool Equals(StorageAccountInfo other) {
      // The names must match. If either side has a shared-access URI, the URIs decide; otherwise
      // the accounts match only when both use or both skip the secondary endpoint. A null other
      // throws NullReferenceException.
      if (string.Equals(AccountName, other.AccountName, StringComparison.CurrentCultureIgnoreCase)) {
        if (!string.IsNullOrEmpty(SharedAccessUri) || !string.IsNullOrEmpty(other.SharedAccessUri)) {
          return string.Equals(SharedAccessUri, other.SharedAccessUri, StringComparison.CurrentCultureIgnoreCase);
        }
        return UseSecondaryEndpoint == other.UseSecondaryEndpoint;
      }
      return false;
    }

    public override string ToString() {
      return string.IsNullOrEmpty(DisplayName) ? AccountName : DisplayName;
    }

    public string ToQualifiedString() {
      return String.Format("{0} ({1})", ToString(), Properties.Resources.AzureTables);
    }

    public override int GetHashCode() {
      // Hashes the shared-access URI when present, otherwise the lowercased account name.
      return
        !string.IsNullOrEmpty(SharedAccessUri) ?
          SharedAccessUri.GetHashCode() : AccountName.ToLower().GetHashCode();
    }

    #region ICloneable Members

    public object Clone() {
      // Shallow copy; every field is a string or a boolean, so the copy holds the same values.
      return MemberwiseClone();
    }

    #endregion

    #region ISerializable Members

    public void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue("Name", AccountName);
      // The key is written as Base64 of DPAPI output for the current user, or as null when there
      // is no key.
      info.AddValue("Key",
        string.IsNullOrEmpty(AccountKey) ? null :
          Convert.ToBase64String(
            ProtectedData.Protect(Encoding.UTF8.GetBytes(AccountKey), null, DataProtectionScope.CurrentUser)));
      info.AddValue("UseHttps", UseHttps);
      info.AddValue("SharedAccessUri", SharedAccessUri);
      info.AddValue("IsAccountSas", IsAccountSas);
      info.AddValue("AdditionalInfo", AdditionalInfo);
      info.AddValue("UseSecondaryEndpoint", UseSecondaryEndpoint);
      info.AddValue("DisplayName", DisplayName);
    }

    #endregion

    #region IStorageAccountInfo Members

    public void Save(XElement element, bool encrypt, bool userScope) {
      element.Add(new XElement("Name", AccountName));
      // Key-based accounts write the key and AdditionalInfo; otherwise the shared-access URI is
      // written instead. With encrypt false the value is still Base64 of its UTF-8 bytes, so Load
      // must be called with the same decrypt and userScope choices.
      if (!string.IsNullOrEmpty(AccountKey)) {
        element.Add(new XElement("Key",
          Convert.ToBase64String(encrypt
            ? ProtectedData.Protect(Encoding.UTF8.GetBytes(AccountKey), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
            : Encoding.UTF8.GetBytes(AccountKey))));
        element.Add(new XElement("AdditionalInfo", AdditionalInfo));
      } else {
        element.Add(new XElement("SharedAccessUri",
            Convert.ToBase64String(encrypt
              ? ProtectedData.Protect(Encoding.UTF8.GetBytes(SharedAccessUri), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
              : Encoding.UTF8.GetBytes(SharedAccessUri))));
      }
      element.Add(new XElement("UseHttps", UseHttps));
      element.Add(new XElement("UseSecondaryEndpoint", UseSecondaryEndpoint));
    }

    public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope) {
      XElement key = element.Element("Key"),
               name = element.Element("Name"),
               secure = element.Element("UseHttps"),
               sharedAccessUri = element.Element("SharedAccessUri"),
               additionalInfo = element.Element("AdditionalInfo"),
               useSecondaryEndpoint = element.Element("UseSecondaryEndpoint");
      // Without a shared-access URI, both Name and Key must be non-empty, or Load returns null.
      if (sharedAccessUri == null || string.IsNullOrEmpty(sharedAccessUri.Value)) {
        if (name == null || string.IsNullOrEmpty(name.Value) || key == null || string.IsNullOrEmpty(key.Value)) {
          return null;
        }
      }

      IStorageAccountInfo accountInfo;
      StorageAccountInfoFactory factory = new StorageAccountInfoFactory();
      if (sharedAccessUri == null || string.IsNullOrEmpty(sharedAccessUri.Value)) {
        string accountKey = Encoding.UTF8.GetString(
          decrypt ? ProtectedData.Unprotect(Convert.FromBase64String(key.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
                  : Convert.FromBase64String(key.Value));
        // UseHttps is true only for the text true in any letter case; a missing element means
        // false.
        accountInfo = factory.CreateAccountInfo(name.Value, accountKey, secure != null && "true".Equals(secure.Value, StringComparison.OrdinalIgnoreCase));
        if (useSecondaryEndpoint != null) {
          ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint = "true".Equals(useSecondaryEndpoint.Value, StringComparison.OrdinalIgnoreCase);
        }

        if (additionalInfo != null) {
          accountInfo.AdditionalInfo = additionalInfo.Value;
        }
      } else {
        // The shared-access path restores only the URI; the name, HTTPS and secondary-endpoint
        // elements are not applied here.
        accountInfo = factory.CreateAccountInfo(
          Encoding.UTF8.GetString(
            decrypt ? ProtectedData.Unprotect(Convert.FromBase64String(sharedAccessUri.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
                    : Convert.FromBase64String(sharedAccessUri.Value)));
      }
      return accountInfo;
    }

    public void Assign(IStorageAccountInfo accountInfo) {
      // The casts require accountInfo to be a StorageAccountInfo; any other implementation throws
      // InvalidCastException after the first four fields have already been copied.
      AccountName = accountInfo.AccountName;
      AccountKey = accountInfo.AccountKey;
      UseHttps = accountInfo.UseHttps;
      AdditionalInfo = accountInfo.AdditionalInfo;
      SharedAccessUri = ((StorageAccountInfo)accountInfo).SharedAccessUri;
      IsAccountSas = ((StorageAccountInfo)accountInfo).IsAccountSas;
      UseSecondaryEndpoint = ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint;
    }

    #endregion
  }
}
