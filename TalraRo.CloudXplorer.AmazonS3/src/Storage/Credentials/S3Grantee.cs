/*
 * Describes who receives an S3 grant, identified by a group URI (the three constants are the
 * predefined S3 group URIs), a canonical user ID or an email address, plus an optional display
 * name. Equality and hashing use only those identifiers, never DisplayName.
 */
using System;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    [Serializable]
    public class S3Grantee : IEquatable<S3Grantee>
    {
        public const string AuthenticatedUsers = "http://acs.amazonaws.com/groups/global/AuthenticatedUsers";
        public const string AllUsers = "http://acs.amazonaws.com/groups/global/AllUsers";
        public const string LogDelivery = "http://acs.amazonaws.com/groups/s3/LogDelivery";

        public string Uri { get; set; }

        public string CanonicalUser { get; set; }

        public string EmailAddress { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Shows the first non-empty of DisplayName, EmailAddress and Uri, else CanonicalUser,
        /// which may be null.
        /// </summary>
        public override string ToString()
        {
            if (!string.IsNullOrEmpty(DisplayName))
            {
                return DisplayName;
            }
            if (!string.IsNullOrEmpty(EmailAddress))
            {
                return EmailAddress;
            }
            if (!string.IsNullOrEmpty(Uri))
            {
                return Uri;
            }

            return CanonicalUser;
        }

        /// <summary>
        /// Hashes the first non-empty of Uri, CanonicalUser and EmailAddress, the order Equals
        /// tries them; with none set it uses the object's identity hash.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(Uri))
            {
                return Uri.GetHashCode();
            }
            if (!string.IsNullOrEmpty(CanonicalUser))
            {
                return CanonicalUser.GetHashCode();
            }
            if (!string.IsNullOrEmpty(EmailAddress))
            {
                return EmailAddress.GetHashCode();
            }

            return base.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            if (obj is S3Grantee)
            {
                return Equals((S3Grantee)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// True when any identifier set on this grantee matches the other's: Uri and CanonicalUser
        /// ignoring case invariantly, EmailAddress ignoring case in the current culture. For
        /// example, equal Uris match even when canonical IDs differ; a grantee with no identifiers
        /// equals nothing, itself included.
        /// </summary>
        public bool Equals(S3Grantee other)
        {
            if (!string.IsNullOrEmpty(Uri))
            {
                if (String.Equals(Uri, other.Uri, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            if (!string.IsNullOrEmpty(CanonicalUser))
            {
                if (String.Equals(CanonicalUser, other.CanonicalUser, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }
            if (!string.IsNullOrEmpty(EmailAddress))
            {
                if (string.Equals(EmailAddress, other.EmailAddress, StringComparison.CurrentCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
