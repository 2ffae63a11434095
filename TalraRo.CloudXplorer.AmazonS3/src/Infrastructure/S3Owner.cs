/*
 * Identifies an owner by a required Id and an optional DisplayName, formats it for display, orders
 * owners by display name, and serializes both values under fixed keys.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3Owner : IComparable<S3Owner>, ISerializable
    {
        #region Constructor

        /// <summary>
        /// Rejects a null id, so every instance built this way has one. An empty string is still
        /// accepted.
        /// </summary>
        public S3Owner(string id)
        {
            if (id == null)
            {
                throw new ArgumentNullException("id");
            }
            Id = id;
        }

        protected S3Owner(SerializationInfo info, StreamingContext context)
        {
            Id = info.GetString("Id");
            DisplayName = info.GetString("DisplayName");
        }

        #endregion

        #region Public properties

        public string Id { get; private set; }

        public string DisplayName { get; set; }
        
        #endregion

        #region Public methods

        /// <summary>
        /// Falls back to the bare Id when there is no display name. Otherwise, DisplayName "backup"
        /// with Id "123" gives "backup (123)".
        /// </summary>
        public string ToQualifiedString()
        {
            if (string.IsNullOrEmpty(DisplayName))
            {
                return Id;
            }

            return string.Format("{0} ({1})", DisplayName, Id);
        }

        public override string ToString()
        {
            // Returns DisplayName as it stands, so an owner without one yields null or empty text.
            return DisplayName;
        }

        #endregion

        #region IComparable<S3Owner> members

        /// <summary>
        /// Owners without a display name sort before named ones and tie with each other whatever
        /// their Id. Named owners compare by the culture-sensitive string.CompareTo.
        /// </summary>
        public int CompareTo(S3Owner other)
        {
            if (string.IsNullOrEmpty(DisplayName))
            {
                return string.IsNullOrEmpty(other.DisplayName) ? 0 : -1;
            }

            if (string.IsNullOrEmpty(other.DisplayName))
            {
                return 1;
            }

            return DisplayName.CompareTo(other.DisplayName);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// The keys must match those read by the protected constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue("DisplayName", DisplayName);
        }

        #endregion
    }
}
