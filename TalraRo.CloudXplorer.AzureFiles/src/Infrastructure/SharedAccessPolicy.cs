/*
 * Describes one stored access policy of a share: an identifier, optional start and expiry times,
 * and a set of permission flags. Equality and hashing use only the Id, compared case-sensitively
 * under the current culture, so two policies with the same Id are equal even if their times or
 * permissions differ. Clone makes a memberwise copy.
 */
using System;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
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
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException("id");
            }

            Id = id;
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public bool HasPermission(SharedAccessPermissions perm)
        {
            // True when any bit of perm is set; for example, Permissions of Read checked against
            // Read|Write returns true.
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
                return string.Compare(((SharedAccessPolicy)obj).Id, Id, StringComparison.CurrentCulture) == 0;
            }

            return base.Equals(obj);
        }
    }
}
