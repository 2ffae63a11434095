/*
 * Describes the favorites pseudo-account. Its name always comes from the localized Favorites
 * resource, and the name setters ignore their input, so every instance has the same name and
 * display name. Equality and hash code depend only on that name, which makes all instances equal
 * to each other. Serialization stores and restores nothing, and Assign and Save do nothing. Only
 * the plain auto properties hold per-instance values.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites.Properties;

namespace TalraRo.CloudXplorer.Favorites
{
    [Serializable]
    public class StorageAccountInfo : IStorageAccountInfo, ICloneable, ISerializable, IEquatable<StorageAccountInfo>
    {
        #region constructor

        public StorageAccountInfo()
        {
        }

        protected StorageAccountInfo(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion constructor

        #region IStorageAccountInfo implementation

        public Uri BaseUri
        {
            get
            {
                return null;
            }
        }

        public string AccountName
        {
            get { return Resources.Favorites; }
            // Assignments are discarded; the name always comes from resources.
            set { }
        }

        public string AccountKey { get; set; }

        public string DisplayName
        {
            get { return this.AccountName; }
            // Also discarded, so the display name always equals AccountName.
            set { }
        }

        public string ToQualifiedString()
        {
            return this.DisplayName;
        }

        public bool UseHttps { get; set; }

        public bool IsReadOnly { get; set; }

        public string AdditionalInfo { get; set; }

        public string DomainName { get; set; }

        public string GroupName { get; set; }

        public string SharedAccessUri { get; set; }

        #endregion IStorageAccountInfo implementation

        #region Object overrides

        public override bool Equals(object obj)
        {
            var info = obj as StorageAccountInfo;
            if (info != null)
            {
                return this.Equals(info);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Lowercasing keeps the hash consistent with the case-insensitive comparison in
            // Equals. Here every instance yields the same hash.
            return this.AccountName.ToLower().GetHashCode();
        }

        #endregion Object overrides

        #region ICloneable implementation

        public object Clone()
        {
            // Makes a shallow copy; the auto-implemented properties are the only state the class
            // declares.
            return this.MemberwiseClone();
        }

        #endregion ICloneable implementation

        #region ISerializable implementation

        /// <summary>
        /// Writes nothing, which matches the protected constructor reading nothing back.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion ISerializable implementation

        #region IEquatable<StorageAccountInfo> implementation

        public bool Equals(StorageAccountInfo other)
        {
            // Names are compared in the current culture, ignoring case.
            return string.Equals(other.AccountName, this.AccountName, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion IEquatable<StorageAccountInfo> implementation

        public void Assign(IStorageAccountInfo accountInfo)
        {
        }

        public void Save(XElement element, bool encrypt, bool userScope)
        {
        }
    }
}
