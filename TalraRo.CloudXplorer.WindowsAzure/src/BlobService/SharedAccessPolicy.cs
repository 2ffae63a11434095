/*
 * Represents a named access policy with optional start and expiry times and a permission flag set.
 * Hashing and equality rest only on Id.
 */
using System;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    [Serializable]
    public class SharedAccessPolicy : ICloneable
    {
        public string Id { get; private set; }
        public DateTime? StartTime { get; set; }
        public DateTime? ExpiryTime { get; set; }
        public SharedAccessPermissions Permissions { get; set; }

        public SharedAccessPolicy()
        {

        }

        public SharedAccessPolicy(string id)
        {
            // Empty strings are rejected as well as null, and both are reported as
            // ArgumentNullException.
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");

            this.Id = id;
        }

        public object Clone()
        {
            // MemberwiseClone gives a shallow copy of the four properties.
            return MemberwiseClone();
        }

        public bool HasPermission(SharedAccessPermissions perm)
        {
            // True when any bit of perm is set, so asking for two flags when only one is granted
            // still returns true.
            return (Permissions & perm) != 0;
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is SharedAccessPolicy)
            {
                var o = obj as SharedAccessPolicy;
                // Ids are compared case-sensitively under the current culture; objects of other
                // types fall back to reference equality.
                return String.Compare(o.Id, this.Id, StringComparison.CurrentCulture) == 0;
            }

            return base.Equals(obj);
        }


    }
}
