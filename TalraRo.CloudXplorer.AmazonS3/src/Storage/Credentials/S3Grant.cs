/*
 * Pairs a required grantee with a permission. Two grants are equal when their grantees are equal
 * by S3Grantee's rules and their permissions match; the hash XORs both hashes.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3Grant : IEquatable<S3Grant>
    {
        public S3Grantee Grantee { get; private set; }

        public S3Permission Permission { get; set; }

        public S3Grant(S3Grantee grantee)
        {
            if (grantee == null)
            {
                throw new ArgumentNullException("grantee");
            }

            Grantee = grantee;
        }

        /// <summary>
        /// Objects that are not S3Grant fall back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is S3Grant)
            {
                return Equals((S3Grant)obj);
            }

            return base.Equals(obj);
        }
        public override int GetHashCode()
        {
            return Grantee.GetHashCode() ^ Permission.GetHashCode();
        }

        public bool Equals(S3Grant other)
        {
            return Grantee.Equals(other.Grantee) && Permission == other.Permission;
        }
    }
}
