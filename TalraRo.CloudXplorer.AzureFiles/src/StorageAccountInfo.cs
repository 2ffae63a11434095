/*
 * Holds the connection details for an Azure Files account, either a named account with a key or a
 * shared access URI, and derives the service base URI from them. Binary serialization and XML
 * Save/Load both encrypt secrets with Windows DPAPI through ProtectedData. Serialization always
 * uses the current-user scope, while Save and Load take a scope flag and an encryption switch.
 * Equality and hashing treat a shared access URI as the whole identity and otherwise use name plus
 * endpoint. Load builds instances through the factory, and Assign copies state from one instance
 * to another.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles
{
  #region StorageAccountInfo
  [Serializable]
  public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
  {
    #region Constants
    /// <summary>
    /// BaseUri uses this host when no custom endpoint is set in AdditionalInfo.
    /// </summary>
    public const string DefaultEndpoint = "file.core.windows.net";

    public const string ChinaCloudEndpoint = "file.core.chinacloudapi.cn";

    public const string GovCloudEndpoint = "file.core.usgovcloudapi.net";

    public const string GermanyCloudEndpoint = "file.core.cloudapi.de";
    #endregion

    #region Fields
    private string m_accountName;
    /// <summary>
    /// The value is kept as given; the setter admits only null, empty or Base64 text.
    /// </summary>
    private string m_accountKey;
    #endregion

    #region Construction
    public StorageAccountInfo(string accountName)
      : this(accountName, null, false)
    {
    }

    /// <summary>
    /// Throws ArgumentNullException for a null or empty name. A null or empty URI makes the account
    /// key-based, and HTTPS starts off.
    /// </summary>
    public StorageAccountInfo(string accountName, string sharedAccessUri, bool isAccountSas)
    {
      if (string.IsNullOrEmpty(accountName))
        throw new ArgumentNullException("accountName");

      AccountName = accountName;
      IsAccountSas = isAccountSas;
      SharedAccessUri = sharedAccessUri;
      UseHttps = false;
    }
    #endregion

    #region Deserialization
    /// <summary>
    /// Reads the same keys that GetObjectData writes. The stored key is Base64 of DPAPI-protected
    /// UTF-8 bytes and is decrypted in current-user scope, so decryption needs the same Windows
    /// user that serialized it.
    /// </summary>
    protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
    {
      AccountName = info.GetString("Name");

      var key = info.GetString("Key");
      if (!string.IsNullOrEmpty(key))
        AccountKey = UTF8Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(key), null, DataProtectionScope.CurrentUser));

      SharedAccessUri = info.GetString("SharedAccessUri");
      IsAccountSas = info.GetBoolean("IsAccountSas");
      UseHttps = info.GetBoolean("UseHttps");
      IsReadOnly = info.GetBoolean("IsReadOnly");
      AdditionalInfo = info.GetString("AdditionalInfo");
      UseSecondaryEndpoint = info.GetBoolean("UseSecondaryEndpoint");
      DisplayName = info.GetString("DisplayName");
      DomainName = info.GetString("DomainName");
    }
    #endregion
        
    #region Properties

    public Uri BaseUri
    {
      get 
      {
        if (IsSharedAccess)
        {
          return new Uri(SharedAccessUri);
        }
        else if (string.IsNullOrEmpty(AdditionalInfo))
        {
          return new Uri((UseHttps ? "https://" : "http://") + DefaultEndpoint);
        }
        else
        {
          return new Uri(string.Format("{0}://file.{1}", UseHttps ? "https" : "http", AdditionalInfo));
        }
      }
    }

    public bool UseSecondaryEndpoint { get; set; }

    public bool IsAccountSas { get; private set; }

    /// <summary>
    /// BaseUri, Equals, GetHashCode and Save all branch on this flag.
    /// </summary>
    public bool IsSharedAccess
    {
      get 
      { 
        return !string.IsNullOrEmpty(SharedAccessUri); 
      }
    }

    public string AccountName
    {
      get { return m_accountName; }
      private set 
      { 
        // Keep all strage account names lower case. This is needed since
        // names are used as part of the URI for blob, table and queues. 
        m_accountName = value.ToLower();
      }
    }

    public string AccountKey
    {
      get { return m_accountKey; }
      // Null or empty clears the key. Any other value must decode as Base64, or ArgumentException
      // is thrown before the field changes.
      set 
      {
        if (!string.IsNullOrEmpty(value) && !IsBase64String(value))        
          throw new ArgumentException(Properties.Error.InvalidAccountKey);
        
        m_accountKey = value;
      }
    }

    public bool UseHttps { get; set; }

    public bool IsReadOnly { get; set; }

    public string SharedAccessUri { get; private set; }

    public string AdditionalInfo { get; set; }
    
    public string DisplayName { get; set; }

    public string GroupName { get; set; }

    public string DomainName { get; set; }
    #endregion
          
    #region Methods
    /// <summary>
    /// Decodes the value and discards the result. Only a FormatException is caught and reported as
    /// false.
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
    #endregion

    #region Overrides
    public override bool Equals(object obj)
    {
      var other = obj as StorageAccountInfo;
      if (other != null)
        return Equals(other);

      return base.Equals(obj);
    }
    #endregion

    #region IEquatable<StorageAccountInfo> Members

    /// <summary>
    /// Names compare case-insensitively. If either side has a shared access URI, the URIs alone
    /// decide. Otherwise two empty endpoints match (null and "" count as the same), and non-empty
    /// endpoints must match exactly, including case.
    /// </summary>
    public bool Equals(StorageAccountInfo other)
    {
      if (string.Equals(AccountName, other.AccountName, StringComparison.CurrentCultureIgnoreCase))
      {
        if (!string.IsNullOrEmpty(SharedAccessUri) || !string.IsNullOrEmpty(other.SharedAccessUri))
          return string.Equals(SharedAccessUri, other.SharedAccessUri, StringComparison.CurrentCultureIgnoreCase);

        if (string.IsNullOrEmpty(AdditionalInfo) && string.IsNullOrEmpty(other.AdditionalInfo))
          return true;

        return string.Equals(AdditionalInfo, other.AdditionalInfo);
      }

      return false;
    }

    #endregion

    #region ToString
    /// <summary>
    /// Uses DisplayName when it is set and otherwise the lower-cased account name.
    /// </summary>
    public override string ToString()
    {
      if (!string.IsNullOrEmpty(DisplayName))
        return DisplayName;

      return AccountName;
    }

    public string ToQualifiedString()
    {
      return string.Format("{0} ({1})", ToString(), Properties.Resources.AzureFiles);
    }
    #endregion

    #region GetHashCode

    public override int GetHashCode()
    {
      int hashCode;

      if (!string.IsNullOrEmpty(SharedAccessUri))
      {
        // If the uri is based on a shared access policy the hashcode
        // only depends on the uri since it contains all information
        // about name, permissions and so on
        hashCode = SharedAccessUri.GetHashCode();
      }
      else
      {
        // Account hash code is based on name and endpoint
        hashCode = AccountName.ToLowerInvariant().GetHashCode();

        // The endpoint is XORed in only when set, so null and empty endpoints hash alike, just as
        // Equals treats them.
        if (!string.IsNullOrEmpty(AdditionalInfo))
          hashCode = hashCode ^ AdditionalInfo.ToLowerInvariant().GetHashCode();
      }

      return hashCode;
    }

    #endregion

    #region ICloneable Members

    /// <summary>
    /// MemberwiseClone makes a shallow copy; every field here is a string or a bool.
    /// </summary>
    public object Clone()
    {
      return MemberwiseClone();
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// The key is written as Base64 of DPAPI-protected UTF-8 bytes in current-user scope, or as
    /// null when there is no key.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Name", AccountName);
      info.AddValue("Key", string.IsNullOrEmpty(AccountKey) 
        ? null 
        : Convert.ToBase64String(ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(AccountKey), null, DataProtectionScope.CurrentUser)));
      info.AddValue("UseHttps", UseHttps);
      info.AddValue("IsReadOnly", IsReadOnly);
      info.AddValue("SharedAccessUri", SharedAccessUri);
      info.AddValue("IsAccountSas", IsAccountSas);
      info.AddValue("AdditionalInfo", AdditionalInfo);
      info.AddValue("UseSecondaryEndpoint", UseSecondaryEndpoint);
      info.AddValue("DisplayName", DisplayName);
      info.AddValue("DomainName", DomainName);
    }

    #endregion

    #region Persistance
    /// <summary>
    /// Writes the key and the endpoint when a key exists, and otherwise the shared access URI. With
    /// encrypt off, the secret is only Base64-encoded UTF-8, and userScope picks CurrentUser or
    /// LocalMachine DPAPI scope. Load must be called with the same flags to read the data back.
    /// </summary>
    public void Save(XElement element, bool encrypt, bool userScope)
    {
      element.Add(new XElement("Name", AccountName));

      if (!string.IsNullOrEmpty(AccountKey))
      {
        element.Add(new XElement("Key", Convert.ToBase64String(encrypt 
          ? ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(AccountKey), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
          : UTF8Encoding.UTF8.GetBytes(AccountKey))));

        element.Add(new XElement("AdditionalInfo", AdditionalInfo));
      }
      else
      {
        element.Add(new XElement("SharedAccessUri", Convert.ToBase64String(encrypt
          ? ProtectedData.Protect(UTF8Encoding.UTF8.GetBytes(SharedAccessUri), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
          : UTF8Encoding.UTF8.GetBytes(SharedAccessUri))));
      }

      element.Add(new XElement("UseHttps", UseHttps));
      element.Add(new XElement("IsReadOnly", IsReadOnly));
      element.Add(new XElement("UseSecondaryEndpoint", UseSecondaryEndpoint));
      element.Add(new XElement("DomainName", DomainName));
    }

    /// <summary>
    /// Returns null unless there is a non-empty SharedAccessUri or both a non-empty Name and Key. A
    /// URI, when present, takes precedence over name and key, and only the key branch reads
    /// UseHttps, UseSecondaryEndpoint and AdditionalInfo. Boolean elements count as true only for
    /// "true" in any letter case.
    /// </summary>
    public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
    {
      var keyElement = element.Element("Key");
      var nameElement = element.Element("Name");
      var httpsElement = element.Element("UseHttps");
      var readonlyElement = element.Element("IsReadOnly");
      var sharedAccessUriElement = element.Element("SharedAccessUri");
      var additionalInfoElement = element.Element("AdditionalInfo");
      var useSecondaryEndpointElement = element.Element("UseSecondaryEndpoint");
      var domainNameElement = element.Element("DomainName");

      if ((sharedAccessUriElement == null || string.IsNullOrEmpty(sharedAccessUriElement.Value)) &&
        (nameElement == null || string.IsNullOrEmpty(nameElement.Value) || keyElement == null || string.IsNullOrEmpty(keyElement.Value)))
      {
        return null;
      }

      IStorageAccountInfo accountInfo;
      var factory = new StorageAccountInfoFactory();

      if ((sharedAccessUriElement == null || string.IsNullOrEmpty(sharedAccessUriElement.Value)))
      {
        string key = UTF8Encoding.UTF8.GetString((decrypt 
          ? ProtectedData.Unprotect(Convert.FromBase64String(keyElement.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
          : Convert.FromBase64String(keyElement.Value)));

        accountInfo = factory.CreateAccountInfo(nameElement.Value, key, httpsElement != null && "true".Equals(httpsElement.Value, StringComparison.OrdinalIgnoreCase));

        // Assumes the factory returned a StorageAccountInfo; the cast throws if it did not.
        if (useSecondaryEndpointElement != null)
          ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint = "true".Equals(useSecondaryEndpointElement.Value, StringComparison.OrdinalIgnoreCase);          

        if (additionalInfoElement != null)
          accountInfo.AdditionalInfo = additionalInfoElement.Value;
      }
      else
      {
        accountInfo = factory.CreateAccountInfo(UTF8Encoding.UTF8.GetString(decrypt
          ? ProtectedData.Unprotect(Convert.FromBase64String(sharedAccessUriElement.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
          : Convert.FromBase64String(sharedAccessUriElement.Value)));
      }

      if (domainNameElement != null)
        accountInfo.DomainName = domainNameElement.Value;

      if (readonlyElement != null)
        accountInfo.IsReadOnly = "true".Equals(readonlyElement.Value, StringComparison.OrdinalIgnoreCase);

      return accountInfo;
    }
    #endregion

    #region Assign
    /// <summary>
    /// Copies settings from another instance, and another IStorageAccountInfo type throws
    /// InvalidCastException at the casts. AccountName is lower-cased again and AccountKey is
    /// revalidated through their setters, while DisplayName is left as it was.
    /// </summary>
    public void Assign(IStorageAccountInfo accountInfo)
    {
      AccountName = accountInfo.AccountName;
      AccountKey = accountInfo.AccountKey;
      UseHttps = accountInfo.UseHttps;
      IsReadOnly = accountInfo.IsReadOnly;
      DomainName = accountInfo.DomainName;
      AdditionalInfo = accountInfo.AdditionalInfo;
      SharedAccessUri = ((StorageAccountInfo)accountInfo).SharedAccessUri;
      IsAccountSas = ((StorageAccountInfo)accountInfo).IsAccountSas;
      UseSecondaryEndpoint = ((StorageAccountInfo)accountInfo).UseSecondaryEndpoint;

    }
    #endregion
  }
  #endregion
}
