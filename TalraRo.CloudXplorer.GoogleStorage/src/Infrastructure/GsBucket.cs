/*
 * Represents one storage bucket by pairing the account it belongs to with its properties, and
 * issues the bucket's service calls. These cover deleting it, reading and writing its lifecycle,
 * logging, website, versioning and ACL settings, reading its storage class and location, and
 * listing its objects and versions. Each call builds a request against the bucket URI plus a query
 * subresource and hands it to RequestHelper.SendRequestAsync with a callback that signs it through
 * GsStorage.SignRequestAsync using the bucket's account. Getters parse the XML response in a
 * second callback that fills a local, which the method then returns. Setters build their XML body
 * with Request.GetRequestXml first. The listing methods page through results by feeding each
 * response's markers into the next request, then turn what they gathered into GsFolder and
 * GsObject references that point back at this bucket.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using System.Xml;

    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Helpers;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.GoogleStorage.Helpers;

    /// <summary>
    /// Serializable through ISerializable, storing only Account and Properties. Both are stored
    /// under keys that the protected constructor reads and GetObjectData writes, so renaming a key
    /// on one side alone breaks deserialization. Equality is value equality over the same two
    /// members.
    /// </summary>
    [Serializable]
    public class GsBucket : ISerializable, IEquatable<GsBucket>
    {
        /// <summary>
        /// Internal, so only code in this assembly creates bucket references. No network call is
        /// made here, and neither argument is checked for null, so Name, Uri and every request
        /// depend on both being set.
        /// </summary>
        internal GsBucket(IStorageAccount account, BucketProperties properties)
        {
            Account = account;
            Properties = properties;
        }

        /// <summary>
        /// Deserialization constructor: reads the two values under the same keys GetObjectData
        /// writes and casts each back to its type.
        /// </summary>
        protected GsBucket(SerializationInfo info, StreamingContext context)
        {
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (BucketProperties)info.GetValue("Properties", typeof(BucketProperties));
        }

        // Properties

        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Holds the bucket name and other properties. Name and Uri read through it, and Equals and
        /// GetHashCode compare it.
        /// </summary>
        public BucketProperties Properties { get; private set; }

        public string Name => Properties.Name;

        /// <summary>
        /// Built by plain concatenation with no separator added, so a BaseUri of 'B/' and a bucket
        /// named 'photos' give 'B/photos'. Every request in this class appends a query subresource
        /// or an object key to this string.
        /// </summary>
        public string Uri => Account.AccountInfo.BaseUri + Properties.Name;

        // Methods

        public async Task DeleteAsync()
        {
            // Deletes the bucket itself. The request carries no body and the response is not read.
            try
            {
                var request = Request.Delete(new Uri(Uri));
                await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request));
            }
            catch (GoogleStorageException e)
            {
                // A 404 or 410 means the bucket is already gone, so the deletion counts as done
                // and the call returns quietly. Any other service error is rethrown unchanged, and
                // exceptions of other types pass straight through.
                if (e.HttpErrorCode == 404 || e.HttpErrorCode == 410)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Returns a folder reference without contacting the service. Null and empty names are both
        /// rejected with ArgumentNullException. Otherwise a slash is appended, so 'logs' becomes
        /// the folder key 'logs/', and a name already ending in a slash gets a second one.
        /// </summary>
        public GsFolder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            return new GsFolder(this, name + '/');
        }

        /// <summary>
        /// Unlike GetFolderReference, this rejects only null; an empty name is passed on to
        /// ObjectProperties. No service call is made.
        /// </summary>
        public GsObject GetObjectReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            return GetObjectReference(new ObjectProperties(name));
        }

        /// <summary>
        /// Wraps already filled properties, such as those parsed by the listing methods, in a
        /// GsObject tied to this bucket.
        /// </summary>
        internal GsObject GetObjectReference(ObjectProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException(nameof(properties));
            }

            return new GsObject(this, properties);
        }

        /// <summary>
        /// Reads the bucket's lifecycle rules. It returns null when the response has no
        /// LifecycleConfiguration element, and a config with an empty rule list when that element
        /// holds no usable rules.
        /// </summary>
        public async Task<GsLifecycleConfig> GetLifecycleAsync()
        {
            GsLifecycleConfig result = null;

            var request = Request.Get(new Uri(Uri + "?lifecycle"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                  {
                                      // The response stream is disposed once parsed. result is
                                      // assigned only inside this callback, so it stays null
                                      // unless the element below is found.
                                      using (var stream = response.GetResponseStream())
                                      {
                                          var node = Response.GetXmlFromResponseStream(stream).SelectSingleNode("//LifecycleConfiguration");
                                          if (node != null)
                                          {
                                              result = new GsLifecycleConfig();

                                              // Only rules whose action is Delete are kept. A rule
                                              // with any other action, or with no Condition
                                              // element, is skipped without error, so writing the
                                              // result back through PutLifecycleAsync drops such
                                              // rules.
                                              foreach (XmlNode ruleNode in node.SelectNodes("Rule"))
                                              {
                                                  var actionNode = ruleNode.SelectSingleNode("Action/Delete");
                                                  if (actionNode != null)
                                                  {
                                                      var condition = ruleNode.SelectSingleNode("Condition");
                                                      if (condition != null)
                                                      {
                                                          // IsLive stays null when its element is absent or
                                                          // empty. It becomes true for 'true' in any letter
                                                          // case and false for any other text, so 'yes' reads
                                                          // as false. Age, NumberOfNewerVersions and
                                                          // CreatedBefore come through XmlHelper, whose
                                                          // handling of missing elements decides their values.
                                                          var rule = new GsLifecycleRule(
                                                              new GsLifecycleRuleCondition
                                                                  {
                                                                      Age = XmlHelper.GetNodeIntValue(condition, "Age"),
                                                                      IsLive = string.IsNullOrEmpty(XmlHelper.GetNodeStringValue(condition, "IsLive")) ? (bool?)null : "true".Equals(XmlHelper.GetNodeStringValue(condition, "IsLive"), StringComparison.OrdinalIgnoreCase),
                                                                      NumberOfNewerVersions = XmlHelper.GetNodeIntValue(condition, "NumberOfNewerVersions"),
                                                                      CreatedBefore = XmlHelper.GetNodeDateTimeValue(condition, "CreatedBefore", true)
                                                                  });

                                                          result.Rules.Add(rule);
                                                      }
                                                  }
                                              }
                                          }
                                      }
                                  });

            return result;
        }

        /// <summary>
        /// Replaces the bucket's lifecycle configuration. A null config, or one with no rules,
        /// sends an empty LifecycleConfiguration element.
        /// </summary>
        public Task PutLifecycleAsync(GsLifecycleConfig config)
        {
            var request = Request.Put(new Uri(Uri + "?lifecycle"));

            var requestXml = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("LifecycleConfiguration");
                if (config != null)
                {
                    foreach (var rule in config.Rules)
                    {
                        writer.WriteStartElement("Rule");

                        // Every rule is written with a Delete action, the only action
                        // GetLifecycleAsync reads back.
                        writer.WriteStartElement("Action");
                        writer.WriteElementString("Delete", string.Empty);
                        writer.WriteEndElement();

                        // Each condition is written only when its value is set, so a rule with no
                        // values set gets an empty Condition element.
                        writer.WriteStartElement("Condition");
                        if (rule.Condition.Age.HasValue)
                        {
                            writer.WriteElementString("Age", rule.Condition.Age.Value.ToString());
                        }

                        if (rule.Condition.NumberOfNewerVersions.HasValue)
                        {
                            writer.WriteElementString("NumberOfNewerVersions", rule.Condition.NumberOfNewerVersions.Value.ToString());
                        }

                        if (rule.Condition.IsLive.HasValue)
                        {
                            writer.WriteElementString("IsLive", rule.Condition.IsLive.Value ? "true" : "false");
                        }

                        if (rule.Condition.CreatedBefore.HasValue)
                        {
                            // Converted to UTC before formatting, so a local 10:00 at UTC+2 is
                            // sent as 08:00. A value already of UTC kind is left as it is, while
                            // one of unspecified kind is treated as local.
                            writer.WriteElementString("CreatedBefore", DateTimeHelper.ConvertDateTimeToIsoString(rule.Condition.CreatedBefore.Value.ToUniversalTime()));
                        }

                        // Closes Condition and then Rule. These end calls must stay paired with
                        // the start calls above, or the elements nest wrongly.
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }
                }
                writer.WriteEndElement();
            });

            // The method is not async, so an exception while building the URI or body is thrown at
            // call time. Service errors surface only when the returned task is awaited.
            return RequestHelper.SendRequestAsync(request, requestXml, async () => await GsStorage.SignRequestAsync(Account, request));
        }


        /// <summary>
        /// Reads the access logging settings and returns null when the response has no Logging
        /// element. If that element exists but is empty, a config is still returned, holding
        /// whatever XmlHelper yields for the missing LogBucket and LogObjectPrefix.
        /// </summary>
        public async Task<GsLoggingConfig> GetLoggingAsync()
        {
            GsLoggingConfig result = null;

            var request = Request.Get(new Uri(Uri + "?logging"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                  {
                                      using (var stream = response.GetResponseStream())
                                      {
                                          var node = Response.GetXmlFromResponseStream(stream).SelectSingleNode("//Logging");
                                          if (node != null)
                                          {
                                              result = new GsLoggingConfig
                                                           {
                                                               BucketName = XmlHelper.GetNodeStringValue(node, "LogBucket"),
                                                               Prefix = XmlHelper.GetNodeStringValue(node, "LogObjectPrefix")
                                                           };
                                          }
                                      }
                                  });

            return result;
        }

        public Task PutLoggingAsync(GsLoggingConfig config)
        {
            var request = Request.Put(new Uri(Uri + "?logging"));

            var requestXml = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("Logging");
                // When config is null or has no bucket name, an empty Logging element is sent and
                // Prefix is not written even if set. A prefix goes out only together with a bucket
                // name.
                if (config != null && !string.IsNullOrEmpty(config.BucketName))
                {
                    writer.WriteElementString("LogBucket", config.BucketName);
                    if (!string.IsNullOrEmpty(config.Prefix))
                    {
                        writer.WriteElementString("LogObjectPrefix", config.Prefix);
                    }
                }
                writer.WriteEndElement();
            });

            // As in PutLifecycleAsync, building errors throw at call time and service errors
            // surface when the task is awaited.
            return RequestHelper.SendRequestAsync(request, requestXml, async () => await GsStorage.SignRequestAsync(Account, request));
        }

        /// <summary>
        /// Sets the website settings, mapping IndexDocument to MainPageSuffix and NotFoundDocument
        /// to NotFoundPage. Each element is written only when non-empty, and a null config sends an
        /// empty WebsiteConfiguration element.
        /// </summary>
        public Task PutWebsiteAsync(GsWebsiteConfig config)
        {
            var request = Request.Put(new Uri(Uri + "?websiteConfig"));

            var requestXml = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("WebsiteConfiguration");
                if (config != null)
                {
                    if (!string.IsNullOrEmpty(config.IndexDocument))
                    {
                        writer.WriteElementString("MainPageSuffix", config.IndexDocument);
                    }

                    if (!string.IsNullOrEmpty(config.NotFoundDocument))
                    {
                        writer.WriteElementString("NotFoundPage", config.NotFoundDocument);
                    }
                }
                writer.WriteEndElement();
            });

            return RequestHelper.SendRequestAsync(request, requestXml, async () => await GsStorage.SignRequestAsync(Account, request));
        }

        /// <summary>
        /// Reads the website settings using the same element mapping as PutWebsiteAsync.
        /// </summary>
        public async Task<GsWebsiteConfig> GetWebsiteAsync()
        {
            GsWebsiteConfig result = null;

            var request = Request.Get(new Uri(Uri + "?websiteConfig"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                      {
                                          using (var stream = response.GetResponseStream())
                                          {
                                              var node = Response.GetXmlFromResponseStream(stream).SelectSingleNode("//WebsiteConfiguration");
                                              if (node != null)
                                              {
                                                  var indexDocument = XmlHelper.GetNodeStringValue(node, "MainPageSuffix");
                                                  var notFoundDocument = XmlHelper.GetNodeStringValue(node, "NotFoundPage");

                                                  // A configuration element with neither value set
                                                  // gives null, just as a missing element does. Either
                                                  // value is enough: with only NotFoundPage set, the
                                                  // config's IndexDocument holds whatever XmlHelper
                                                  // returned for the missing element.
                                                  if (!string.IsNullOrEmpty(indexDocument) || !string.IsNullOrEmpty(notFoundDocument))
                                                  {
                                                      result = new GsWebsiteConfig
                                                      {
                                                          IndexDocument = indexDocument,
                                                          NotFoundDocument = notFoundDocument
                                                      };
                                                  }
                                              }
                                          }
                                      });

            return result;
        }

        public async Task<GsVersioningStatus> GetVersioningAsync()
        {
            // Starts from Off and changes only for a recognized status, so a missing Status
            // element or an unknown value reads as Off.
            GsVersioningStatus result = GsVersioningStatus.Off;

            var request = Request.Get(new Uri(Uri + "?versioning"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                  {
                                      using (var stream = response.GetResponseStream())
                                      {
                                          var doc = Response.GetXmlFromResponseStream(stream);
                                          var statusNode = XmlHelper.GetNodeStringValue(doc, "//VersioningConfiguration/Status");
                                          // Compared without regard to case, so 'enabled' matches
                                          // as well.
                                          if ("Enabled".Equals(statusNode, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsVersioningStatus.Enabled;
                                          }
                                          else if ("Suspended".Equals(statusNode, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsVersioningStatus.Suspended;
                                          }
                                      }
                                  });

            return result;
        }

        /// <summary>
        /// Values outside the span from Off to Suspended, such as an integer cast to the enum,
        /// throw before any request is built. Because the method is not async, that exception is
        /// thrown directly rather than inside the returned task.
        /// </summary>
        public Task PutVersioningAsync(GsVersioningStatus status)
        {
            if (status < GsVersioningStatus.Off || status > GsVersioningStatus.Suspended)
            {
                throw new ArgumentOutOfRangeException(nameof(status));
            }

            var request = Request.Put(new Uri(Uri + "?versioning"));

            var requestXml = Request.GetRequestXml(request, writer =>
            {
                writer.WriteStartElement("VersioningConfiguration");
                // Only Enabled is written as Enabled; Off and Suspended are both sent as
                // Suspended.
                writer.WriteElementString("Status", status == GsVersioningStatus.Enabled ? "Enabled" : "Suspended");
                writer.WriteEndElement();
            });

            return RequestHelper.SendRequestAsync(request, requestXml, async () => await GsStorage.SignRequestAsync(Account, request));
        }

        public async Task<GsStorageClass> GetStorageClassAsync()
        {
            // Unknown is kept when the StorageClass element is missing or holds a class name not
            // matched below.
            GsStorageClass result = GsStorageClass.Unknown;

            var request = Request.Get(new Uri(Uri + "?storageClass"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                  {
                                      using (var stream = response.GetResponseStream())
                                      {
                                          var doc = Response.GetXmlFromResponseStream(stream);
                                          var storageClass = XmlHelper.GetNodeStringValue(doc, "//StorageClass");
                                          // Names are compared without regard to case, and
                                          // DURABLE_REDUCED_AVAILABILITY maps to Reduced.
                                          if ("STANDARD".Equals(storageClass, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsStorageClass.Standard;
                                          }
                                          else if ("DURABLE_REDUCED_AVAILABILITY".Equals(storageClass, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsStorageClass.Reduced;
                                          }
                                          else if ("NEARLINE".Equals(storageClass, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsStorageClass.Nearline;
                                          }
                                          else if ("COLDLINE".Equals(storageClass, StringComparison.OrdinalIgnoreCase))
                                          {
                                              result = GsStorageClass.Coldline;
                                          }
                                      }
                                  });

            return result;
        }

        /// <summary>
        /// Returns the text of the first LocationConstraint element anywhere in the response, as
        /// XmlHelper yields it, with no mapping or checking.
        /// </summary>
        public async Task<string> GetLocationAsync()
        {
            string result = null;

            var request = Request.Get(new Uri(Uri + "?location"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                      {
                                          using (var stream = response.GetResponseStream())
                                          {
                                              var doc = Response.GetXmlFromResponseStream(stream);
                                              result = XmlHelper.GetNodeStringValue(doc, "//LocationConstraint");
                                          }
                                      });

            return result;
        }

        /// <summary>
        /// Sends an access control list for the bucket, or for one object in it when key is given.
        /// The key is appended after a slash without escaping, and an empty key targets the bucket
        /// just as null does.
        /// </summary>
        public Task SetAclAsync(GsAccessControlPolicy acl, string key = null)
        {
            if (acl == null)
            {
                throw new ArgumentNullException(nameof(acl));
            }

            var uri = Uri;
            if (!string.IsNullOrEmpty(key))
            {
                uri += "/" + key;
            }

            var request = Request.Put(new Uri(uri + "?acl"));

            // Builds AccessControlList with one Entries child, which holds one Entry per grant;
            // each Entry carries a Scope and then a Permission.
            var requestXml = Request.GetRequestXml(request, writer =>
                                                             {
                                                                 writer.WriteStartElement("AccessControlList");
                                                                 writer.WriteStartElement("Entries");
                                                                 foreach (var grant in acl.Grants)
                                                                 {
                                                                     writer.WriteStartElement("Entry");

                                                                     writer.WriteStartElement("Scope");
                                                                     var grantee = grant.Grantee;
                                                                     // Checked in this order: all users, all
                                                                     // authenticated users, a group, then a single user.
                                                                     // GetAclAsync also sets IsGroup for the two
                                                                     // all-users kinds, so testing their own flags first
                                                                     // keeps them from being written as a group.
                                                                     if (grantee.IsAllUsers)
                                                                     {
                                                                         writer.WriteAttributeString("type", "AllUsers");
                                                                     }
                                                                     else if (grantee.IsAuthenticatedUsers)
                                                                     {
                                                                         writer.WriteAttributeString("type", "AllAuthenticatedUsers");
                                                                     }
                                                                     else if (grantee.IsGroup)
                                                                     {
                                                                         // A group is written by its ID, else by its email
                                                                         // address, else by its domain. A group with none of
                                                                         // the three gets a Scope with no type attribute.
                                                                         if (!string.IsNullOrEmpty(grantee.Id))
                                                                         {
                                                                             writer.WriteAttributeString("type", "GroupById");
                                                                             writer.WriteElementString("ID", grantee.Id);
                                                                         }
                                                                         else if (!string.IsNullOrEmpty(grantee.EmailAddress))
                                                                         {
                                                                             writer.WriteAttributeString("type", "GroupByEmail");
                                                                             writer.WriteElementString("EmailAddress", grantee.EmailAddress);
                                                                         }
                                                                         else if (!string.IsNullOrEmpty(grantee.Domain))
                                                                         {
                                                                             writer.WriteAttributeString("type", "GroupByDomain");
                                                                             // The domain becomes the Scope element's own text
                                                                             // rather than a child element, and GetAclAsync reads
                                                                             // it back from that text.
                                                                             writer.WriteString(grantee.Domain);
                                                                         }
                                                                     }
                                                                     else
                                                                     {
                                                                         // A user is written by ID when one is set, else by
                                                                         // email. A user with neither gets a Scope with no
                                                                         // type attribute and no child.
                                                                         if (!string.IsNullOrEmpty(grantee.Id))
                                                                         {
                                                                             writer.WriteAttributeString("type", "UserById");
                                                                             writer.WriteElementString("ID", grantee.Id);
                                                                         }
                                                                         else if (!string.IsNullOrEmpty(grantee.EmailAddress))
                                                                         {
                                                                             writer.WriteAttributeString("type", "UserByEmail");
                                                                             writer.WriteElementString("EmailAddress", grantee.EmailAddress);
                                                                         }
                                                                     }
                                                                     // Closes Scope so that Permission is written as its
                                                                     // sibling inside Entry.
                                                                     writer.WriteEndElement();

                                                                     string permissionValue;
                                                                     switch (grant.Permission)
                                                                     {
                                                                         case GsPermission.Read:
                                                                             permissionValue = "READ";
                                                                             break;
                                                                         case GsPermission.Write:
                                                                             permissionValue = "WRITE";
                                                                             break;
                                                                         case GsPermission.FullControl:
                                                                             permissionValue = "FULL_CONTROL";
                                                                             break;
                                                                         // Any permission not listed above is written as
                                                                         // READ.
                                                                         default:
                                                                             permissionValue = "READ";
                                                                             break;
                                                                     }

                                                                     writer.WriteElementString("Permission", permissionValue);
                                                                     writer.WriteEndElement();
                                                                 }
                                                                 // Closes Entries and then AccessControlList.
                                                                 writer.WriteEndElement();
                                                                 writer.WriteEndElement();
                                                             });

            return RequestHelper.SendRequestAsync(request, requestXml, async () => await GsStorage.SignRequestAsync(Account, request));
        }

        /// <summary>
        /// Reads the access control list of the bucket, or of the object named by key, building the
        /// URI the same way SetAclAsync does.
        /// </summary>
        public async Task<GsAccessControlPolicy> GetAclAsync(string key = null)
        {
            GsAccessControlPolicy result = null;

            var uri = Uri;
            if (!string.IsNullOrEmpty(key))
            {
                uri += "/" + key;
            }

            var request = Request.Get(new Uri(uri + "?acl"));
            await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                  response =>
                                  {
                                      using (var stream = response.GetResponseStream())
                                      {
                                          var doc = Response.GetXmlFromResponseStream(stream);

                                          var ownerNode = doc.SelectSingleNode("//AccessControlList/Owner");
                                          // Without an Owner element the owner ID is the empty
                                          // string and the display name null, so a policy is still
                                          // created.
                                          var ownerId = ownerNode == null ? string.Empty : XmlHelper.GetNodeStringValue(ownerNode, "ID");
                                          var ownerDisplayName = ownerNode == null ? null : XmlHelper.GetNodeStringValue(ownerNode, "Name");

                                          result = new GsAccessControlPolicy(new GsOwner(ownerId) { DisplayName = ownerDisplayName });

                                          foreach (XmlNode entryNode in doc.SelectNodes("//AccessControlList/Entries/Entry"))
                                          {
                                              var scopeNode = entryNode.SelectSingleNode("Scope");

                                              // An entry with no Scope is skipped entirely, and
                                              // its permission is not kept.
                                              if (scopeNode != null)
                                              {
                                                  var grantee = new GsGrantee
                                                                {
                                                                    Id = XmlHelper.GetNodeStringValue(scopeNode, "ID"),
                                                                    DisplayName = XmlHelper.GetNodeStringValue(scopeNode, "Name")
                                                                };

                                                  // The type attribute decides the grantee kind. A
                                                  // missing or empty attribute leaves a plain user
                                                  // grantee holding only the ID and Name read above.
                                                  var typeAttribute = scopeNode.Attributes["type"];
                                                  if (typeAttribute != null && !string.IsNullOrEmpty(typeAttribute.Value))
                                                  {
                                                      // type = ["UserById", "UserByEmail", "GroupById", "GroupByEmail", "GroupByDomain", "AllUsers", "AllAuthenticatedUsers"]
                                                      switch (typeAttribute.Value.ToLowerInvariant())
                                                      {
                                                          // Matched in lower case, so 'GroupByEmail' and
                                                          // 'groupbyemail' match alike. UserById has no case
                                                          // of its own: like any unlisted type, it stays a
                                                          // user with the ID read above.
                                                          case "userbyemail":
                                                              grantee.EmailAddress = XmlHelper.GetNodeStringValue(scopeNode, "EmailAddress");
                                                              break;
                                                          case "groupbyid":
                                                              grantee.IsGroup = true;
                                                              break;
                                                          case "groupbyemail":
                                                              grantee.IsGroup = true;
                                                              grantee.EmailAddress = XmlHelper.GetNodeStringValue(scopeNode, "EmailAddress");
                                                              break;
                                                          case "groupbydomain":
                                                              grantee.IsGroup = true;
                                                              // The domain is taken from the Scope element's own
                                                              // text, matching how SetAclAsync writes it.
                                                              grantee.Domain = XmlHelper.GetNodeStringValue(scopeNode);
                                                              break;
                                                          // The two all-users kinds also set IsGroup.
                                                          // SetAclAsync checks their own flags before IsGroup,
                                                          // so these grants are written back with the same
                                                          // type.
                                                          case "allusers":
                                                              grantee.IsGroup = true;
                                                              grantee.IsAllUsers = true;
                                                              break;
                                                          case "allauthenticatedusers":
                                                              grantee.IsGroup = true;
                                                              grantee.IsAuthenticatedUsers = true;
                                                              break;
                                                      }
                                                  }

                                                  var grant = new GsGrant(grantee);

                                                  // Permission is upper-cased before matching, so
                                                  // 'read' maps to Read. An unlisted value leaves the
                                                  // permission as GsGrant set it.
                                                  switch (XmlHelper.GetNodeStringValue(entryNode, "Permission").ToUpperInvariant())
                                                  {
                                                      case "READ":
                                                          grant.Permission = GsPermission.Read;
                                                          break;
                                                      case "WRITE":
                                                          grant.Permission = GsPermission.Write;
                                                          break;
                                                      case "FULL_CONTROL":
                                                          grant.Permission = GsPermission.FullControl;
                                                          break;
                                                  }

                                                  result.Grants.Add(grant);
                                              }
                                          }
                                      }
                                  });

            return result;
        }

        /// <summary>
        /// Lists stored versions of objects under prefix, leaving out each object's current version
        /// unless includeLatest is true. Pages are requested while the last response gave a
        /// non-null NextGenerationMarker. Each page's NextMarker and NextGenerationMarker become
        /// the next request's marker and generation-marker.
        /// </summary>
        public async Task<IEnumerable<IGsItem>> ListVersionsAsync(string prefix, bool includeLatest = false)
        {
            string marker = null;
            string generationMarker = null;
            var objects = new List<ObjectProperties>();

            do
            {
                // A new query builder is made for each page, so the previous response's markers
                // replace the old ones instead of adding to them.
                var parameters = new UriQueryBuilder();
                // prefix is added even when null or empty, whereas ListObjectsAsync adds it only
                // when non-empty.
                parameters.Add("prefix", prefix);
                if (!string.IsNullOrEmpty(marker))
                {
                    parameters.Add("marker", marker);
                }

                if (!string.IsNullOrEmpty(generationMarker))
                {
                    parameters.Add("generation-marker", generationMarker);
                }

                // Here the versions subresource is part of the base URI, while ListObjectsAsync
                // passes it as a query parameter.
                var request = Request.Get(new Uri(Uri + "?versions"), parameters);
                await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                      response =>
                                      {
                                          XmlNamespaceManager ns;
                                          using (var stream = response.GetResponseStream())
                                          {
                                              var doc = Response.GetXmlFromResponseStream(stream, out ns);

                                              // These assignments drive the loop condition. The
                                              // first request goes out with both markers null, and
                                              // each later request uses the values read here.
                                              marker = XmlHelper.GetNodeStringValue(doc, "//ns:NextMarker", ns);
                                              generationMarker = XmlHelper.GetNodeStringValue(doc, "//ns:NextGenerationMarker", ns);

                                              foreach (XmlNode node in doc.SelectNodes("//ns:Version", ns))
                                              {
                                                  var name = XmlHelper.GetNodeStringValue(node, "ns:Key", ns);
                                                  if (!string.IsNullOrEmpty(name))
                                                  {
                                                      // IsLatest marks the current version. With
                                                      // includeLatest false, an object with three stored
                                                      // generations yields two entries, the two older
                                                      // ones.
                                                      var isLive = "true".Equals(XmlHelper.GetNodeStringValue(node, "ns:IsLatest", ns), StringComparison.OrdinalIgnoreCase);
                                                      if (includeLatest || !isLive)
                                                      {
                                                          var properties = new ObjectProperties(name)
                                                          {
                                                              IsLive = isLive,
                                                              LastModified = XmlHelper.GetNodeDateTimeValue(node, "ns:LastModified", true, ns),
                                                              ETag = XmlHelper.GetNodeStringValue(node, "ns:ETag", ns),
                                                              Length = XmlHelper.GetNodeLongValue(node, "ns:Size", ns),
                                                              VersionId = XmlHelper.GetNodeStringValue(node, "ns:Generation", ns),
                                                              DeletedTime = XmlHelper.GetNodeDateTimeValue(node, "ns:DeletedTime", true, ns),
                                                          };

                                                          // An owner is attached only when the Owner element
                                                          // has a non-empty ID.
                                                          var ownerNode = node.SelectSingleNode("ns:Owner", ns);
                                                          if (ownerNode != null)
                                                          {
                                                              var id = XmlHelper.GetNodeStringValue(ownerNode, "ns:ID", ns);
                                                              if (!string.IsNullOrEmpty(id))
                                                              {
                                                                  properties.Owner = new GsOwner(id)
                                                                                         {
                                                                                             DisplayName = XmlHelper.GetNodeStringValue(ownerNode, "ns:DisplayName", ns)
                                                                                         };
                                                              }
                                                          }

                                                          objects.Add(properties);
                                                      }
                                                  }
                                              }
                                          }
                                      });
            }
            while (generationMarker != null);

            // Select is lazy: new GsObject instances are created each time the returned sequence
            // is enumerated, so enumerating twice gives distinct objects.
            return objects.Select(x => new GsObject(this, x));
        }

        /// <summary>
        /// Lists every key in the bucket with no delimiter and keeps placeholders. Each key's
        /// folder chain is rebuilt from its path, so objects come back nested under folder
        /// references instead of as separate folder entries.
        /// </summary>
        public Task<IEnumerable<IGsItem>> ListObjectsHierarchyAsync(bool includeVersions = false)
        {
            return ListObjectsAsync(null, null, false, true, includeVersions);
        }

        /// <summary>
        /// Lists objects under prefix and, unless flattenHierarchy is set, the folder prefixes
        /// directly below it. Results from all pages are gathered first. Folders are then emitted
        /// before objects, each tied to parent or, when parent is null, to the bucket.
        /// </summary>
        public async Task<IEnumerable<IGsItem>> ListObjectsAsync(string prefix, GsFolder parent, bool skipPlaceHolder, bool flattenHierarchy, bool includeVersions = false)
        {
            var result = new List<IGsItem>();
            var prefixes = new List<string>();
            var objects = new List<ObjectProperties>();

            string marker = null;
            string generationMarker = null;

            do
            {
                var parameters = new UriQueryBuilder();
                // With the slash delimiter, deeper keys are grouped into CommonPrefixes, which
                // become folders below. Flattening leaves the delimiter out, so every key under
                // prefix comes back as an object.
                if (!flattenHierarchy)
                {
                    parameters.Add("delimiter", "/");
                }
                if (!string.IsNullOrEmpty(prefix))
                {
                    parameters.Add("prefix", prefix);
                }

                if (!string.IsNullOrEmpty(marker))
                {
                    parameters.Add("marker", marker);
                }

                if (!string.IsNullOrEmpty(generationMarker))
                {
                    parameters.Add("generation-marker", generationMarker);
                }

                if (includeVersions)
                {
                    // Added with a null value as a bare flag. The parsing below then reads Version
                    // elements instead of Contents.
                    parameters.Add("versions", null);
                }

                var request = Request.Get(new Uri(Uri), parameters);
                await RequestHelper.SendRequestAsync(request, async () => await GsStorage.SignRequestAsync(Account, request),
                                      response =>
                                          {
                                              XmlNamespaceManager ns;
                                              using (var stream = response.GetResponseStream())
                                              {
                                                  var doc = Response.GetXmlFromResponseStream(stream, out ns);

                                                  // Unlike ListVersionsAsync, paging here continues
                                                  // while NextMarker is non-null. The generation
                                                  // marker is still carried into each next request.
                                                  marker = XmlHelper.GetNodeStringValue(doc, "//ns:NextMarker", ns);
                                                  generationMarker = XmlHelper.GetNodeStringValue(doc, "//ns:NextGenerationMarker", ns);

                                                  foreach (XmlNode node in doc.SelectNodes("//ns:CommonPrefixes", ns))
                                                  {
                                                      var name = XmlHelper.GetNodeStringValue(node, "ns:Prefix", ns);
                                                      if (!string.IsNullOrEmpty(name))
                                                      {
                                                          prefixes.Add(name);
                                                      }
                                                  }

                                                  foreach (XmlNode node in includeVersions ? doc.SelectNodes("//ns:Version", ns) : doc.SelectNodes("//ns:Contents", ns))
                                                  {
                                                      var name = XmlHelper.GetNodeStringValue(node, "ns:Key", ns);
                                                      if (!string.IsNullOrEmpty(name))
                                                      {
                                                          var properties = new ObjectProperties(name)
                                                          {
                                                              LastModified = XmlHelper.GetNodeDateTimeValue(node, "ns:LastModified", true, ns),
                                                              ETag = XmlHelper.GetNodeStringValue(node, "ns:ETag", ns),
                                                              Length = XmlHelper.GetNodeLongValue(node, "ns:Size", ns),
                                                              VersionId = XmlHelper.GetNodeStringValue(node, "ns:Generation", ns),
                                                          };

                                                          // Only versioned listings carry IsLatest and
                                                          // DeletedTime. In a plain listing each entry is
                                                          // taken as the current object, so IsLive is set
                                                          // true.
                                                          if (includeVersions)
                                                          {
                                                              properties.DeletedTime = XmlHelper.GetNodeDateTimeValue(node, "ns:DeletedTime", true, ns);
                                                              properties.IsLive = "true".Equals(XmlHelper.GetNodeStringValue(node, "ns:IsLatest", ns), StringComparison.OrdinalIgnoreCase);
                                                          }
                                                          else
                                                          {
                                                              properties.IsLive = true;
                                                          }

                                                          var ownerNode = node.SelectSingleNode("ns:Owner", ns);
                                                          if (ownerNode != null)
                                                          {
                                                              var id = XmlHelper.GetNodeStringValue(ownerNode, "ns:ID", ns);
                                                              if (!string.IsNullOrEmpty(id))
                                                              {
                                                                  properties.Owner = new GsOwner(id)
                                                                                         {
                                                                                             DisplayName = XmlHelper.GetNodeStringValue(ownerNode, "ns:DisplayName", ns)
                                                                                         };
                                                              }
                                                          }

                                                          objects.Add(properties);
                                                      }
                                                  }
                                              }
                                          });
            }
            while (marker != null);

            // Folders from all pages come first, in the order they were returned, each under the
            // caller's parent.
            foreach (var prefixName in prefixes)
            {
                result.Add(new GsFolder(this, parent, prefixName));
            }

            foreach (var objectProperties in objects)
            {
                // With skipPlaceHolder, keys ending in a slash such as 'docs/' are left out.
                // Without it they are kept; when flattening, 'docs/' splits into 'docs' and an
                // empty part, so it lands inside folder 'docs'.
                if (!skipPlaceHolder || !objectProperties.Name.EndsWith("/", StringComparison.Ordinal))
                {
                    var folder = parent;
                    if (flattenHierarchy)
                    {
                        // Strips prefix before splitting on both slash kinds, and uses the whole
                        // name when there is no prefix or the name is shorter than it. For prefix
                        // 'a/' and key 'a/b/c/d.txt' the parts are 'b', 'c' and 'd.txt'.
                        var names = string.IsNullOrEmpty(prefix) || objectProperties.Name.Length < prefix.Length ?
                                        objectProperties.Name.Split(new[] { '/', '\\' })
                                        : objectProperties.Name.Substring(prefix.Length).Split(new[] { '/', '\\' });

                        // Every part but the last becomes a folder, so 'd.txt' above lands in
                        // folder 'c' inside 'b' inside parent. A single part leaves the object
                        // directly under parent or the bucket. An empty first part with no parent,
                        // as from a key starting with a slash, reaches this class's
                        // GetFolderReference, which throws for empty names.
                        if (names.Length > 1)
                        {
                            folder = folder == null ? GetFolderReference(names[0]) : parent.GetFolderReference(names[0]);
                            for (var j = 1; j < names.Length - 1; j++)
                            {
                                folder = folder.GetFolderReference(names[j]);
                            }
                        }
                    }

                    // An object with no folder is attached to the bucket directly; otherwise the
                    // innermost folder resolved above creates the reference.
                    result.Add(folder == null ? (IGsItem)GetObjectReference(objectProperties) : folder.GetObjectReference(objectProperties));
                }
            }

            return result;
        }

        /// <summary>
        /// Two references are equal when their accounts and their properties both compare equal by
        /// their own Equals, so separate instances for the same bucket match.
        /// </summary>
        public bool Equals(GsBucket other)
        {
            return Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var bucket = obj as GsBucket;
            // A non-bucket argument falls back to object reference equality, which is false for
            // anything but this instance.
            return bucket != null ? Equals(bucket) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // XOR of the two hash codes, consistent with Equals, since equal accounts and
            // properties give equal hashes.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        /// <summary>
        /// Writes the two values under the keys the protected constructor reads.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }
    }
}
