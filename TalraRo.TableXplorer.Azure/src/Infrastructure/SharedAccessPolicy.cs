/*
 * Serializable access policy that holds an identifier, optional start and expiry times, and
 * permission flags. Identity rests only on Id, compared case-sensitively in the current culture,
 * so policies with the same Id are equal whatever their times or permissions. Clone returns a
 * memberwise copy.
 */
using System;

namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    [Serializable]
    internal class SharedAccessPolicy : ICloneable, IEquatable<SharedAccessPolicy>
    {
        /// <summary>
        /// Id stays null when the parameterless constructor is used, and GetHashCode requires a
        /// non-null Id.
        /// </summary>
        public string Id { get; private set; }

        public DateTime? StartTime { get; set; }

        public DateTime? ExpiryTime { get; set; }

        public SharedAccessPermissions Permissions { get; set; }

        public SharedAccessPolicy()
        {
        }

        public SharedAccessPolicy(string id)
        {
            if (String.IsNullOrEmpty(id))
            {
                // An empty id is rejected with the same exception as a null one.
                throw new ArgumentNullException("id");
            }
            this.Id = id;
        }

        public object Clone()
        {
            // Every field is a value type or an immutable string, so the memberwise copy can be
            // changed without affecting the original.
            return this.MemberwiseClone();
        }

        public bool HasPermission(SharedAccessPermissions perm)
        {
            // True if any of the requested flags is set, not all: with Permissions = Read, asking
            // for Read|Write returns true.
            return (this.Permissions & perm) != 0;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            SharedAccessPolicy policy = obj as SharedAccessPolicy;
            if (obj != null)
            {
                return this.Equals(policy);
            }
            return base.Equals(obj);
        }

        public bool Equals(SharedAccessPolicy other)
        {
            if (other == null)
            {
                return false;
            }
            return String.Equals(other.Id, this.Id, StringComparison.CurrentCulture);
        }
    }
}
