/*
 * Holds a named shared-access policy: an Id, an optional start and expiry time, and permission
 * flags. Instances compare and hash by Id alone, so times and permissions don't affect equality.
 */
using System;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    [Serializable]
    public class SharedAccessPolicy : ICloneable
    {
        #region Public properties

        public string Id { get; private set; }
        public DateTime? StartTime { get; set; }
        public DateTime? ExpiryTime { get; set; }
        public SharedAccessPermissions Permissions { get; set; }

        #endregion

        #region Public constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        public SharedAccessPolicy()
        {
        }

        /// <summary>
        /// Constructs an instance using the specified Id.
        /// </summary>
        /// <param name="id">Policy Identifier.</param>
        public SharedAccessPolicy(string id)
        {
            // A null or empty Id is rejected; Id can be set only here.
            if (string.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");

            Id = id;
        }

        #endregion

        #region Public methods

        /// <inheritdoc />
        public object Clone()
        {
            // Shallow copy; every field is a string, nullable DateTime or enum value.
            return MemberwiseClone();
        }

        public bool HasPermission(SharedAccessPermissions perm)
        {
            // True when any bit of perm is held, so passing two combined flags succeeds if either
            // is granted.
            return (Permissions & perm) != 0;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is SharedAccessPolicy)
                return string.Compare((obj as SharedAccessPolicy).Id, Id, StringComparison.CurrentCulture) == 0;
            // A non-policy object falls back to reference equality.
            return base.Equals(obj);
        }

        #endregion
    }
}
