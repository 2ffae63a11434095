using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    #region GsAccessControlPolicy
    /// <summary>
    /// The owner is required; Grants starts empty and the caller fills it.
    /// </summary>
    [Serializable]
    public class GsAccessControlPolicy
    {
        public GsOwner Owner { get; private set; }

        /// <summary>
        /// Default constructor
        /// </summary>
        public GsAccessControlPolicy(GsOwner owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.Owner = owner;
            Grants = new List<GsGrant>();
        }

        /// <summary>
        /// Gets the list of grantees.
        /// </summary>
        public List<GsGrant> Grants { get; private set; }
    }

    /// <summary>
    /// Two grants are equal when both grantee and permission match.
    /// </summary>
    [Serializable]
    public class GsGrant : IEquatable<GsGrant>
	{
		public GsGrantee Grantee { get; private set; }
		public GsPermission Permission { get; set; }

		public GsGrant(GsGrantee grantee)
		{
			if (grantee == null)
			{
				throw new ArgumentNullException("grantee");
			}

			Grantee = grantee;
		}

		public override bool Equals(object obj)
		{
			if (obj is GsGrant)
			{
				return this.Equals((GsGrant)obj);
			}

			return base.Equals(obj);
		}

		public override int GetHashCode()
		{
			return this.Grantee.GetHashCode() ^ this.Permission.GetHashCode();
		}

		/// <summary>
		/// Expects a non-null other.
		/// </summary>
		public bool Equals(GsGrant other)
		{
			return this.Grantee.Equals(other.Grantee) && this.Permission == other.Permission;
		}
	}

    [Serializable]
    public class GsGrantee : IEquatable<GsGrantee>
    {
        /// <summary>
        /// If grantee is Group
        /// </summary>
        public bool IsGroup { get; set; }

        /// <summary>
        /// gets or sets all users.
        /// </summary>
        public bool IsAllUsers { get; set; }

        /// <summary>
        /// gets or sets authenticated users.
        /// </summary>
        public bool IsAuthenticatedUsers { get; set; }

        /// <summary>
        /// Gets or sets the account id of the user.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the e-mail address of the user.
        /// </summary>
        public string EmailAddress { get; set; }

        /// <summary>
        /// Service domain
        /// </summary>
        public string Domain { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Convert the CanonicalUser to string  representation for display purpose.
        /// </summary>
        public override string ToString()
        {
            // Display order is DisplayName, then EmailAddress, then Domain; otherwise Id is
            // returned, which may itself be empty or null.
            if (!string.IsNullOrEmpty(DisplayName)) return DisplayName;
            if (!string.IsNullOrEmpty(EmailAddress)) return EmailAddress;
            if (!string.IsNullOrEmpty(Domain)) return Domain;
            return Id;
        }

        /// <summary>
        /// Hashes the first non-empty of Id, EmailAddress and Domain; a grantee with none of them
        /// hashes its flags.
        /// </summary>
        public override int GetHashCode()
        {
            if (!string.IsNullOrEmpty(Id)) return Id.GetHashCode() ^ IsGroup.GetHashCode();
            if (!string.IsNullOrEmpty(EmailAddress)) return EmailAddress.GetHashCode() ^ IsGroup.GetHashCode();
            if (!string.IsNullOrEmpty(Domain)) return Domain.GetHashCode();

            return
                IsGroup.GetHashCode() ^
                IsAllUsers.GetHashCode() ^
                IsAuthenticatedUsers.GetHashCode();

        }

        public override bool Equals(Object obj)
        {
            if (obj is GsGrantee)
            {
                return Equals((GsGrantee)obj);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Grantees that differ in IsGroup are never equal. Otherwise one match is enough: both
        /// all-users, both authenticated-users, or the same Id, e-mail or domain ignoring case. A
        /// field left empty on this side never matches. Expects a non-null other.
        /// </summary>
        public bool Equals(GsGrantee other)
        {
            if (this.IsGroup != other.IsGroup)
            {
                return false;
            }

            if (this.IsAllUsers && other.IsAllUsers) return true;
            if (this.IsAuthenticatedUsers && other.IsAuthenticatedUsers) return true;
            if (!string.IsNullOrEmpty(this.Id) && string.Equals(this.Id, other.Id, StringComparison.InvariantCultureIgnoreCase)) return true;
            if (!string.IsNullOrEmpty(this.EmailAddress) && string.Equals(this.EmailAddress, other.EmailAddress, StringComparison.CurrentCultureIgnoreCase)) return true;
            if (!string.IsNullOrEmpty(this.Domain) && string.Equals(this.Domain, other.Domain, StringComparison.CurrentCultureIgnoreCase)) return true;

            return false;
        }
    }
    #endregion

    #region GsWeb
    [Serializable]
    public class GsWebsiteConfig
    {
        /// <summary>
        /// NotFoundPage
        /// </summary>
        public string NotFoundDocument { get; set; }

        /// <summary>
        /// MainPageSuffix
        /// </summary>
        public string IndexDocument { get; set; }
    }
    #endregion

    #region GsLogging
    [Serializable]
    public class GsLoggingConfig
    {
        /// <summary>
        /// Required.  Identifies the prefix of log object names.
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Required. Identifies the bucket to log real-time activity, as well as the bucket in which the daily logs will be placed
        /// </summary>
        public string BucketName { get; set; }
    }
    #endregion

    #region GsLifecycleConfig
    /// <summary>
    /// Rules starts empty and the list itself cannot be replaced, only its contents.
    /// </summary>
    [Serializable]
    public class GsLifecycleConfig
    {
	    public List<GsLifecycleRule> Rules { get; private set; }

	    public GsLifecycleConfig()
	    {
		    this.Rules = new List<GsLifecycleRule>();
	    }
    }

    /// <summary>
    /// Every condition is nullable; null means that condition is not set.
    /// </summary>
    [Serializable]
    public class GsLifecycleRuleCondition
    {
        public int? NumberOfNewerVersions { get; set; }

        /// <summary>
        /// Relevant only versioned objects. This condition matches an object if it is the current version of the object.
        /// If you don&apos;t specify any value for this condition, the rule applies to all objects (both current and noncurrent version of the objects).
        /// If you specify the value  False, the rule applies only to noncurrent version of the objects.
        /// </summary>
        public bool? IsLive { get; set; }

        /// <summary>
        /// This condition is satisfied when an object is created before midnight of the specified date in UTC.
        /// It conflicts with NumberOfNewerVersions condition.
        /// </summary>
        public DateTime? CreatedBefore { get; set; }

        /// <summary>
        /// Object age (days) for auto tiering rule
        /// </summary>
        public int? Age { get; set; }
    }

    [Serializable]
    public class GsLifecycleRule
	{
		/// <summary>
		/// A rule always has a condition; null is rejected.
		/// </summary>
		public GsLifecycleRule(GsLifecycleRuleCondition condition)
		{
			if (condition == null)
			{
				throw new ArgumentNullException("condition");
			}

			this.Condition = condition;
		}
		public GsLifecycleRuleCondition Condition { get; private set; }
	} 
	#endregion
}
