/*
 * Represents one Azure file share of an account and wraps the Azure Storage client calls made
 * against it. Each operation builds a fresh CloudFileShare from the account and the share name
 * through FileStorage, so a Share holds only the account and its ShareProperties. Those two values
 * define equality, hashing and serialization. Results are translated into the application's own
 * types: access policies become SharedAccessPolicy, metadata becomes a NameValueCollection, and
 * listings become File and Folder objects whose names carry the full path from the share root.
 * SetAclAsync and SetMetadataAsync copy the new ETag and last-modified time from the response back
 * into Properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;


namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public class Share : ISerializable, IEquatable<Share>
    {
        internal Share(IStorageAccount account, ShareProperties properties)
        {
            Account = account;
            Properties = properties;
        }

        /// <summary>
        /// Deserialization constructor; it reads the same keys that GetObjectData writes, so the
        /// key names in both places must stay in step.
        /// </summary>
        protected Share(SerializationInfo info, StreamingContext context)
        {
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (ShareProperties)info.GetValue("Properties", typeof(ShareProperties));
        }

        public IStorageAccount Account { get; private set; }
        public ShareProperties Properties { get; private set; }

        public File GetFileReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Only builds a reference, with Length set to -1; no service call is made, and the
            // file need not exist.
            return new File(this, new FileProperties(name) { Length = -1 });
        }

        public Folder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // Folder names always end in '/', so 'docs' and 'docs/' both give 'docs/'.
            // ListFilesAsync relies on that trailing slash when it prefixes child names.
            return new Folder(this, new FolderProperties(name.TrimEnd('/') + "/"));
        }

        public bool Equals(Share other)
        {
            // Two shares are equal when their accounts are equal and their names match
            // case-insensitively, as ShareProperties.Equals decides.
            return Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var other = obj as Share;
            if (other != null)
            {
                return Equals(other);
            }
            // Objects that are not a Share fall back to reference equality.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the hash of the account with the hash of the properties; ShareProperties
            // hashes its lower-cased name.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        public string Name
        {
            get { return Properties.Name; }
        }

        public string Uri
        {
            get
            {
                // With shared access the address comes from the stored signature URI, not from the
                // account name; its host goes where the client sends it (FileStorage.GetAuthority).
                if (AccountHelper.IsSharedAccess(Account))
                {
                    // With an account-level signature the share name is inserted between the
                    // authority from GetAuthority and the signature query; for example, a root
                    // path with share 'data' gives the authority, then '/data', then the query.
                    // Otherwise the stored path and query are used unchanged.
                    var info = (StorageAccountInfo)Account.AccountInfo;
                    var uri = new Uri(info.SharedAccessUri);
                    var path = FileStorage.GetAuthority(uri) + uri.AbsolutePath;
                    if (info.IsAccountSas)
                    {
                        return $"{path.TrimEnd('/')}/{Name}{uri.Query}";
                    }
                    return path + uri.Query;
                }

                // Without a suffix the public endpoint is used, or the endpoint setting where it is
                // given (as FileStorage's client); otherwise the suffix replaces "core.windows.net".
                if (string.IsNullOrEmpty(Account.AccountInfo.AdditionalInfo))
                {
                    if (!string.IsNullOrEmpty(FileStorage.EndpointSetting))
                    {
                        // EndpointSetting is used as a format string with the account name as
                        // argument {0}; its trailing slash is trimmed before the share name is
                        // appended.
                        return $"{string.Format(FileStorage.EndpointSetting, Account.AccountInfo.AccountName).TrimEnd('/')}/{Properties.Name}";
                    }
                    return $"{(Account.AccountInfo.UseHttps ? "https://" : "http://")}{Account.AccountInfo.AccountName}.file.core.windows.net/{Properties.Name}";
                }
                return $"{(Account.AccountInfo.UseHttps ? "https://" : "http://")}{Account.AccountInfo.AccountName}.file.{Account.AccountInfo.AdditionalInfo}/{Properties.Name}";
            }
        }

        public override string ToString()
        {
            return Name;
        }

        internal static CloudFileShare GetShare(IStorageAccount account, string name)
        {
            // Builds a client-side reference only; no request is sent until an operation on it is
            // awaited.
            return FileStorage.GetClient(account).GetShareReference(name);
        }

        public async Task<SharePermissions> GetAclAsync()
        {
            // The two nulls select the default access condition and the default request options;
            // the operation context comes from FileStorage.
            var perms = await GetShare(Account, Name).GetPermissionsAsync(null, null, FileStorage.GetOperationContext());

            var result = new SharePermissions();
            if (perms.SharedAccessPolicies != null)
            {
                result.SharedAccessPolicies.AddRange(
                    perms.SharedAccessPolicies.Select(
                        x =>
                        {
                            // Each stored policy, keyed by its identifier, becomes a
                            // SharedAccessPolicy with that id. Start and expiry times become UTC
                            // DateTime values, and each of the four permission flags is mapped one
                            // at a time because the two enums are separate types.
                            var policy = new SharedAccessPolicy(x.Key);
                            if (x.Value.SharedAccessExpiryTime.HasValue)
                            {
                                policy.ExpiryTime = x.Value.SharedAccessExpiryTime.Value.UtcDateTime;
                            }
                            if (x.Value.SharedAccessStartTime.HasValue)
                            {
                                policy.StartTime = x.Value.SharedAccessStartTime.Value.UtcDateTime;
                            }

                            if (x.Value.Permissions.HasFlag(SharedAccessFilePermissions.Delete))
                            {
                                policy.Permissions |= SharedAccessPermissions.Delete;
                            }
                            if (x.Value.Permissions.HasFlag(SharedAccessFilePermissions.List))
                            {
                                policy.Permissions |= SharedAccessPermissions.List;
                            }
                            if (x.Value.Permissions.HasFlag(SharedAccessFilePermissions.Read))
                            {
                                policy.Permissions |= SharedAccessPermissions.Read;
                            }
                            if (x.Value.Permissions.HasFlag(SharedAccessFilePermissions.Write))
                            {
                                policy.Permissions |= SharedAccessPermissions.Write;
                            }

                            return policy;
                        }));
            }
            return result;
        }

        public async Task SetAclAsync(SharePermissions permissions)
        {
            if (permissions == null)
            {
                throw new ArgumentNullException("permissions");
            }

            // The whole set of policies is built from scratch; setting permissions replaces every
            // stored policy of the share, so any policy missing from the argument is removed.
            var perms = new FileSharePermissions();
            foreach (var policy in permissions.SharedAccessPolicies)
            {
                var azurePolicy = new SharedAccessFilePolicy();
                if (policy.ExpiryTime.HasValue)
                {
                    // Local and Unspecified times are converted to UTC, with Unspecified treated
                    // as local; a value already of kind Utc is left unchanged.
                    azurePolicy.SharedAccessExpiryTime = policy.ExpiryTime.Value.ToUniversalTime();
                }
                if (policy.StartTime.HasValue)
                {
                    azurePolicy.SharedAccessStartTime = policy.StartTime.Value.ToUniversalTime();
                }

                if (policy.Permissions.HasFlag(SharedAccessPermissions.Read))
                {
                    azurePolicy.Permissions |= SharedAccessFilePermissions.Read;
                }
                if (policy.Permissions.HasFlag(SharedAccessPermissions.List))
                {
                    azurePolicy.Permissions |= SharedAccessFilePermissions.List;
                }
                if (policy.Permissions.HasFlag(SharedAccessPermissions.Delete))
                {
                    azurePolicy.Permissions |= SharedAccessFilePermissions.Delete;
                }
                if (policy.Permissions.HasFlag(SharedAccessPermissions.Write))
                {
                    azurePolicy.Permissions |= SharedAccessFilePermissions.Write;
                }

                perms.SharedAccessPolicies.Add(policy.Id, azurePolicy);
            }

            var container = GetShare(Account, Name);
            await container.SetPermissionsAsync(perms, null, null, FileStorage.GetOperationContext());

            // update properties
            Properties.ETag = container.Properties.ETag;
            // The ETag and time from the response keep the cached properties in step with the
            // service without a second fetch.
            Properties.LastModifiedUtc = container.Properties.LastModified.Value.UtcDateTime;
        }

        public async Task DeleteAsync()
        {
            try
            {
                await GetShare(Account, Name).DeleteAsync(null, null, FileStorage.GetOperationContext());
            }
            catch (StorageException ex)
            {
                var rr = ex.RequestInformation;
                // 404 Not Found, 410 Gone and 409 Conflict are swallowed; any other storage error,
                // or a StorageException without request information, is rethrown.
                if (rr != null && (rr.HttpStatusCode == 404 || rr.HttpStatusCode == 410 || rr.HttpStatusCode == 409))
                {
                    // ignore
                }
                else
                {
                    throw;
                }
            }
        }

        public async Task<NameValueCollection> GetMetadataAsync()
        {
            var share = GetShare(Account, Name);
            await share.FetchAttributesAsync(null, null, FileStorage.GetOperationContext());

            var result = new NameValueCollection();
            if (share.Metadata != null)
            {
                foreach (var keyValuePair in share.Metadata)
                {
                    result.Add(keyValuePair.Key, keyValuePair.Value);
                }
            }
            return result;
        }

        public async Task SetMetadataAsync(NameValueCollection metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            var share = GetShare(Account, Name);
            // The keys are written onto the metadata of a fresh reference, and the set call
            // replaces the stored metadata with exactly these keys; a key with several values is
            // stored as their comma-joined string.
            foreach (var key in metadata.AllKeys)
            {
                share.Metadata[key] = metadata[key];
            }
            await share.SetMetadataAsync(null, null, FileStorage.GetOperationContext());

            // update properties
            Properties.ETag = share.Properties.ETag;
            // The ETag is copied every time, but the last-modified time only when the response
            // supplies one.
            if (share.Properties.LastModified.HasValue)
            {
                Properties.LastModifiedUtc = share.Properties.LastModified.Value.UtcDateTime;
            }
        }

        public Task<IEnumerable<IFileItem>> ListFilesHierarchyAsync()
        {
            // A null parent starts at the share root, and true flattens the whole tree.
            return ListFilesAsync(null, true);
        }

        public async Task<IEnumerable<IFileItem>> ListFilesAsync(Folder parent, bool flattenHierarchy)
        {
            var result = new List<IFileItem>();

            var share = GetShare(Account, Name);
            // The SDK directory reference is rebuilt one segment at a time from the parent's full
            // name; for example, 'a/b/' walks root, then a, then b.
            var dirRef = share.GetRootDirectoryReference();
            if (parent != null)
            {
                var names = parent.Properties.Name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var name in names)
                {
                    dirRef = dirRef.GetDirectoryReference(name);
                }
            }

            FileContinuationToken token = null;
            do
            {
                // A null page size leaves the page size to the service, and the token from the
                // previous page continues the listing.
                var segment = await dirRef.ListFilesAndDirectoriesSegmentedAsync(null, token, null, FileStorage.GetOperationContext());
                foreach (var item in segment.Results)
                {
                    if (item is CloudFileDirectory)
                    {
                        var directory = (CloudFileDirectory)item;

                        // Child names carry the full path from the share root; for example, parent
                        // 'a/' and directory 'b' give 'a/b/'.
                        var dirRef2 = new Folder(this, parent, new FolderProperties((parent == null ? string.Empty : parent.Properties.Name) + directory.Name + "/")
                        {
                            ETag = directory.Properties.ETag,
                            LastModifiedUtc = directory.Properties.LastModified == null ? (DateTime?)null : directory.Properties.LastModified.Value.UtcDateTime
                        });
                        result.Add(dirRef2);
                        if (flattenHierarchy)
                        {
                            // Recursion goes through the child folder's own ListFilesAsync, and
                            // the nested items are added right after their folder.
                            var nestedItems = await dirRef2.ListFilesAsync(flattenHierarchy);
                            foreach (var nestedItem in nestedItems)
                            {
                                result.Add(nestedItem);
                            }
                        }
                    }
                    else
                    {
                        var fi = (CloudFile)item;
                        // A file's name is built the same way as a folder's, so 'a/' plus 'x.txt'
                        // gives 'a/x.txt'; its Length and ETag come from the listing.
                        result.Add(new TalraRo.CloudXplorer.AzureFiles.Infrastructure.File(this, parent, new FileProperties((parent == null ? string.Empty : parent.Properties.Name) + fi.Name)
                        {
                            Length = fi.Properties.Length,
                            ETag = fi.Properties.ETag,
                            LastModifiedUtc = fi.Properties.LastModified == null ? (DateTime?)null : fi.Properties.LastModified.Value.UtcDateTime
                        }));
                    }
                }

                // Paging stops when the service returns no token or the token's NextMarker is
                // empty.
                token = segment.ContinuationToken;
            } while (token != null && !string.IsNullOrEmpty(token.NextMarker));

            return result;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }
    }
}
