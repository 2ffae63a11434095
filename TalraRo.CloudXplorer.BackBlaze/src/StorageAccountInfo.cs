using System;
using System.Xml.Linq;
using System.Runtime.Serialization;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze
{
	/// <summary>
	/// A class representing a Backblaze B2 storage account.
	/// </summary>
	[Serializable]
	public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
	{
		internal StorageAccountInfo(string accountName)
			: this(accountName, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="StorageAccountInfo"/> class.
		/// </summary>
		/// <param name="accountName">An account name.</param>
		/// <param name="accountKey">An account key.</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="accountName"/> is <see langword="null"/> or empty.
		/// </exception>
		public StorageAccountInfo(string accountName, string accountKey)
		{
			// Only the name is checked here; a null key is accepted and stays null until set.
			if (string.IsNullOrEmpty(accountName)) { throw new ArgumentNullException("accountName"); }

			AccountName = accountName;
			AccountKey = accountKey;
			UseHttps = true;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		[SuppressMessage("Microsoft.Security", "CA2238:ImplementSerializationConstructorsCorrectly", Justification = "It handles deserialization logic")]
		protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
		{
			// Field names "Name", "Key", "IsReadOnly" and "DisplayName" must match those written
			// in GetObjectData.
			AccountName = info.GetString("Name");
			string key = info.GetString("Key");

			// An empty stored key leaves AccountKey null. Otherwise the blob was protected for the
			// current Windows user, so Unprotect throws CryptographicException under any other
			// user.
			if (!string.IsNullOrEmpty(key))
			{
				byte[] accountKey = ProtectedData.Unprotect(Convert.FromBase64String(key), null, DataProtectionScope.CurrentUser);
				AccountKey = System.Text.Encoding.UTF8.GetString(accountKey);
			}

			// UseHttps is not serialized and is always true after deserialization. GroupName,
			// DomainName and AdditionalInfo are not stored either, so they come back null.
			UseHttps = true;
			IsReadOnly = info.GetBoolean("IsReadOnly");
			DisplayName = info.GetString("DisplayName");
		}


		/// <summary>
		/// The same fixed address is returned for every account.
		/// </summary>
		public Uri BaseUri
		{
			get { return new Uri("https://www.backblaze.com/b2/"); }
		}

		/// <summary>
		/// Gets the name of the account.
		/// </summary>
		/// <value>The name of the account.</value>
		public string AccountName { get; private set; }

		/// <summary>
		/// Gets or sets the account key.
		/// </summary>
		/// <value>The account key.</value>
		public string AccountKey { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether to use Https.
		/// </summary>
		/// <value><see langword="true"/> if Https should be used; otherwise, <see langword="false"/>.</value>
		public bool UseHttps { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this account by default is readonly.
		/// </summary>
		/// <value>
		/// <see langword="true"/> if this account by default is readonly; otherwise, <see langword="false"/>.
		/// </value>
		public bool IsReadOnly { get; set; }

		public string AdditionalInfo { get; set; }

		/// <summary>
		/// Gets or sets the display name of this account.
		/// </summary>
		/// <value>The display name of this account.</value>
		public string DisplayName { get; set; }

		/// <summary>
		/// Gets or sets the name of the group, that this account belongs to.
		/// </summary>
		/// <value>The name of the group that this account belongs to.</value>
		public string GroupName { get; set; }

		/// <summary>
		/// Gets or sets the name of the domain, that this account belongs to.
		/// </summary>
		/// <value>The name of the domain that this account belongs to.</value>
		public string DomainName { get; set; }

		#region Methods

		#region Equals

		public override bool Equals(object obj)
		{
			var other = obj as StorageAccountInfo;

			if (other != null)
			{
				return Equals(other);
			}

			return base.Equals(obj);
		}

		/// <summary>
		/// Two accounts are equal when their names match ignoring case, whatever their keys or
		/// display names.
		/// </summary>
		public bool Equals(StorageAccountInfo other)
		{
			return string.Equals(AccountName, other.AccountName, StringComparison.InvariantCultureIgnoreCase);
		}

		#endregion

		/// <summary>
		/// Falls back to the account name when no display name is set.
		/// </summary>
		public override string ToString()
		{
			if (!string.IsNullOrEmpty(DisplayName))
			{
				return DisplayName;
			}

			return AccountName;
		}

		public string ToQualifiedString()
		{
			return string.Format("{0} ({1})", ToString(), Properties.Resources.BackBlaze);
		}

		public override int GetHashCode()
		{
			return StringComparer.InvariantCultureIgnoreCase.GetHashCode(AccountName);
		}

		#region ICloneable Members

		/// <summary>
		/// A shallow copy is enough here because every field is a string or a boolean.
		/// </summary>
		public object Clone()
		{
			return MemberwiseClone();
		}

		#endregion

		#region ISerializable Members

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Name", AccountName);

			// AccountKey must be non-null here, because Encoding.GetBytes throws on null. The key
			// is always protected with CurrentUser scope, whatever scope Save uses.
			var accountKey = ProtectedData.Protect(
				System.Text.Encoding.UTF8.GetBytes(AccountKey), null, DataProtectionScope.CurrentUser);

			string key = Convert.ToBase64String(accountKey);
			info.AddValue("Key", key);

			info.AddValue("IsReadOnly", IsReadOnly);
			info.AddValue("DisplayName", DisplayName);
		}

		#endregion

		/// <summary>
		/// Writes only Name, Key and IsReadOnly, so display and group names are not part of this
		/// element. With encrypt false the key is only Base64-encoded, not protected. Load must be
		/// given the same encrypt and userScope values used here.
		/// </summary>
		public void Save(XElement element, bool encrypt, bool userScope)
		{
			element.Add(new XElement("Name", AccountName));

			string key;

			if (encrypt)
			{
				byte[] accountKey = ProtectedData.Protect(
					System.Text.Encoding.UTF8.GetBytes(AccountKey),
					null,
					userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine);
				key = Convert.ToBase64String(accountKey);
			}
			else
			{
				key = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(AccountKey));
			}

			element.Add(new XElement("Key", key));
			element.Add(new XElement("IsReadOnly", IsReadOnly));
		}

		/// <summary>
		/// Returns null when Name or Key is missing or empty. If decrypt or userScope differ from
		/// the values used when saving, Unprotect or FromBase64String throws.
		/// </summary>
		public static IStorageAccountInfo Load(XElement element, bool decrypt, bool userScope)
		{
			var key = element.Element("Key");
			var name = element.Element("Name");
			var readOnly = element.Element("IsReadOnly");

			if (name == null || String.IsNullOrEmpty(name.Value) || key == null || String.IsNullOrEmpty(key.Value))
			{
				return null;
			}

			var factory = new StorageAccountInfoFactory();

			string accessKey = System.Text.Encoding.UTF8.GetString(
				decrypt
					? ProtectedData.Unprotect(Convert.FromBase64String(key.Value), null, userScope ? DataProtectionScope.CurrentUser : DataProtectionScope.LocalMachine)
					: Convert.FromBase64String(key.Value));

			// The useHttps argument has no effect, because the constructor always sets UseHttps.
			var info = factory.CreateAccountInfo(name.Value, accessKey, true);

			if (readOnly != null)
			{
				// XElement writes a boolean as "true" or "false". Without the element, IsReadOnly
				// stays false.
				info.IsReadOnly = string.Equals("true", readOnly.Value, StringComparison.OrdinalIgnoreCase);
			}

			return info;
		}

		/// <summary>
		/// Display, group and domain names are kept from this instance, not copied.
		/// </summary>
		public void Assign(IStorageAccountInfo accountInfo)
		{
			AccountName = accountInfo.AccountName;
			AccountKey = accountInfo.AccountKey;
			UseHttps = true;
			IsReadOnly = accountInfo.IsReadOnly;
		}

		#endregion

	}
}
