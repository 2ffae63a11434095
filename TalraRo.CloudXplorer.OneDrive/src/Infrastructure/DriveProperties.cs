/*
 * Drive properties whose equality depends on the id alone, compared case-insensitively, with the
 * name ignored. Serialization stores nothing beyond the base class's Id and Name.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    [Serializable]
    public class DriveProperties : BaseProperties, ISerializable, IEquatable<DriveProperties>
    {
        public DriveProperties(string id, string name) : base(id, name)
        {
        }

        protected DriveProperties(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Any DriveProperties is routed to the id comparison; any other type falls back to
        /// reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var eq = obj as DriveProperties;

            if (eq != null)
                return Equals(eq);

            return base.Equals(obj);
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }

        /// <summary>
        /// Uses invariant culture and ignores case, so ids "ABC" and "abc" are equal.
        /// </summary>
        public bool Equals(DriveProperties other)
        {
            return string.Equals(Id, other.Id, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
