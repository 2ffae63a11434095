using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    /// <summary>
    /// Defines the properties for a share or a directory.
    /// </summary>
    [Serializable]
    public class FolderProperties : BaseProperties, ISerializable, IEquatable<FolderProperties>
    {
        #region Constructor

        public FolderProperties(string name) : base(name)
        { }

        #endregion

        #region ISerializable

        protected FolderProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        #region Object Method Overrides

        /// <summary>
        /// Lowercased so names differing only in case hash alike, matching the case-insensitive
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // Take the hash of the name only.
            // If it exists twice at the same level then it's klutzy.
            return Name.ToLower().GetHashCode();
        }

        /// <summary>
        /// Only the name counts, so equal folders may differ in ETag or modification time.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Don't check the last modified date.
            // It might get touched.
            FolderProperties folder = obj as FolderProperties;

            if (folder != null)
                return Equals(folder);

            return base.Equals(obj);
        }

        #endregion

        #region IEquatable

        public bool Equals(FolderProperties other)
        {
            // Throws on a null argument; culture-sensitive case-insensitive comparison may not
            // always agree with ToLower in GetHashCode.
            return string.Equals(Name, other.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        #endregion
    }
}
