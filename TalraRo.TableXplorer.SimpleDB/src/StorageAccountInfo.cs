/*
 * Holds the name, key and connection settings of a SimpleDB account, and writes them out either
 * through binary serialization or as XML elements. GetObjectData and the protected constructor
 * form one pair and use the same five keys; in that pair the key is always protected with Windows
 * DPAPI for the current user. Save and Load form the other pair, where the caller picks whether to
 * encrypt and which DPAPI scope to use. Load builds its result through StorageAccountInfoFactory
 * rather than this constructor. Equality and hashing look only at AccountName.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Xml.Linq;
using System.Runtime.Serialization;
using TalraRo.TableXplorer.SimpleDB.Properties;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB
{
	[Serializable()]
	public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
	{
		internal StorageAccountInfo(string accountName)
			: this(accountName, null)
		{}

		/// <summary>
		/// Throws if the name is null or empty. The key may be null. UseHttps starts out false.
		/// </summary>
		public StorageAccountInfo(string accountName, string accountKey)
		{
			if (string.IsNullOrEmpty(accountName))
			{
				throw new ArgumentNullException("accountName");
			}

			this.AccountName = accountName;
			this.AccountKey = accountKey;

			this.UseHttps = false;
		}

		/// <summary>
		/// Reads the keys written by GetObjectData. The key is unprotected with CurrentUser scope,
		/// so only the Windows user who wrote it can read it back. An empty stored key leaves
		/// AccountKey null.
		/// </summary>
		protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
		{
			this.AccountName = info.GetString("Name");

			string encodedAccountKey = info.GetString("Key");
			if (!string.IsNullOrEmpty(encodedAccountKey))
			{
				this.AccountKey = Encoding.UTF8.GetString(ProtectedData.Unprotect(Convert.FromBase64String(encodedAccountKey), null, DataProtectionScope.CurrentUser));
			}

			this.UseHttps = info.GetBoolean("UseHttps");

			this.DisplayName = info.GetString("DisplayName");
			this.AdditionalInfo = info.GetString("AdditionalInfo");
		}

		/// <summary>
		/// The host is always the USStandard endpoint, whatever region AdditionalInfo names. Only
		/// the scheme changes, following UseHttps.
		/// </summary>
		public Uri BaseUri
		{
			get
			{
				string prefix = this.UseHttps ? "https://" : "http://";
				return new Uri(prefix + SimpleDBRegion.USStandard.Endpoint);
			}
		}

		public string AccountName { get; private set; }
		public string AccountKey { get; set; }
		public bool UseHttps { get; set; }
		public string AdditionalInfo { get; set; }

		public string DisplayName { get; set; }
		public string GroupName { get; set; }

		public string DomainName { get; set; }

		/// <summary>
		/// Any object that is not a StorageAccountInfo falls back to reference equality.
		/// </summary>
		public override bool Equals(object obj)
		{
			StorageAccountInfo info = obj as StorageAccountInfo;
			if (info != null)
			{
				return this.Equals(info);
			}
			return base.Equals(obj);
		}

		public bool Equals(StorageAccountInfo other)
		{
			return string.Equals(this.AccountName, other.AccountName, StringComparison.InvariantCulture);
		}

		/// <summary>
		/// Without a display name, the result is the account name followed by the region parsed
		/// from AdditionalInfo in parentheses.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(this.DisplayName))
			{
				return this.DisplayName;
			}

			return string.Format("{0} ({1})", this.AccountName, SimpleDBRegion.Parse(this.AdditionalInfo).Name);
		}

		public string ToQualifiedString()
		{
			return string.Format("{0} ({1})", this.ToString(), Resources.AmazonSimpleDB);
		}

		/// <summary>
		/// Agrees with Equals because both depend on AccountName alone.
		/// </summary>
		public override int GetHashCode()
		{
			return this.AccountName.GetHashCode();
		}

		public object Clone()
		{
			return this.MemberwiseClone();
		}

		/// <summary>
		/// A null key is written as an empty string, which the deserializing constructor reads back
		/// as no key.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", this.AccountName);

			byte[] rawAccountKey = Encoding.UTF8.GetBytes(this.AccountKey ?? string.Empty);
			string encodedAccountKey = this.AccountKey == null ? string.Empty : Convert.ToBase64String(ProtectedData.Protect(rawAccountKey, null, DataProtectionScope.CurrentUser));
			info.AddValue("Key", encodedAccountKey);

			info.AddValue("UseHttps", this.UseHttps);

			info.AddValue("DisplayName", this.DisplayName);
			info.AddValue("AdditionalInfo", this.AdditionalInfo);
		}

		/// <summary>
		/// When encrypt is false the key is only Base64-encoded. Load must be called with the same
		/// encrypt and userScope values. DisplayName is not written.
		/// </summary>
		public void Save(XElement element, bool encrypt, bool userScope)
		{
			element.Add(new XElement("Name", this.AccountName));

			byte[] rawAccountKey = Encoding.UTF8.GetBytes(this.AccountKey ?? string.Empty);
			string encodedAccountKey = Convert.ToBase64String(encrypt ? ProtectedData.Protect(rawAccountKey, null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : rawAccountKey);
			element.Add(new XElement("Key", encodedAccountKey));

			element.Add(new XElement("UseHttps", this.UseHttps));
			element.Add(new XElement("AdditionalInfo", this.AdditionalInfo));
		}

		/// <summary>
		/// Returns null when the name or key element is missing or empty. For example, a null key
		/// saved without encryption becomes zero bytes, whose Base64 form is "", so that entry
		/// loads as null. XElement writes bools as "true" or "false", which explains the
		/// case-insensitive check.
		/// </summary>
		public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
		{
			var keyElement = element.Element("Key");
			var nameElement = element.Element("Name");
			var useHttpsElement = element.Element("UseHttps");
			var additionalInfoElement = element.Element("AdditionalInfo");

			if (nameElement == null || string.IsNullOrEmpty(nameElement.Value) ||
				keyElement == null || string.IsNullOrEmpty(keyElement.Value))
			{
				return null;
			}

			IStorageAccountInfo storageAccountInfo = new StorageAccountInfoFactory().CreateAccountInfo(
				nameElement.Value, 
				Encoding.UTF8.GetString(decrypt ? ProtectedData.Unprotect(Convert.FromBase64String(keyElement.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine) : Convert.FromBase64String(keyElement.Value)),
				useHttpsElement != null && "true".Equals(useHttpsElement.Value, StringComparison.OrdinalIgnoreCase));

			if (additionalInfoElement != null)
			{
				storageAccountInfo.AdditionalInfo = additionalInfoElement.Value;
			}

			return storageAccountInfo;
		}

		/// <summary>
		/// Copies four settings. DisplayName, GroupName and DomainName keep their current values.
		/// </summary>
		public void Assign(IStorageAccountInfo accountInfo)
		{
			this.AccountName = accountInfo.AccountName;
			this.AccountKey = accountInfo.AccountKey;
			this.UseHttps = accountInfo.UseHttps;
			this.AdditionalInfo = accountInfo.AdditionalInfo;
		}
	}
}
