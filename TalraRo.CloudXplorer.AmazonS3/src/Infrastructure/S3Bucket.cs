/*
 * Wraps a single S3 bucket, named by its BucketProperties, and translates between the Amazon SDK's
 * bucket-level requests and responses and this program's own configuration types. Each remote call
 * is built as a lambda that receives a client and is passed, along with this bucket, to
 * S3RequestExecutor.Execute. The getters map SDK response fields onto S3LifecycleConfig,
 * S3WebsiteConfig, S3AccessControlPolicy and similar objects. The setters do the reverse, and
 * several of them send a null or empty argument to the matching delete call. The listing methods
 * page through results with markers and build S3Folder and S3Object references that point back to
 * this bucket, while BulkDeleteAsync removes objects in batches of up to 1000.
 */
using Amazon.S3.Model;
using Amazon.S3;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using S3=Amazon.S3;
using Amazon;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using System.Threading;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// A bucket stores objects in Amazon S3. Buckets must be uniquely named across all of S3.
    /// Bucket names must conform to DNS naming conventions. This implies the following rules:
    /// Bucket names must be at least three and no more than 63 characters long.
    /// Bucket names must be a series of one or more labels. Successive labels must be separated by a single period (.).
    /// Bucket names can contain lowercase letters, numbers, and hyphens.
    /// Each label must begin and end with a lowercase letter or a number.
    /// Bucket names must not be formatted as an IP address.
    /// </summary>
    [Serializable]
    public class S3Bucket : ISerializable, IEquatable<S3Bucket>
    {
        /// <summary>
        /// Account and Properties are assigned only here and in the serialization constructor, and
        /// both must be non-null because Name, Equals and GetHashCode read them without checks.
        /// Location is not set here; other code in the assembly assigns it afterwards.
        /// </summary>
        internal S3Bucket(IStorageAccount account, BucketProperties properties)
        {
            Account = account;
            Properties = properties;
        }

        /// <summary>
        /// Reads back the three values GetObjectData writes, using the same keys "Account",
        /// "Properties" and "Location". A key renamed on only one side stops previously serialized
        /// buckets from loading.
        /// </summary>
        protected S3Bucket(SerializationInfo info, StreamingContext context)
        {
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (BucketProperties)info.GetValue("Properties", typeof(BucketProperties));
            Location = (S3Region)info.GetValue("Location", typeof(S3Region));
        }

        /// <summary>
        /// Gets the account.
        /// </summary>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Gets the bucket properties.
        /// </summary>
        public BucketProperties Properties { get; private set; }

        /// <summary>
        /// Assignable from elsewhere in the assembly and carried through serialization. No member
        /// in this class reads it, so Uri and every request built here are unaffected by its value.
        /// </summary>
        internal S3Region Location { get; set; }

        internal bool IsInDotNotation
        {
            // True only when a period appears after the first character. For example,
            // "logs.example" has its first '.' at index 4, so the result is true. A name with no
            // period gives -1, and a name starting with '.' gives 0, so both return false.
            get { return Name.IndexOf('.') > 0; }
        }

        /// <summary>
        /// Returns the Uri for this bucket.
        /// </summary>
        /// <value>The Uri.</value>
        public string Uri
        {
            get
            {
                return String.Format(
                    "{0}{1}.{2}",
                    Account.AccountInfo.UseHttps ? "https://" : "http://",
                    Properties.Name,
                    S3Region.USStandard.Endpoint);
            }
        }

        /// <summary>
        /// Gets a reference to a folder with the specified name
        /// </summary>
        /// <param name="name">Name of the folder (can just be the name or the full key).</param>
        /// <returns></returns>
        public S3Folder GetFolderReference(string name)
        {
            // An empty string is rejected the same way as null, and both raise
            // ArgumentNullException.
            if (String.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            // Adds one trailing '/' to mark the key as a folder, so "docs" becomes "docs/". A name
            // that already ends in '/' gets a second one.
            return new S3Folder(this, name + '/');
        }

        /// <summary>
        /// Gets a reference to the object with the specified name.
        /// </summary>
        /// <param name="name">Name of the object (can just be the name or the full key).</param>
        public S3Object GetObjectReference(string name)
        {
            // Only null is rejected here; an empty name passes on to ObjectProperties unchanged.
            if (name == null)
                throw new ArgumentNullException("name");
            return GetObjectReference(new ObjectProperties(name));
        }

        /// <summary>
        /// Shared by the public overload and by the listing code, which passes in ObjectProperties
        /// it has already filled from a response.
        /// </summary>
        internal S3Object GetObjectReference(ObjectProperties properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");
            return new S3Object(this, properties);
        }

        /// <summary>
        /// Gets the lifecycle configuration.
        /// </summary>
        /// <returns></returns>
        public async Task<S3LifecycleConfig> GetLifecycleAsync()
        {
            // The call is awaited with ConfigureAwait(false), so the mapping below can run on any
            // thread. The same pattern appears in every awaited request in this class.
            var response = await S3RequestExecutor.Execute(this, client => client.GetLifecycleConfigurationAsync(new GetLifecycleConfigurationRequest {
                    BucketName = Name
                })).ConfigureAwait(false);
            // A response without a configuration gives null, not an empty S3LifecycleConfig, so
            // callers can tell "no lifecycle" apart from "zero rules".
            if (response.Configuration != null)
            {
                var config = new S3LifecycleConfig();
                foreach (var rule in response.Configuration.Rules)
                {
                    // Each SDK rule becomes one S3LifecycleRule that keeps the rule's Id and
                    // Prefix, and rules keep the order the response gives them.
                    var item = new S3LifecycleRule(rule.Id)
                    {
                        Prefix = rule.Prefix
                    };
                    // Any status other than Enabled leaves item.Enabled untouched, at whatever
                    // S3LifecycleRule defaults to.
                    if (LifecycleRuleStatus.Enabled.Equals(rule.Status))
                    {
                        item.Enabled = true;
                    }
                    if (rule.Expiration != null)
                    {
                        // The SDK's unset markers become nulls. Days of 0 or less becomes null, so
                        // 30 stays 30 and 0 becomes null. A Date equal to DateTime.MinValue
                        // becomes null, and any other date is converted to UTC.
                        item.Expiration = new S3LifecycleRuleExpiration
                        {
                            Days = rule.Expiration.Days > 0 ? rule.Expiration.Days : (int?)null,
                            AbsoluteDate = rule.Expiration.Date == DateTime.MinValue ? (DateTime?)null : rule.Expiration.Date.ToUniversalTime()
                        };
                    }
                    // Transitions use the same null mapping as expiration, and every transition is
                    // kept even when its storage class is not recognised.
                    foreach (var trans in rule.Transitions)
                    {
                        var transition = new S3LifecycleTransition
                        {
                            Days = trans.Days > 0 ? trans.Days : (int?)null,
                            AbsoluteDate = trans.Date == DateTime.MinValue ? (DateTime?)null : trans.Date.ToUniversalTime()
                        };
                        // Only the four listed SDK storage classes are mapped. Any other class
                        // leaves transition.StorageClass at its default value.
                        if (S3.S3StorageClass.Standard.Equals(trans.StorageClass))
                        {
                            transition.StorageClass = S3StorageClass.Standard;
                        }
                        else if (S3.S3StorageClass.ReducedRedundancy.Equals(trans.StorageClass))
                        {
                            transition.StorageClass = S3StorageClass.Reduced;
                        }
                        else if (S3.S3StorageClass.Glacier.Equals(trans.StorageClass))
                        {
                            transition.StorageClass = S3StorageClass.Glacier;
                        }
                        else if (S3.S3StorageClass.StandardInfrequentAccess.Equals(trans.StorageClass))
                        {
                            transition.StorageClass = S3StorageClass.StandardInfrequentAccess;
                        }
                        item.Transitions.Add(transition);
                    }

                    config.Rules.Add(item);
                }

                return config;
            }
            // Reached only when the response carried no configuration.
            return null;
        }

        /// <summary>
        /// Sets or removes a lifecycle configuration.
        /// </summary>
        /// <param name="config">The configuration or null to remove the configuration.</param>
        public Task SetLifecycleAsync(S3LifecycleConfig config)
        {
            // Passing null removes the configuration instead of writing an empty one, and the
            // returned task is the delete request's task.
            if (config == null)
            {
                return DeleteLifecycleAsync();
            }

            // Rebuilds the full rule list on every call, so the bucket ends up with exactly the
            // rules in config, and any rule not in config is dropped.
            return S3RequestExecutor.Execute(this, client => client.PutLifecycleConfigurationAsync(new PutLifecycleConfigurationRequest {
                    BucketName = Name,
                    Configuration = new LifecycleConfiguration
                    {
                        Rules = config.Rules.Select(rule =>
                        {
                            // Enabled maps to LifecycleRuleStatus.Enabled, and false maps to
                            // Disabled, so every rule sent has an explicit status.
                            var item = new Amazon.S3.Model.LifecycleRule
                            {
                                Id = rule.Id,
                                Prefix = rule.Prefix,
                                Status = rule.Enabled ? LifecycleRuleStatus.Enabled : LifecycleRuleStatus.Disabled
                            };

                            if (rule.Expiration != null)
                            {
                                // An expiration object is sent whenever one exists locally, even
                                // if neither AbsoluteDate nor Days has a value. If both have
                                // values, both are copied.
                                item.Expiration = new Amazon.S3.Model.LifecycleRuleExpiration();
                                if (rule.Expiration.AbsoluteDate.HasValue)
                                {
                                    // Dates are converted to UTC before sending, which matches the
                                    // UTC conversion GetLifecycleAsync applies when reading.
                                    item.Expiration.Date = rule.Expiration.AbsoluteDate.Value.ToUniversalTime();
                                }
                                if (rule.Expiration.Days.HasValue)
                                {
                                    item.Expiration.Days = rule.Expiration.Days.Value;
                                }
                            }

                            foreach (var transition in rule.Transitions)
                            {
                                var trans = new LifecycleTransition();
                                // The transition is added before its fields are filled in. Because
                                // the list holds a reference to the same object, the assignments
                                // below still reach the request.
                                item.Transitions.Add(trans);

                                if (transition.AbsoluteDate.HasValue)
                                {
                                    trans.Date = transition.AbsoluteDate.Value.ToUniversalTime();
                                }
                                if (transition.Days.HasValue)
                                {
                                    trans.Days = transition.Days.Value;
                                }
                                // Reduced, Glacier and StandardInfrequentAccess map to their SDK
                                // classes. Standard, and any value not listed here, is sent as
                                // S3.S3StorageClass.Standard.
                                switch (transition.StorageClass)
                                {
                                    case S3StorageClass.Reduced:
                                        trans.StorageClass = S3.S3StorageClass.ReducedRedundancy;
                                        break;
                                    case S3StorageClass.Glacier:
                                        trans.StorageClass = S3.S3StorageClass.Glacier;
                                        break;
                                    case S3StorageClass.StandardInfrequentAccess:
                                        trans.StorageClass = S3.S3StorageClass.StandardInfrequentAccess;
                                        break;
                                    default:
                                        trans.StorageClass = S3.S3StorageClass.Standard;
                                        break;
                                }
                            }
                            // ToList runs inside the lambda, so config.Rules is read when the
                            // executor invokes the lambda, not when SetLifecycleAsync is called.
                            return item;
                        }).ToList()
                    }
                }));
        }

        /// <summary>
        /// Deletes the lifecycle configuration.
        /// </summary>
        /// <returns></returns>
        public Task DeleteLifecycleAsync()
        {
            // Removes every lifecycle rule on the bucket in one request. SetLifecycleAsync also
            // uses it when given null.
            return S3RequestExecutor.Execute(this, client => client.DeleteLifecycleConfigurationAsync(new DeleteLifecycleConfigurationRequest {
                    BucketName = Name
                }));
        }

        /// <summary>
        /// Gets the bucket policy.
        /// </summary>
        /// <returns></returns>
        public async Task<string> GetPolicyAsync()
        {
            // Returns the policy exactly as the SDK gives it in response.Policy, with no parsing
            // or null substitution.
            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketPolicyAsync(new GetBucketPolicyRequest {
                    BucketName = Name
                })).ConfigureAwait(false);

            return response.Policy;
        }

        /// <summary>
        /// Sets or removes the bucket policy.
        /// </summary>
        /// <param name="policy">The policy or null to remove the policy.</param>
        public Task SetPolicyAsync(string policy)
        {
            // Null and the empty string both lead to DeletePolicyAsync, so an empty policy is
            // never uploaded.
            if (String.IsNullOrEmpty(policy))
            {
                return DeletePolicyAsync();
            }

            return S3RequestExecutor.Execute(this, client => client.PutBucketPolicyAsync(new PutBucketPolicyRequest {
                    Policy = policy,
                    BucketName = Name
                }));
        }

        /// <summary>
        /// Deletes the bucket policy.
        /// </summary>
        /// <returns></returns>
        public Task DeletePolicyAsync()
        {
            // Also reached through SetPolicyAsync with a null or empty policy.
            return S3RequestExecutor.Execute(this, client => client.DeleteBucketPolicyAsync(new DeleteBucketPolicyRequest {
                    BucketName = Name
                }));
        }

        /// <summary>
        /// Gets the website configuration.
        /// </summary>
        /// <returns>The settings or null.</returns>
        public async Task<S3WebsiteConfig> GetWebsiteAsync()
        {
            // The website configuration is fetched once and then mapped onto S3WebsiteConfig
            // below.
            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketWebsiteAsync(new GetBucketWebsiteRequest {
                        BucketName = Name
                    }
                )).ConfigureAwait(false);

            var result = response.WebsiteConfiguration;

            // A configuration with no index document suffix is treated as no website and gives
            // null, even if it holds redirect or routing settings.
            if (result != null && !String.IsNullOrEmpty(result.IndexDocumentSuffix))
            {
                var settings = new S3WebsiteConfig(result.IndexDocumentSuffix)
                {
                    ErrorDocument = result.ErrorDocument
                };

                // The redirect-all target copies five fields one to one; ReplaceKeyWith and
                // ReplaceKeyPrefixWith become ReplaceKey and ReplaceKeyPrefix.
                if (result.RedirectAllRequestsTo != null)
                {
                    var rule = result.RedirectAllRequestsTo;

                    settings.RedirectAll = new S3RoutingRuleRedirect
                    {
                        HostName = rule.HostName,
                        HttpRedirect = rule.HttpRedirectCode,
                        Protocol = rule.Protocol,
                        ReplaceKey = rule.ReplaceKeyWith,
                        ReplaceKeyPrefix = rule.ReplaceKeyPrefixWith
                    };
                }

                if (result.RoutingRules != null)
                {
                    // Each routing rule keeps its order. Its Condition and Redirect stay null when
                    // the SDK rule has none, so a rule can carry only one of the two.
                    settings.Rules.AddRange(result.RoutingRules.Select(x => new S3RoutingRule
                    {
                        Condition = x.Condition == null ? null : new S3RoutingRuleCondition
                        {
                            HttpErrorCode = x.Condition.HttpErrorCodeReturnedEquals,
                            KeyPrefix = x.Condition.KeyPrefixEquals
                        },
                        Redirect = x.Redirect == null ? null : new S3RoutingRuleRedirect
                        {
                            HostName = x.Redirect.HostName,
                            HttpRedirect = x.Redirect.HttpRedirectCode,
                            Protocol = x.Redirect.Protocol,
                            ReplaceKey = x.Redirect.ReplaceKeyWith,
                            ReplaceKeyPrefix = x.Redirect.ReplaceKeyPrefixWith
                        }
                    }));
                }

                return settings;
            }
            return null;
        }

        /// <summary>
        /// Deletes the bucket website configuration
        /// </summary>
        /// <returns>The task instance.</returns>
        public Task DeleteWebsiteAsync()
        {
            // Removes the website configuration. SetWebsiteAsync also calls it when given null.
            return S3RequestExecutor.Execute(this, client => client.DeleteBucketWebsiteAsync(new DeleteBucketWebsiteRequest {
                    BucketName = Name
                }));
        }

        /// <summary>
        /// Sets or removes the website configuration.
        /// </summary>
        /// <param name="config">The configuration or null to remove the configuration.</param>
        public Task SetWebsiteAsync(S3WebsiteConfig config)
        {
            // Null goes to the delete call, so the lambda below always runs with a non-null
            // config.
            if (config == null)
            {
                return DeleteWebsiteAsync();
            }
            return S3RequestExecutor.Execute(this, client =>
            {
                // The request is built inside the lambda, so config is read each time the executor
                // invokes it. RedirectAllRequestsTo is sent only when config.RedirectAll is set.
                var request = new PutBucketWebsiteRequest {
                    BucketName = Name,
                    WebsiteConfiguration = config == null ? null : new WebsiteConfiguration
                    {
                        IndexDocumentSuffix = config.IndexDocument,
                        ErrorDocument = config.ErrorDocument,
                        RedirectAllRequestsTo = config.RedirectAll == null ? null : new Amazon.S3.Model.RoutingRuleRedirect
                        {
                            HostName = config.RedirectAll.HostName,
                            HttpRedirectCode = config.RedirectAll.HttpRedirect,
                            Protocol = config.RedirectAll.Protocol,
                            ReplaceKeyPrefixWith = config.RedirectAll.ReplaceKeyPrefix,
                            ReplaceKeyWith = config.RedirectAll.ReplaceKey
                        }
                    }
                };
                // RoutingRules is assigned only when at least one rule exists. With no rules, the
                // request keeps the SDK's own default for that property.
                if (config.Rules.Any())
                {
                    request.WebsiteConfiguration.RoutingRules = new List<Amazon.S3.Model.RoutingRule>();
                    request.WebsiteConfiguration.RoutingRules.AddRange(config.Rules.Select(x =>
                    {
                        // Each local rule becomes one SDK rule, and its Condition and Redirect are
                        // copied only when present, mirroring the null handling in
                        // GetWebsiteAsync.
                        var rule = new Amazon.S3.Model.RoutingRule();
                        if (x.Condition != null)
                        {
                            rule.Condition = new Amazon.S3.Model.RoutingRuleCondition
                            {
                                HttpErrorCodeReturnedEquals = x.Condition.HttpErrorCode,
                                KeyPrefixEquals = x.Condition.KeyPrefix
                            };
                        }
                        if (x.Redirect != null)
                        {
                            rule.Redirect = new Amazon.S3.Model.RoutingRuleRedirect
                            {
                                HostName = x.Redirect.HostName,
                                HttpRedirectCode = x.Redirect.HttpRedirect,
                                Protocol = x.Redirect.Protocol,
                                ReplaceKeyPrefixWith = x.Redirect.ReplaceKeyPrefix,
                                ReplaceKeyWith = x.Redirect.ReplaceKey
                            };
                        }
                        return rule;
                    }));
                }
                // Returns the SDK task directly, so the executor gets the put request's task.
                return client.PutBucketWebsiteAsync(request);
            });
        }

        /// <summary>
        /// Gets the versioning configuration.
        /// </summary>
        /// <returns></returns>
        public async Task<S3VersioningConfig> GetVersioningAsync()
        {
            // The result always gets a new S3VersioningConfig. Unlike the lifecycle and website
            // getters, this method never returns null.
            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketVersioningAsync(new GetBucketVersioningRequest {
                    BucketName = Name
                })).ConfigureAwait(false);

            // Reads response.VersioningConfig with no null check, copying the MFA-delete flag
            // first.
            var config = new S3VersioningConfig
            {
                EnableMfaDelete = response.VersioningConfig.EnableMfaDelete
            };

            // Only Enabled and Suspended are mapped. Any other status, such as a bucket that has
            // never been versioned, leaves config.Status at its default.
            if (VersionStatus.Enabled.Equals(response.VersioningConfig.Status))
            {
                config.Status = S3VersioningStatus.Enabled;
            }
            else if (VersionStatus.Suspended.Equals(response.VersioningConfig.Status))
            {
                config.Status = S3VersioningStatus.Suspended;
            }
            return config;
        }

        /// <summary>
        /// Sets the versioning configuration.
        /// </summary>
        /// <param name="config">The versioning configuration.</param>
        public Task SetVersioningAsync(S3VersioningConfig config)
        {
            // Unlike the lifecycle, website and policy setters, a null config throws here instead
            // of removing anything.
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }
            
            // Enabled is sent as VersionStatus.Enabled, and every other S3VersioningStatus value
            // is sent as Suspended.
            return S3RequestExecutor.Execute(this, client => client.PutBucketVersioningAsync(new PutBucketVersioningRequest {
                    BucketName = Name,
                    VersioningConfig = new S3BucketVersioningConfig
                    {
                        EnableMfaDelete = config.EnableMfaDelete,
                        Status = config.Status == S3VersioningStatus.Enabled ? VersionStatus.Enabled : VersionStatus.Suspended
                    }
                }));
        }

        /// <summary>
        /// Gets whether or not the requester pays for transfer.
        /// </summary>
        /// <returns></returns>
        public async Task<bool> GetRequesterPaysAsync()
        {
            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketRequestPaymentAsync(new GetBucketRequestPaymentRequest {
                BucketName = Name
            })).ConfigureAwait(false);

            // The result is true for every payer except "BucketOwner", compared ignoring case. So
            // "bucketowner" gives false, while "Requester" or a null Payer gives true.
            return !"BucketOwner".Equals(response.Payer, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True sets the payer to "Requester" and false sets it to "BucketOwner", the same two
        /// values GetRequesterPaysAsync checks against.
        /// </summary>
        public Task SetRequesterPaysAsync(bool enabled)
        {
            return S3RequestExecutor.Execute(this, client => client.PutBucketRequestPaymentAsync(new PutBucketRequestPaymentRequest {
                RequestPaymentConfiguration = new RequestPaymentConfiguration {
                    Payer = enabled ? "Requester" : "BucketOwner"
                },
                BucketName = Name
            }));
        }

        /// <summary>
        /// Gets the bucket tags.
        /// </summary>
        /// <returns></returns>
        public async Task<NameValueCollection> GetTagsAsync()
        {
            // Starts with an empty collection, so a bucket without tags returns an empty
            // collection, not null.
            var result = new NameValueCollection();

            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketTaggingAsync(new GetBucketTaggingRequest {
                BucketName = Name
            })).ConfigureAwait(false);

            // A null TagSet leaves the result empty.
            if (response.TagSet != null)
            {
                foreach (var tag in response.TagSet)
                {
                    // The indexer replaces any existing value, so if a key appears twice in the
                    // response, the later value wins.
                    result[tag.Key] = tag.Value;
                }
            }

            return result;
        }

        /// <summary>
        /// Sets the bucket tags.
        /// </summary>
        /// <param name="tags"></param>
        /// <returns></returns>
        public Task SetTagsAsync(NameValueCollection tags)
        {
            // Sends one tag per key in tags.AllKeys. A key added to the collection more than once
            // with Add is sent with its values joined by commas, which is how
            // NameValueCollection's indexer returns them. The tag set replaces the bucket's
            // current tags.
            return S3RequestExecutor.Execute(this, client => client.PutBucketTaggingAsync(new PutBucketTaggingRequest {
                BucketName = Name,
                TagSet = (from string k in tags.AllKeys select new Tag { Key = k, Value = tags[k] }).ToList()
            }));
        }
        /// <summary>
        /// Gets the logging configuration.
        /// </summary>
        /// <returns></returns>
        public async Task<S3LoggingConfig> GetLoggingAsync()
        {
            // The logging settings are read and only the target bucket and prefix are kept.
            var response = await S3RequestExecutor.Execute(this, client => client.GetBucketLoggingAsync(new GetBucketLoggingRequest {
                    BucketName = Name
                })).ConfigureAwait(false);

            // Null is returned only when the response has no logging configuration at all.
            if (response.BucketLoggingConfig != null)
            {
                return new S3LoggingConfig
                {
                    Prefix = response.BucketLoggingConfig.TargetPrefix,
                    BucketName = response.BucketLoggingConfig.TargetBucketName
                };
            }
            return null;
        }

        /// <summary>
        /// Sets the logging configuration.
        /// </summary>
        /// <param name="config">The configuration or null to disable logging.</param>
        /// <returns></returns>
        public Task SetLoggingAsync(S3LoggingConfig config)
        {
            // A null config sends a request with a null LoggingConfig, which the doc comment above
            // describes as disabling logging. Otherwise the target bucket and prefix are copied
            // across.
            return S3RequestExecutor.Execute(this, client => client.PutBucketLoggingAsync(new PutBucketLoggingRequest {
                BucketName = Name,
                LoggingConfig = config == null ? null : new S3BucketLoggingConfig
                {
                    TargetPrefix = config.Prefix,
                    TargetBucketName = config.BucketName
                }
            }));
        }

        /// <summary>
        /// Gets the ACL for the specified object.
        /// </summary>
        /// <returns></returns>
        public async Task<S3AccessControlPolicy> GetAclAsync(string objectKey = null)
        {
            // A null objectKey leaves Key unset on the request, so the bucket's own ACL is read; a
            // key reads that object's ACL.
            var response = await S3RequestExecutor.Execute(this, client => client.GetACLAsync(new GetACLRequest {
                Key = objectKey,
                BucketName = Name
            })).ConfigureAwait(false);

            // A response without an access control list gives null.
            if (response.AccessControlList != null)
            {
                // The owner's Id and DisplayName are read without a null check on Owner.
                var policy = new S3AccessControlPolicy(new S3Owner(response.AccessControlList.Owner.Id)
                {
                    DisplayName = response.AccessControlList.Owner.DisplayName
                });

                if (response.AccessControlList.Grants != null)
                {
                    // Grants without a Grantee are dropped. Every other grant becomes an S3Grant
                    // that keeps the grantee's canonical user, display name, email and URI.
                    policy.Grants.AddRange(response.AccessControlList.Grants.Where(x => x.Grantee != null).Select(x =>
                    {
                        var g = new S3Grant(new S3Grantee
                        {
                            CanonicalUser = x.Grantee.CanonicalUser,
                            DisplayName = x.Grantee.DisplayName,
                            EmailAddress = x.Grantee.EmailAddress,
                            Uri = x.Grantee.URI
                        });

                        // Six SDK permissions are mapped one to one. A null or unrecognised
                        // permission leaves g.Permission at its default, and the grant is still
                        // returned.
                        if (x.Permission != null)
                        {
                            if (S3.S3Permission.FULL_CONTROL.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.FullControl;
                            }
                            else if (S3.S3Permission.READ.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.Read;
                            }
                            else if (S3.S3Permission.READ_ACP.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.ReadACP;
                            }
                            else if (S3.S3Permission.WRITE.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.Write;
                            }
                            else if (S3.S3Permission.WRITE_ACP.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.WriteACP;
                            }
                            else if (S3.S3Permission.RESTORE_OBJECT.Equals(x.Permission))
                            {
                                g.Permission = Infrastructure.S3Permission.Restore;
                            }
                        }
                        return g;
                    }));
                }
                return policy;
            }
            return null;
        }

        /// <summary>
        /// Overwrites the ACL of the bucket, or of the object named by objectKey, with exactly the
        /// owner and grants in policy.
        /// </summary>
        public Task SetAclAsync(S3AccessControlPolicy policy, string objectKey = null)
        {
            if (policy == null)
            {
                throw new ArgumentNullException("policy");
            }
            // The request is built inside the lambda, so policy.Grants is enumerated each time the
            // executor invokes it.
            return S3RequestExecutor.Execute(this, client => {
                var request = new PutACLRequest {

                    Key = objectKey,
                    BucketName = Name,
                    AccessControlList = new Amazon.S3.Model.S3AccessControlList
                    {
                        Owner = new Owner
                        {
                            Id = policy.Owner.Id,
                            DisplayName = policy.Owner.DisplayName,
                        }
                    }
                };
                foreach (var grant in policy.Grants)
                {
                    // Starts as null and stays null if grant.Permission matches none of the six
                    // cases below, and AddGrant then receives that null.
                    S3.S3Permission permission = null;
                    switch (grant.Permission)
                    {
                        case Infrastructure.S3Permission.FullControl:
                            permission = S3.S3Permission.FULL_CONTROL;
                            break;
                        case Infrastructure.S3Permission.Read:
                            permission = S3.S3Permission.READ;
                            break;
                        case Infrastructure.S3Permission.ReadACP:
                            permission = S3.S3Permission.READ_ACP;
                            break;
                        case Infrastructure.S3Permission.Restore:
                            permission = S3.S3Permission.RESTORE_OBJECT;
                            break;
                        case Infrastructure.S3Permission.Write:
                            permission = S3.S3Permission.WRITE;
                            break;
                        case Infrastructure.S3Permission.WriteACP:
                            permission = S3.S3Permission.WRITE_ACP;
                            break;
                    }
                    // Only the canonical user, email address and URI of each grantee are sent.
                    request.AccessControlList.AddGrant(new Amazon.S3.Model.S3Grantee
                    {
                        CanonicalUser = grant.Grantee.CanonicalUser,
                        EmailAddress = grant.Grantee.EmailAddress,
                        URI = grant.Grantee.Uri
                    }, permission);
                }
                // Returns the SDK task directly, so the executor gets the put request's task.
                return client.PutACLAsync(request);
            });
        }

        /// <summary>
        /// Deletes the bucket.
        /// </summary>
        public async Task DeleteAsync()
        {
            try
            {
                // Uses Properties.Name, which is the same value as Name. UseClientRegion = false
                // is set on this request only.
                await S3RequestExecutor.Execute(this, client => client.DeleteBucketAsync(new DeleteBucketRequest {
                                BucketName = Properties.Name,
                                UseClientRegion = false
                            }
                    )).ConfigureAwait(false);
            }
            catch (AmazonS3Exception x)
            {
                // A 404 or 410 status means the bucket is already gone, so the delete ends without
                // error. Any other S3 failure is rethrown with its original stack trace.
                if (x.StatusCode == HttpStatusCode.NotFound || x.StatusCode == HttpStatusCode.Gone)
                {
                    return;
                }
                throw;
            }
        }

        public Task<IEnumerable<IS3Item>> ListObjectsHierarchyAsync(bool includeVersions = false)
        {
            // Lists the whole bucket in one flat pass, with no prefix, no parent folder and
            // placeholders kept. Nesting is then rebuilt from the '/' or '\' segments of each key.
            return ListObjectsAsync(null, null, false, true, includeVersions);
        }

        /// <summary>
        /// Collects every page into one list before returning. With flattenHierarchy false, a '/'
        /// delimiter makes S3 group deeper keys into common prefixes, which become S3Folder entries
        /// under parent. With it true, no delimiter is sent and folders are rebuilt from each key.
        /// </summary>
        public async Task<IEnumerable<IS3Item>> ListObjectsAsync(string prefix, S3Folder parent, bool skipPlaceHolder, bool flattenHierarchy, bool includeVersions = false)
        {
            var result = new List<IS3Item>();
            if (includeVersions)
            {
                // The version listing needs both markers: keyMarker picks the key and marker picks
                // the version within that key where the next page starts.
                string marker = null;
                string keyMarker = null;

                do
                {
                    // CancellationToken.None is passed, so the listing cannot be cancelled from
                    // here.
                    var response = await S3RequestExecutor.Execute(this, client => client.ListVersionsAsync(new ListVersionsRequest {
                        Prefix = prefix,
                        BucketName = Name,
                        Delimiter = flattenHierarchy ? null : "/",
                        KeyMarker = keyMarker,
                        VersionIdMarker = marker
                    }, CancellationToken.None)).ConfigureAwait(false);

                    // Each common prefix becomes an S3Folder with parent as its parent; parent may
                    // be null at the bucket's top level.
                    foreach (var pre in response.CommonPrefixes)
                    {
                        result.Add(new S3Folder(this, parent, pre));
                    }

                    foreach (var item in response.Versions)
                    {
                        // When placeholders are skipped, keys ending in '/' are left out, and in
                        // this branch delete markers are left out as well.
                        if (skipPlaceHolder && (item.Key.EndsWith("/", StringComparison.Ordinal) || item.IsDeleteMarker))
                            continue;

                        var properties = new ObjectProperties(item.Key)
                        {
                            ETag = item.ETag,
                            LastModified = item.LastModified == DateTime.MinValue ? (DateTime?)null : item.LastModified.ToUniversalTime(),
                            Owner = item.Owner == null ? null : new S3Owner(item.Owner.Id)
                            {
                                DisplayName = item.Owner.DisplayName
                            }
                        };
                        // Every version keeps its VersionId, which BulkDeleteAsync relies on to
                        // target one version.
                        properties.VersionId = item.VersionId;

                        // A delete marker gets no length or storage class and is never live. A
                        // real version is live only when S3 reports it as the latest.
                        if (item.IsDeleteMarker)
                        {
                            properties.IsDeleteMarker = true;
                            properties.IsLive = false;
                        }
                        else
                        {
                            properties.Length = item.Size;
                            properties.IsLive = item.IsLatest;
                            // Uses the same four-way storage class mapping as the lifecycle code,
                            // and an unknown class leaves the property unset.
                            if (item.StorageClass != null)
                            {
                                if (S3.S3StorageClass.Standard.Equals(item.StorageClass))
                                {
                                    properties.StorageClass = S3StorageClass.Standard;
                                }
                                else if (S3.S3StorageClass.ReducedRedundancy.Equals(item.StorageClass))
                                {
                                    properties.StorageClass = S3StorageClass.Reduced;
                                }
                                else if (S3.S3StorageClass.Glacier.Equals(item.StorageClass))
                                {
                                    properties.StorageClass = S3StorageClass.Glacier;
                                }
                                else if (S3.S3StorageClass.StandardInfrequentAccess.Equals(item.StorageClass))
                                {
                                    properties.StorageClass = S3StorageClass.StandardInfrequentAccess;
                                }
                            }
                        }
                        // The object stays under parent unless flattening finds folder segments in
                        // its key.
                        var folder = parent;
                        if (flattenHierarchy)
                        {
                            // The key is cut after the prefix and split on '/' or '\'. If prefix
                            // is "a/" and key is "a/b/c.txt", the parts are "b" and "c.txt". A key
                            // shorter than the prefix is split whole.
                            var parts = string.IsNullOrEmpty(prefix) || item.Key.Length < prefix.Length ? item.Key.Split('/', '\\') : item.Key.Substring(prefix.Length).Split('/', '\\');
                            // Only a key with more than one segment lives in a folder. A single
                            // segment such as "c.txt" stays under parent.
                            if (parts.Length > 1)
                            {
                                // The first segment becomes a folder under parent, or under the
                                // bucket when parent is null. The loop then nests every later
                                // segment except the last, which is the object name. For example,
                                // "x/y/z/f" gives the chain x, y, z, with f inside z.
                                folder = folder == null ? GetFolderReference(parts[0]) : parent.GetFolderReference(parts[0]);
                                for (int i = 1; i < parts.Length - 1; i++)
                                {
                                    folder = folder.GetFolderReference(parts[i]);
                                }
                            }
                        }
                        // Each object reference is created through its deepest folder when one
                        // exists, or directly on the bucket otherwise.
                        result.Add(folder == null ? GetObjectReference(properties) : folder.GetObjectReference(properties));
                    }

                    // When a page is not truncated, both markers become null and the loop ends.
                    // Otherwise the next request resumes after the last key and version returned.
                    keyMarker = response.IsTruncated ? response.NextKeyMarker : null;
                    marker = response.IsTruncated ? response.NextVersionIdMarker : null;
                }
                while (marker != null);
            }
            else
            {
                // Without versions, a single marker is enough to page through the results.
                string marker = null;
                do
                {
                    var response = await S3RequestExecutor.Execute(this, client => client.ListObjectsAsync(new ListObjectsRequest {
                        BucketName = Name,
                        Delimiter = flattenHierarchy ? null : "/",
                        Prefix = prefix,
                        Marker = marker
                    }, CancellationToken.None)).ConfigureAwait(false);

                    foreach (var pre in response.CommonPrefixes)
                    {
                        result.Add(new S3Folder(this, parent, pre));
                    }

                    foreach (var item in response.S3Objects)
                    {
                        // Here only keys ending in '/' count as placeholders, since a plain object
                        // listing has no delete markers.
                        if (skipPlaceHolder && item.Key.EndsWith("/", StringComparison.Ordinal))
                            continue;

                        var folder = parent;
                        if (flattenHierarchy)
                        {
                            // Splits the key into folder segments the same way as the version
                            // branch above.
                            var parts = string.IsNullOrEmpty(prefix) || item.Key.Length < prefix.Length ? item.Key.Split('/', '\\') : item.Key.Substring(prefix.Length).Split('/', '\\');
                            if (parts.Length > 1)
                            {
                                folder = folder == null ? GetFolderReference(parts[0]) : parent.GetFolderReference(parts[0]);
                                for (int i = 1; i < parts.Length - 1; i++)
                                {
                                    folder = folder.GetFolderReference(parts[i]);
                                }
                            }
                        }
                        // Objects from a plain listing are always current versions, so IsLive is
                        // true and no VersionId is set.
                        var properties = new ObjectProperties(item.Key)
                        {
                            ETag = item.ETag,
                            Length = item.Size,
                            LastModified = item.LastModified == DateTime.MinValue ? (DateTime?)null : item.LastModified.ToUniversalTime(),
                            Owner = item.Owner == null ? null : new S3Owner(item.Owner.Id)
                            {
                                DisplayName = item.Owner.DisplayName
                            },
                            IsLive = true
                        };
                        if (item.StorageClass != null)
                        {
                            if (S3.S3StorageClass.Standard.Equals(item.StorageClass))
                            {
                                properties.StorageClass = S3StorageClass.Standard;
                            }
                            else if (S3.S3StorageClass.ReducedRedundancy.Equals(item.StorageClass))
                            {
                                properties.StorageClass = S3StorageClass.Reduced;
                            }
                            else if (S3.S3StorageClass.Glacier.Equals(item.StorageClass))
                            {
                                properties.StorageClass = S3StorageClass.Glacier;
                            }
                            else if (S3.S3StorageClass.StandardInfrequentAccess.Equals(item.StorageClass))
                            {
                                properties.StorageClass = S3StorageClass.StandardInfrequentAccess;
                            }
                        }
                        result.Add(folder == null ? GetObjectReference(properties) : folder.GetObjectReference(properties));
                    }

                    // When the page is not truncated, the marker becomes null and the loop ends.
                    marker = response.IsTruncated ? response.NextMarker : null;
                }
                while (marker != null);
            }
            return result;
        }

        /// <summary>
        /// Lists versions under prefix without a delimiter, so keys are not grouped into folders
        /// and every result is attached directly to the bucket.
        /// </summary>
        public async Task<IEnumerable<IS3Item>> ListVersionsAsync(string prefix, bool includeLatest = false)
        {
            var result = new List<IS3Item>();
            string marker = null;
            string keyMarker = null;

            do
            {
                // This request does not pass a cancellation token, unlike the listing in
                // ListObjectsAsync.
                var response = await S3RequestExecutor.Execute(this, client => client.ListVersionsAsync(new ListVersionsRequest {
                    Prefix = prefix,
                    BucketName = Name,
                    KeyMarker = keyMarker,
                    VersionIdMarker = marker
                })).ConfigureAwait(false);

                foreach (var item in response.Versions)
                {
                    // Delete markers are never returned, whatever includeLatest is set to.
                    if (item.IsDeleteMarker)
                        continue;

                    // By default only older versions are returned; includeLatest adds the current
                    // version of each key.
                    if (item.IsLatest && !includeLatest)
                        continue;

                    var properties = new ObjectProperties(item.Key)
                    {
                        ETag = item.ETag,
                        Length = item.Size,
                        LastModified = item.LastModified == DateTime.MinValue ? (DateTime?)null : item.LastModified.ToUniversalTime(),
                        Owner = item.Owner == null ? null : new S3Owner(item.Owner.Id)
                        {
                            DisplayName = item.Owner.DisplayName
                        }
                    };
                    properties.VersionId = item.VersionId;
                    // IsLive marks the current version, so with includeLatest true, exactly those
                    // entries are live.
                    properties.IsLive = item.IsLatest;

                    // Builds the S3Object directly on the bucket, without a folder chain.
                    result.Add(new S3Object(this, properties));
                }

                // Paging follows the same two-marker scheme as the version branch of
                // ListObjectsAsync.
                keyMarker = response.IsTruncated ? response.NextKeyMarker : null;
                marker = response.IsTruncated ? response.NextVersionIdMarker : null;
            }
            while (marker != null);

            return result;
        }

        /// <summary>
        /// Deletes objects in pages of 1000 until a page comes up empty. For example, 2500 objects
        /// give three requests of 1000, 1000 and 500, and a fourth pass finds nothing and stops.
        /// objects is enumerated again for each batch.
        /// </summary>
        internal async Task BulkDeleteAsync(IEnumerable<S3Object> objects, bool forceVersionId = false)
        {
            int batchNo = 0;
            while (true)
            {
                // The batch is taken inside the lambda, so batchNo is read when the executor
                // invokes it.
                var response = await S3RequestExecutor.Execute(this, client => {
                    var batch = objects.Skip(batchNo * 1000).Take(1000);
                    if (batch.Any())
                    {
                        var request = new DeleteObjectsRequest {
                            Quiet = true,
                            BucketName = Name
                        };
                        // A version id is sent only for objects that are not live, or for all
                        // objects when forceVersionId is set. A live object without forceVersionId
                        // is sent by key alone. Quiet mode asks S3 to report only failures.
                        request.Objects.AddRange(from x in batch select new KeyVersion { Key = x.Properties.Name, VersionId = x.Properties.IsLive == false || forceVersionId ? x.Properties.VersionId : null });
                        return client.DeleteObjectsAsync(request);
                    }
                    // A null result signals that no objects remain, and the loop below uses it as
                    // its stop condition.
                    return Task.FromResult<DeleteObjectsResponse>(null);
                }).ConfigureAwait(false);
                
                // The loop stops only on the null from an empty batch; every non-null response
                // moves on to the next batch.
                if (response == null)
                {
                    break;
                }
                batchNo++;
            }
        }

        /// <summary>
        /// Determines whether the specified <see cref="S3Bucket"/> instances are the same.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(S3Bucket other)
        {
            // Two buckets are equal when both their account and their properties are equal. The
            // same pair drives GetHashCode, so equal buckets hash alike.
            return other != null && Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        /// <summary>
        /// Determines whether the specified <see cref="Object" /> instances are the same.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            var storage = obj as S3Bucket;
            if (storage != null)
                return Equals(storage);

            // Any argument that is not an S3Bucket, including null, falls back to object.Equals,
            // which compares references.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the two hashes with XOR. Changing Account or Properties after a bucket is
            // placed in a hashed collection would break lookups.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        /// <summary>
        /// Returns a <see cref="System.String" /> representing the name.
        /// </summary>
        /// <returns></returns>
        public string Name
        {
            // Every request in this class uses this value as the bucket name.
            get { return Properties.Name; }
        }

        /// <summary>
        /// Writes the three values the serialization constructor reads back, under the same keys.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
            info.AddValue("Location", Location);
        }
    }
}
