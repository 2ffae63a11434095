using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using SharedAccessBlobPermissions = Microsoft.WindowsAzure.Storage.Blob.SharedAccessBlobPermissions;
using SharedAccessBlobPolicy = Microsoft.WindowsAzure.Storage.Blob.SharedAccessBlobPolicy;
using StorageException = Microsoft.WindowsAzure.Storage.StorageException;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure {
    using IStorageAccount = TalraRo.CloudXplorer.Common.Storage.IStorageAccount;

    [Serializable]
    public class Container: ISerializable, IEquatable<Container> {
        internal Container(IStorageAccount account, ContainerProperties properties) {
            Debug.Assert(account != null);
            Debug.Assert(properties != null);
            Account = account;
            Properties = properties;
        }

#if !PORTABLE
        [SuppressMessage("Microsoft.Usage", "CA2229:ImplementSerializationConstructors")]
        protected Container(SerializationInfo info, StreamingContext context) {
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            Properties = (ContainerProperties)info.GetValue("Properties", typeof(ContainerProperties));
        }
#endif

        /// <summary>
        /// Gets the storage account.
        /// </summary>
        /// <value>The storage account.</value>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        /// <value>The properties.</value>
        public ContainerProperties Properties { get; private set; }

        /// <summary>
        /// Determines whether this container equals another one.
        /// </summary>
        /// <param name="other">The other container.</param>
        /// <returns><c>true</c> if account and properties are equal; otherwise, <c>false</c>.</returns>
        public bool Equals(Container other) {
            if(other == null) return false;
            return Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj) {
            var container = obj as Container;
            if(container != null) {
                return Equals(container);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name {
            get { return Properties.Name; }
        }

        /// <summary>
        /// Gets the URI of the container (not including any SAS credentials, if any).
        /// </summary>
        /// <value>The URI of the container.</value>
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string Uri {
            get {
                if(AccountHelper.IsSharedAccess(Account)) {
                    var info = (StorageAccountInfo)Account.AccountInfo;
                    if(info.IsAccountSas) {
                        var sas = new Uri(info.SharedAccessUri);
                        return string.Format("{0}/{1}", sas.GetLeftPart(UriPartial.Path).TrimEnd('/'), Name) + sas.Query;
                    }
                    return info.SharedAccessUri;
                }
                if(Account.Type == StorageAccountType.AzureDevStorage) {
                    return string.Format("{0}/{1}", Account.AccountInfo.BaseUri.ToString().TrimEnd('/'), Name);
                }
                if(string.IsNullOrEmpty(Account.AccountInfo.AdditionalInfo)) {
                    return string.Format("{0}{1}.{2}/{3}",
                                         Account.AccountInfo.UseHttps ? "https://" : "http://",
                                         Account.AccountInfo.AccountName,
                                         "blob.core.windows.net",
                                         Properties.Name);
                }
                return string.Format("{0}{1}.{2}.{3}/{4}",
                                     Account.AccountInfo.UseHttps ? "https://" : "http://",
                                     Account.AccountInfo.AccountName,
                                     "blob",
                                     Account.AccountInfo.AdditionalInfo,
                                     Properties.Name);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this container is the root container.
        /// </summary>
        /// <value><c>true</c> if root; otherwise, <c>false</c>.</value>
        public bool IsRoot {
            get { return string.Equals(Name, "$root", StringComparison.Ordinal); }
        }

        internal static CloudBlobContainer GetContainer(IStorageAccount account, string name) {
            return BlobStorage.GetClient(account).GetContainerReference(name);
        }

        /// <summary>
        /// Acquires a lease.
        /// </summary>
        /// <param name="duration">The duration.</param>
        /// <returns></returns>
        public async Task<string> AcquireLeaseAsync(int duration) {
            var container = GetContainer(Account, Name);
            var leaseId = await container.AcquireLeaseAsync(duration >= 0 ? TimeSpan.FromSeconds(duration) : (TimeSpan?)null, proposedLeaseId: null, accessCondition: null, 
                                                            options: null, operationContext: BlobStorage.GetOperationContext());
            Properties.LeaseState = LeaseState.Leased;
            return leaseId;
        }

        /// <summary>
        /// Breaks the lease.
        /// </summary>
        /// <returns></returns>
        public async Task BreakLeaseAsync() {
            await GetContainer(Account, Name).BreakLeaseAsync(null, accessCondition: null, options: null, operationContext: BlobStorage.GetOperationContext());
            Properties.LeaseState = LeaseState.Broken;
        }

        /// <summary>
        /// Releases the lease.
        /// </summary>
        /// <param name="leaseId">The lease id.</param>
        /// <returns></returns>
        public async Task ReleaseLeaseAsync(string leaseId) {
            await GetContainer(Account, Name).ReleaseLeaseAsync(new AccessCondition { LeaseId = leaseId }, options: null, operationContext: BlobStorage.GetOperationContext());
            Properties.LeaseState = LeaseState.Available;
        }

        /// <summary>
        /// Deletes the container.
        /// </summary>
        public async Task DeleteAsync() {
            try {
                await GetContainer(Account, Name).DeleteAsync(accessCondition: null, options: null, operationContext: BlobStorage.GetOperationContext());
            }
            catch(StorageException ex) {
                Microsoft.WindowsAzure.Storage.RequestResult result = ex.RequestInformation;
                if(result != null && (result.HttpStatusCode == 404 || result.HttpStatusCode == 410 || result.HttpStatusCode == 409)) {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Lists all blobs found in the container.
        /// </summary> 
        public Task<IEnumerable<IBlobItem>> ListBlobsAsync() {
            return ListBlobsAsync(null, null, true, false, ListInclude.None);
        }

        /// <summary>
        /// Gets a reference of a folder in the container.
        /// </summary>
        /// <param name="name">The name of the folder.</param>
        /// <returns>A reference of a folder in the container.</returns>
        public Folder GetFolderReference(string name) {
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            return new Folder(this, name + "/");
        }

        /// <summary>
        /// Gets a reference of a blob in the container.
        /// </summary>
        /// <param name="type">The type of blob.</param>
        /// <param name="name">The name of the blob.</param>
        /// <returns>A reference of a blob in the container.</returns>
        /// <remarks>Does not fetch any blob properties or validate blob existance.</remarks>
        public Blob GetBlobReference(BlobType type, string name) {
            if (type == BlobType.PageBlob) return GetPageBlobReference(name);
            if (type == BlobType.AppendBlob) return GetAppendBlobReference(name);
            return GetBlockBlobReference(name);
        }

        /// <summary>
        /// Gets a reference of an append blob in the container.
        /// </summary>
        /// <param name="name">The name of the blob.</param>
        /// <returns>A reference of a blob in the container.</returns>
        /// <remarks>Does not fetch any blob properties or validate blob existance.</remarks>
        public Blob GetAppendBlobReference(string name) {
            if (name == null) throw new ArgumentNullException("name");
            return GetBlobReference(new BlobProperties(name) { Length = -1, BlobType = BlobType.AppendBlob });
        }

        /// <summary>
        /// Gets a reference of a page blob in the container.
        /// </summary>
        /// <param name="name">The name of the blob.</param>
        /// <returns>A reference of a blob in the container.</returns>
        /// <remarks>Does not fetch any blob properties or validate blob existance.</remarks>
        public Blob GetPageBlobReference(string name) {
            if (name == null) throw new ArgumentNullException("name");
            return GetBlobReference(new BlobProperties(name) { Length = -1, BlobType = BlobType.PageBlob });
        }

        /// <summary>
        /// Gets a reference of a block blob in the container.
        /// </summary>
        /// <param name="name">The name of the blob.</param>
        /// <returns>A reference of a blob in the container.</returns>
        /// <remarks>Does not fetch any blob properties or validate blob existance.</remarks>
        public Blob GetBlockBlobReference(string name) {
            if (name == null) throw new ArgumentNullException("name");
            return GetBlobReference(new BlobProperties(name) { Length= -1, BlobType = BlobType.BlockBlob });
        }

        internal Blob GetBlobReference(BlobProperties properties) {
            if (properties == null) throw new ArgumentNullException("properties");
            if (properties.BlobType == BlobType.PageBlob) return new PageBlob(this, properties);
            if (properties.BlobType == BlobType.AppendBlob) return new AppendBlob(this, properties);
            return new BlockBlob(this, properties);
        }

        /// <summary>
        /// Gets the permissions for the container.
        /// </summary>
        /// <returns></returns>
        public async Task<ContainerPermissions> GetAclAsync() {
            BlobContainerPermissions permissions = await GetContainer(Account, Name).GetPermissionsAsync(null, null, BlobStorage.GetOperationContext());
            var perm = new ContainerPermissions();
            switch(permissions.PublicAccess) {
                case BlobContainerPublicAccessType.Container:
                    perm.PublicAccess = ContainerAccessControl.Container;
                    break;
                case BlobContainerPublicAccessType.Blob:
                    perm.PublicAccess = ContainerAccessControl.Blob;
                    break;
            }
            if(permissions.SharedAccessPolicies != null) {
                perm.SharedAccessPolicies.AddRange(permissions.SharedAccessPolicies.Select(x => {
                  var sap = new SharedAccessPolicy(x.Key);
                  if(x.Value.SharedAccessExpiryTime.HasValue) {
                     sap.ExpiryTime = x.Value.SharedAccessExpiryTime.Value.UtcDateTime;
                  }
                  if(x.Value.SharedAccessStartTime.HasValue) {
                      sap.StartTime = x.Value.SharedAccessStartTime.Value.UtcDateTime;
                  }
                  if(x.Value.Permissions.HasFlag(SharedAccessBlobPermissions.Delete)) {
                      sap.Permissions |= SharedAccessPermissions.Delete;
                  }
                  if(x.Value.Permissions.HasFlag(SharedAccessBlobPermissions.List)) {
                      sap.Permissions |= SharedAccessPermissions.List;
                  }
                  if(x.Value.Permissions.HasFlag(SharedAccessBlobPermissions.Read)) {
                      sap.Permissions |= SharedAccessPermissions.Read;
                  }
                  if(x.Value.Permissions.HasFlag(SharedAccessBlobPermissions.Write)) {
                      sap.Permissions |= SharedAccessPermissions.Write;
                  }
                  return sap;
                }));
            }
            return perm;
        }

        /// <summary>
        /// Sets the ACL.
        /// </summary>
        /// <param name="permissions">The permissions.</param>
        public async Task SetAclAsync(ContainerPermissions permissions) {
            if(permissions == null) throw new ArgumentNullException("permissions");
            var perm = new BlobContainerPermissions();
            switch(permissions.PublicAccess) {
              case ContainerAccessControl.Blob:
                  perm.PublicAccess = BlobContainerPublicAccessType.Blob;
                  break;
              case ContainerAccessControl.Container:
                  perm.PublicAccess = BlobContainerPublicAccessType.Container;
                  break;
              }
            foreach(SharedAccessPolicy x in permissions.SharedAccessPolicies) {
                var sap = new SharedAccessBlobPolicy();
                if(x.ExpiryTime.HasValue) {
                    sap.SharedAccessExpiryTime = x.ExpiryTime.Value.ToUniversalTime();
                }
                if(x.StartTime.HasValue) {
                    sap.SharedAccessStartTime = x.StartTime.Value.ToUniversalTime();
                }
                if(x.Permissions.HasFlag(SharedAccessPermissions.Read)) {
                    sap.Permissions |= SharedAccessBlobPermissions.Read;
                }
                if(x.Permissions.HasFlag(SharedAccessPermissions.List)) {
                    sap.Permissions |= SharedAccessBlobPermissions.List;
                }
                if(x.Permissions.HasFlag(SharedAccessPermissions.Delete)) {
                    sap.Permissions |= SharedAccessBlobPermissions.Delete;
                }
                if(x.Permissions.HasFlag(SharedAccessPermissions.Write)) {
                    sap.Permissions |= SharedAccessBlobPermissions.Write;
                }
                perm.SharedAccessPolicies.Add(x.Id, sap);
            }
            CloudBlobContainer container = GetContainer(Account, Name);
            await container.SetPermissionsAsync(perm, null, null, BlobStorage.GetOperationContext());
            Properties.ETag = container.Properties.ETag;
            Properties.LastModifiedUtc = container.Properties.LastModified.Value.UtcDateTime;
        }

        /// <summary>
        /// Gets the metadata.
        /// </summary>
        /// <returns></returns>
        public async Task<NameValueCollection> GetMetadataAsync() {
            CloudBlobContainer container = GetContainer(Account, Name);
            await container.FetchAttributesAsync(null, null, BlobStorage.GetOperationContext());
            var metadata = new NameValueCollection();
            if(container.Metadata != null) {
                foreach (var kvp in container.Metadata) {
                    metadata.Add(kvp.Key, kvp.Value);
                }
            }
            return metadata;
        }

        /// <summary>
        /// Sets the metadata.
        /// </summary>
        /// <param name="metadata">The metadata.</param>
        public async Task SetMetadataAsync(NameValueCollection metadata) {
            if (metadata == null) throw new ArgumentNullException("metadata");
            CloudBlobContainer container = GetContainer(Account, Name);
            foreach (string key in metadata.AllKeys) {
                container.Metadata[key] = metadata[key];
            }
            await container.SetMetadataAsync(null, null, BlobStorage.GetOperationContext());
            Properties.ETag = container.Properties.ETag;
            Properties.LastModifiedUtc = container.Properties.LastModified.Value.UtcDateTime;
        }

        /// <summary>
        /// Lists the blobs as a tree-like structure.
        /// </summary>
        /// <param name="includes">The blob metadata to include.</param>
        public Task<IEnumerable<IBlobItem>> ListBlobsHierarchyAsync(ListInclude includes) {
            return ListBlobsAsync(null, null, false, true, includes);
        }

        internal async Task<IEnumerable<IBlobItem>> ListBlobsAsync(string prefix, Folder parent, bool skipPlaceHolder, bool flattenHierarchy, ListInclude includes) {
            try {
                return await ListBlobsWithFallbackAsync(prefix, parent, skipPlaceHolder, flattenHierarchy, includes);
            } catch(StorageException ex) {
                // Prior DevStorage emulator used invalid prefix option
                // so use 2012-02-12 api.
                Microsoft.WindowsAzure.Storage.RequestResult result = ex.RequestInformation;
                if(result != null && result.HttpStatusCode == 400 && Account.Type == StorageAccountType.AzureDevStorage) {
                    BlobStorage.DevStorageApiVersion = "2012-02-12";
                } else {
                    throw;
                }
            }
            return await ListBlobsWithFallbackAsync(prefix, parent, skipPlaceHolder, flattenHierarchy, includes);
        }

        internal async Task<IEnumerable<IBlobItem>> ListBlobsWithFallbackAsync(string prefix, Folder parent, bool skipPlaceHolder, bool flattenHierarchy, ListInclude includes) {
            var items = new List<IBlobItem>();
            string marker = string.Empty;
            do {
                ListBlobs blobs = await ListBlobsAsync(new ListContext {
                                                                    Prefix = prefix,
                                                                    Marker = marker,
                                                                    UseFlatListing = flattenHierarchy,
                                                                    Includes = includes,
                                                                });
                marker = blobs.Marker;
                foreach (string blobPrefix in blobs.BlobPrefixes) {
                    items.Add(new Folder(this, parent, blobPrefix));
                }
                foreach (BlobProperties blob in blobs.Blobs) {
                    if (skipPlaceHolder && (blob.Name.EndsWith(@"\", StringComparison.Ordinal) || blob.Name.EndsWith(@"/", StringComparison.Ordinal) || blob.Name.EndsWith("$$$.$$$", StringComparison.Ordinal))) {
                        continue;
                    }
                    if (blob.Name.EndsWith(".snapshots.$$$", StringComparison.Ordinal)) {
                        continue; // Skip page blob snapshot index/state blobs.
                    }
                    Folder newParent = parent;
                    if (flattenHierarchy) {
                        string[] folders = string.IsNullOrEmpty(prefix) || blob.Name.Length < prefix.Length
                            ? blob.Name.Split('/', '\\')
                            : blob.Name.Substring(prefix.Length).Split('/', '\\');
                        if (folders.Length > 1) {
                            newParent = newParent == null
                                ? GetFolderReference(folders[0])
                                : parent.GetFolderReference(folders[0]);
                            for (int i = 1; i < folders.Length - 1; i++) {
                                newParent = newParent.GetFolderReference(folders[i]);
                            }
                        }
                    }
                    items.Add(newParent == null
                        ? GetBlobReference(blob)
                        : newParent.GetBlobReference(blob));
                }
            } while (marker != null);
            return items;
        }

        internal async Task<ListBlobs> ListBlobsAsync(ListContext context) {
            BlobListingDetails details = BlobListingDetails.None;
            if(context.Includes.HasFlag(ListInclude.IncludeSnapshots)) details |= BlobListingDetails.Snapshots;
            if (context.Includes.HasFlag(ListInclude.IncludeMetadata)) details |= BlobListingDetails.Metadata;
            if (context.Includes.HasFlag(ListInclude.IncludeCopyState)) details |= BlobListingDetails.Copy;
            BlobResultSegment list = await GetContainer(Account, Name).ListBlobsSegmentedAsync(context.Prefix, context.UseFlatListing || context.Includes.HasFlag(ListInclude.IncludeSnapshots), details, context.MaxResults, new BlobContinuationToken
            {
                NextMarker = context.Marker
            }, null, BlobStorage.GetOperationContext());
            string newMarker = list.ContinuationToken==null ? null : list.ContinuationToken.NextMarker;
            var prefixes = list.Results.OfType<CloudBlobDirectory>().Select(x => x.Prefix);
            return new ListBlobs(list.Results.OfType<ICloudBlob>().Select(p => {
                var properties = new BlobProperties(p.Name);
                if (p.IsSnapshot && p.SnapshotTime.HasValue) {
                    properties.Snapshot = p.SnapshotTime.Value.UtcDateTime;
                }
                if (p.Properties.LastModified.HasValue) {
                    properties.LastModifiedUtc = p.Properties.LastModified.Value.UtcDateTime;
                }
                properties.ETag = p.Properties.ETag;
                properties.ContentType = p.Properties.ContentType;
                properties.ContentLanguage = p.Properties.ContentLanguage;
                properties.ContentEncoding = p.Properties.ContentEncoding;
                properties.CacheControl = p.Properties.CacheControl;
                properties.ContentDisposition = p.Properties.ContentDisposition;
                properties.ContentMD5 = p.Properties.ContentMD5;
                properties.LeaseState = p.Properties.LeaseState;
                properties.LeaseStatus = p.Properties.LeaseStatus;
                properties.IsServerEncrypted = p.Properties.IsServerEncrypted;
                if (p.CopyState != null) {
                    properties.CopyBytesSoFar = p.CopyState.BytesCopied;
                    properties.CopyBytesTotal = p.CopyState.TotalBytes;
                    if (p.CopyState.CompletionTime.HasValue) {
                        properties.CopyCompletedAt = p.CopyState.CompletionTime.Value.UtcDateTime;
                    }
                    properties.CopyId = p.CopyState.CopyId;
                    if (p.CopyState.Source != null) {
                        properties.CopySource = p.CopyState.Source.ToString();
                    }
                    properties.CopyStatus = p.CopyState.Status;
                    properties.CopyStatusDescription = p.CopyState.StatusDescription;
                }
                properties.Length = p.Properties.Length;
                properties.BlobType = (BlobType)p.Properties.BlobType;
                return properties;
            }), prefixes, newMarker);
        }

        #region ISerializable Members

        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Account", Account);
            info.AddValue("Properties", Properties);
        }
        #endregion
    }
}
