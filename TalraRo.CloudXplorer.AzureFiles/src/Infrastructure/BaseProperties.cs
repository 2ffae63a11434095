/*
 * Holds the name, entity tag and last-modified time common to storage items, and carries all three
 * through .NET custom serialization. GetObjectData writes them under fixed keys and the protected
 * constructor reads the same keys back, so the key strings in both places must stay in step. Only
 * the public constructor rejects a null name.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public abstract class BaseProperties : ISerializable
    {
        #region Properties

        /// <summary>
        /// Gets the name of the item.
        /// </summary>
        public string Name { get; internal set; }

        public BaseProperties(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");

            Name = name;
        }

        #endregion

        #region ISerializable

        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            Name = info.GetString("Name");
            ETag = info.GetString("ETag");
            // A null last-modified time is stored as a boxed null by GetObjectData, and this cast
            // turns it back into a null DateTime?.
            LastModifiedUtc = (DateTime?) info.GetValue("LastModifiedUtc", typeof(DateTime?));
        }

        #endregion

        #region Methods

        public string ETag { get; internal set; }
        public DateTime? LastModifiedUtc { get; set; }

        public override string ToString()
        {
            return Name;
        }

        [SecurityPermission(SecurityAction.LinkDemand, Flags=SecurityPermissionFlag.SerializationFormatter)]
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", Name);
            info.AddValue("ETag", ETag);
            info.AddValue("LastModifiedUtc", LastModifiedUtc);
        }

        #endregion
    }
}
