/*
 * Wraps one storage blob as an abstract base. Subclasses supply GetBlob, and each operation calls
 * it for a new SDK reference, optionally for a snapshot, then runs one storage call through an
 * operation context from BlobStorage.GetOperationContext. The shared state is the local
 * BlobProperties cache. After most server calls the code copies ETag, last-modified time and other
 * fields from the SDK blob into it. GetRange and GetAsync read the cached ETag for If-Match
 * requests, so those succeed only while the server's ETag still matches the cached one. Downloads
 * split the blob into 4 MB ranges, fetched in parallel, checked by per-range MD5 and recorded in a
 * resumable partial-download state.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Helpers = TalraRo.CloudXplorer.AzureBlobs.Helpers;
using AzureBlobsProperties = TalraRo.CloudXplorer.AzureBlobs.Properties;
using Storage = TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure {
    /// <summary>
    /// Only Parent, Container and Properties go through serialization, so Tag does not survive a
    /// round trip.
    /// </summary>
    [Serializable]
    public abstract class Blob : IBlobItem, ISerializable, IEquatable<Blob> {
        #region public properties

        // Used to put validation restriction as byte size is int or long sized.
        public const long KB = 1024;
        /// <summary>
        /// MB is 1024 * 1024 = 1,048,576 bytes and GB is 1,073,741,824 bytes; all are long so
        /// multiples of them cannot overflow int arithmetic.
        /// </summary>
        public const long MB = KB * KB;
        public const long GB = KB * KB * KB;
        // This is the chunking-block-size.
        public const long BlockSize = MB;
        // Max Size is 4MB
        public const long LargeBlockSize = 4 * MB;
        // Max blocks in a blob in azure storage is 50,000 https://azure.microsoft.com/en-us/documentation/articles/storage-scalability-targets/
        public const long MaxNumberOfBlocks = 50000;

        #endregion

        #region ctor

        /// <summary>
        /// A blob directly under a container has a null Parent, and Equals and GetHashCode then
        /// fall back to comparing Container.
        /// </summary>
        internal Blob(Container container, BlobProperties properties) : this(container, null, properties) {
        }

        internal Blob(Container container, Folder parent, BlobProperties properties) {
            Parent = parent;
            Container = container;
            Properties = properties;
        }

        /// <summary>
        /// Deserialization constructor; the three keys must match the ones GetObjectData writes, or
        /// GetValue throws for the missing one.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly")]
        protected Blob(SerializationInfo info, StreamingContext context) {
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Container = (Container)info.GetValue("Container", typeof(Container));
            Properties = (BlobProperties)info.GetValue("Properties", typeof(BlobProperties));
        }

        #endregion

        #region Needs to be overridden by StorageAccount type specific child-classes

        /// <summary>
        /// A null snapshot yields the base blob and a value yields that snapshot; callers hold the
        /// result only for the one request they make.
        /// </summary>
        protected abstract ICloudBlob GetBlob(DateTime? snapshot = null);

        public abstract Task<BlobProperties> CreateSnapshotAsync();

        public abstract Task PutAsync(Stream stream);
        public abstract Task PutAsync(String path, Int64 length, Boolean failIfExists, Func<Int64, Boolean> callback);

        #endregion

        #region Standard class properties

        public BlobProperties Properties { get; private set; }
        public Container Container { get; private set; }
        public Folder Parent { get; private set; }
        /// <summary>
        /// The last '/'-separated segment of the full path, so "a/b/c.txt" gives "c.txt" and "a/b/"
        /// gives an empty string, which IsPlaceholder then reports as a placeholder.
        /// </summary>
        public String Name { get { return Properties.Name.Split('/').LastOrDefault(); } }
        /// <summary>
        /// Ordinal suffix test, so case and culture differences never match.
        /// </summary>
        public Boolean IsSpecialPurpose { get { return Name.EndsWith(".snapshots.$$$", StringComparison.Ordinal); } }
        public Boolean IsPlaceholder { get { return String.IsNullOrEmpty(Name) || String.Equals("$$$.$$$", Name, StringComparison.Ordinal); } }
        public String Path { get { return Properties.Name; } }
        public Object Tag { get; set; }

        /// <summary>
        /// Joins the container URI without its query, with any trailing '/' removed, to the blob
        /// path without a leading '/', then re-appends the container's query. A container URI
        /// ending ".../c/?token" and the name "/a/b" give ".../c/a/b?token".
        /// </summary>
        public String Uri {
            get {
                var uri = new Uri(Container.Uri);
                var path = String.Format("{0}/{1}",
                    uri.GetLeftPart(System.UriPartial.Path).TrimEnd('/'),
                    Properties.Name.TrimStart('/'));
                var aggregatedUri = path;
                if (!String.IsNullOrEmpty(uri.Query)) {
                    aggregatedUri += uri.Query;
                }
                return aggregatedUri;
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Two blobs are equal only when their Properties are equal and they sit under equal
        /// parents, or, when both have no Parent, under equal containers.
        /// </summary>
        public Boolean Equals(Blob other) {
            if (!Properties.Equals(other.Properties)) {
                return false;
            }

            // Exactly one side having a Parent means the blobs come from different levels, so they
            // are unequal without comparing further.
            if (Parent == null && other.Parent != null || Parent != null && other.Parent == null) {
                return false;
            }

            return Parent != null ? Parent.Equals(other.Parent) : Container.Equals(other.Container);
        }

        public override Boolean Equals(Object obj) {
            var blob = obj as Blob;
            // Any object that is not a Blob falls back to object.Equals, which is reference
            // equality.
            return blob != null ? Equals(blob) : base.Equals(obj);
        }

        /// <summary>
        /// Mirrors Equals: it XORs the hash of the same owner Equals compares (Parent, else
        /// Container) with the Properties hash, so equal blobs hash alike.
        /// </summary>
        public override Int32 GetHashCode() {
            return (Parent == null ? Container.GetHashCode() : Parent.GetHashCode()) ^ Properties.GetHashCode();
        }
        #endregion

        #region Range operations

        /// <summary>
        /// Synchronously downloads the bytes from offset up to offset + length - 1 into the
        /// caller's stream at its current position.
        /// </summary>
        public void GetRange(Stream stream, Int64 offset, Int64 length, Boolean useEtag) {
            if (stream == null) {
                throw new ArgumentNullException("stream");
            }

            if (offset < 0) {
                throw new ArgumentOutOfRangeException("offset");
            }

            // A zero or negative length is rejected, so the download never asks for an empty
            // range.
            if (length <= 0) {
                throw new ArgumentOutOfRangeException("length");
            }

            // With useEtag the request carries If-Match on the cached ETag, so it fails if the
            // blob has changed since Properties was last refreshed.
            AccessCondition condition = null;
            if (useEtag) {
                condition = new AccessCondition {
                    IfMatchETag = Properties.ETag
                };
            }

            var blob = GetBlob();
            blob.DownloadRangeToStream(stream, offset, length, condition, null, BlobStorage.GetOperationContext());
        }

        #endregion

        #region Lease operations

        /// <summary>
        /// Duration is in seconds; any negative value passes a null lease time, which the storage
        /// SDK treats as an infinite lease.
        /// </summary>
        public async Task<String> AcquireLeaseAsync(Int32 duration) {
            var blob = GetBlob();
            var leaseId = await blob.AcquireLeaseAsync(duration < 0 ? (TimeSpan?)null : TimeSpan.FromSeconds(duration), null, null, null, BlobStorage.GetOperationContext());
            // The cache is updated only after the await returns, so a failed acquire leaves the
            // local lease state untouched.
            Properties.LeaseState = LeaseState.Leased;
            Properties.LeaseStatus = LeaseStatus.Locked;
            return leaseId;
        }

        public async Task BreakLeaseAsync() {
            var blob = GetBlob();
            await blob.BreakLeaseAsync(null, null, null, BlobStorage.GetOperationContext());
            // Only LeaseState changes here; LeaseStatus keeps its previous cached value.
            Properties.LeaseState = LeaseState.Broken;
        }

        public async Task ReleaseLeaseAsync(String leaseId) {
            var blob = GetBlob();
            await blob.ReleaseLeaseAsync(new AccessCondition { LeaseId = leaseId }, null, BlobStorage.GetOperationContext());
            Properties.LeaseState = LeaseState.Available;
            Properties.LeaseStatus = LeaseStatus.Unlocked;
        }

        #endregion

        #region Copy operations

        public async Task AbortExtendedCopyAsync(String copyId) {
            // An empty copyId is rejected with the same ArgumentNullException as a null one.
            if (String.IsNullOrEmpty(copyId)) {
                throw new ArgumentNullException("copyId");
            }
            try {
                var blob = GetBlob();
                await blob.AbortCopyAsync(copyId, null, null, BlobStorage.GetOperationContext());
            } catch (StorageException e) {
                // A 409 Conflict reply is treated as success, while any other storage error
                // propagates to the caller.
                if (e.RequestInformation.HttpStatusCode != 409) {
                    throw;
                }
            }
        }

        #endregion

        #region SAS support

        /// <summary>
        /// Builds a read-only SAS URL for the blob. Its start time is 15 minutes in the past, so
        /// the token is already valid on a server whose clock runs behind. Its expiry is the given
        /// time converted to UTC, or one day from now.
        /// </summary>
        public String GetSignature(DateTime? expiration) {
            var blob = GetBlob();
            var signature = blob.GetSharedAccessSignature(
                new SharedAccessBlobPolicy {
                    Permissions = SharedAccessBlobPermissions.Read,
                    SharedAccessStartTime = DateTime.UtcNow.AddMinutes(-15.0),
                    SharedAccessExpiryTime = expiration.HasValue ? expiration.Value.ToUniversalTime() : DateTime.UtcNow.AddDays(1.0)
                }
            );
            // The SDK returns the signature as a query string starting with '?', so plain
            // concatenation forms a valid URL.
            return blob.Uri + signature;
        }

        #endregion

        #region Copy functions

        /// <summary>
        /// Starts a server-side copy from an absolute URI into this blob. It returns null when a
        /// response already reported the copy as successful, otherwise the copy ID from
        /// StartCopyAsync for later polling or aborting.
        /// </summary>
        public async Task<String> CopyFromAsync(String source, Boolean failIfExists = false) {
            if (String.IsNullOrEmpty(source)) {
                throw new ArgumentNullException("source");
            }
            Uri uriSource;
            if (!System.Uri.TryCreate(source, UriKind.Absolute, out uriSource)) {
                throw new ArgumentException(AzureBlobsProperties.Error.InvalidUri, "source");
            }

            var succeeded = false;
            var operationContext = BlobStorage.GetOperationContext();
            // The copy status header lets the method tell a copy that finished during the request
            // from one still pending.
            operationContext.ResponseReceived += (sender, e) => {
                if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase)) {
                    succeeded = true;
                }
            };


            var blob = GetBlob();
            // failIfExists sends If-None-Match "*", which makes the request fail when the
            // destination blob already exists.
            var status = await ((CloudBlob)blob).StartCopyAsync(
                uriSource,
                null,
                failIfExists ? new AccessCondition { IfNoneMatchETag = "*" } : null,
                null,
                operationContext
            );

            // Assumes the SDK filled LastModified from the copy response; the cached ETag is
            // refreshed so later If-Match calls see the new version.
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            return succeeded ? null : status;
        }

        /// <summary>
        /// Copies another Blob, or the snapshot it points at, into this blob. The source URL
        /// carries a 14-day read SAS, and the source cache's content fields are copied into this
        /// cache without a fetch.
        /// </summary>
        public async Task<String> CopyFromAsync(Blob from, Boolean failIfExists = false) {
            if (from == null) {
                throw new ArgumentNullException("from");
            }

            var fromBlob = from.GetBlob(from.Properties.Snapshot);
            var sas = fromBlob.GetSharedAccessSignature(
                new SharedAccessBlobPolicy {
                    Permissions = SharedAccessBlobPermissions.Read,
                    SharedAccessStartTime = DateTime.UtcNow.AddMinutes(-15.0),
                    SharedAccessExpiryTime = DateTime.UtcNow.AddDays(14.0)
                }
            );
            // https://msdn.microsoft.com/en-us/library/azure/dn382093.aspx
            var uriSource = fromBlob.IsSnapshot ?
                String.Format("{0}&{1}", fromBlob.SnapshotQualifiedUri, sas.TrimStart('?')) :
                fromBlob.Uri + sas;
            var succeeded = false;
            var operationContext = BlobStorage.GetOperationContext();
            operationContext.ResponseReceived += (sender, e) => {
                if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase)) {
                    succeeded = true;
                }
            };

            var blob = GetBlob();
            var status = await ((CloudBlob)blob).StartCopyAsync(
                new Uri(uriSource),
                null,
                failIfExists ? new AccessCondition { IfNoneMatchETag = "*" } : null,
                null,
                operationContext
            );

            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            Properties.ContentType = from.Properties.ContentType;
            Properties.ContentEncoding = from.Properties.ContentEncoding;
            Properties.ContentLanguage = from.Properties.ContentLanguage;
            Properties.CacheControl = from.Properties.CacheControl;
            Properties.Length = from.Properties.Length;
            Properties.ContentMD5 = from.Properties.ContentMD5;
            Properties.ContentDisposition = from.Properties.ContentDisposition;
            return succeeded ? null : status;
        }

        /// <summary>
        /// Copies this blob onto the target, taking the snapshot this instance represents when
        /// Properties.Snapshot is set.
        /// </summary>
        public Task<String> CopyAsync(Blob to, Boolean failIfExists = false) {
            return CopyAsync(to, Properties.Snapshot, failIfExists);
        }
        #endregion

        #region Snapshot/Promote functions

        /// <summary>
        /// Copies the given snapshot of this blob over the blob itself. Because the private
        /// CopyAsync skips content fields when the target is this instance, the optional properties
        /// argument is what refreshes them in the cache.
        /// </summary>
        public async Task PromoteAsync(DateTime? snapshot, BlobProperties properties) {
            await CopyAsync(this, snapshot);
            if (properties != null) {
                Properties.ContentType = properties.ContentType;
                Properties.ContentEncoding = properties.ContentEncoding;
                Properties.ContentLanguage = properties.ContentLanguage;
                Properties.CacheControl = properties.CacheControl;
                Properties.Length = properties.Length;
                Properties.ContentMD5 = properties.ContentMD5;
                Properties.ContentDisposition = properties.ContentDisposition;
            }
        }

        /// <summary>
        /// Copies this blob, or its given snapshot, onto the target by server-side copy. It returns
        /// null for an immediately successful copy, otherwise the copy ID.
        /// </summary>
        async Task<String> CopyAsync(Blob to, DateTime? snapshot, Boolean failIfExists = false) {
            if (to == null) {
                throw new ArgumentNullException("to");
            }

            var toBlob = to.GetBlob();
            var blob = GetBlob(snapshot);
            var succeeded = false;
            var operationContext = BlobStorage.GetOperationContext();
            operationContext.ResponseReceived += (sender, e) => {
                if ("success".Equals(e.Response.Headers["x-ms-copy-status"], StringComparison.OrdinalIgnoreCase)) {
                    succeeded = true;
                }
            };

            // The snapshot-qualified URI equals the plain blob URI when no snapshot was requested.
            var uri = blob.SnapshotQualifiedUri;
            var account = Container.Account;
            // Shared-access accounts have no key to sign with, so the source URI is rebuilt from
            // its path plus the token query taken from the account's shared access URI, as
            // adjusted by AccountHelper.
            if (Helpers.AccountHelper.IsSharedAccess(account)) {
                var sharedUri = ((StorageAccountInfo)account.AccountInfo).SharedAccessUri;
                var query = Helpers.AccountHelper.AdjustSharedTokenQueryParts(new Uri(sharedUri).Query);
                uri = new Uri(uri.GetLeftPart(UriPartial.Path) + query);
            }

            var status = await ((CloudBlob)toBlob).StartCopyAsync(
                uri,
                null,
                failIfExists ? new AccessCondition { IfNoneMatchETag = "*" } : null,
                null,
                operationContext
            );

            to.Properties.ETag = toBlob.Properties.ETag;
            to.Properties.LastModifiedUtc = toBlob.Properties.LastModified.Value.UtcDateTime;
            // Reference comparison: for a copy onto itself, the target's content fields already
            // describe the blob, so only ETag and time change.
            if (to != this) {
                to.Properties.ContentType = Properties.ContentType;
                to.Properties.ContentEncoding = Properties.ContentEncoding;
                to.Properties.ContentLanguage = Properties.ContentLanguage;
                to.Properties.CacheControl = Properties.CacheControl;
                to.Properties.Length = Properties.Length;
                to.Properties.ContentMD5 = Properties.ContentMD5;
                to.Properties.ContentDisposition = Properties.ContentDisposition;
            }

            return succeeded ? null : status;
        }
        #endregion

        #region Async

        /// <summary>
        /// Looks the blob up by name through a new container reference. On success it refreshes
        /// ETag, time, length and server type and returns true; a 404 or 410 gives false.
        /// </summary>
        public async Task<Boolean> ExistsAsync() {
            try {
                var blob = await Container.GetContainer(Container.Account, Container.Name).GetBlobReferenceFromServerAsync(Properties.Name, null, null, BlobStorage.GetOperationContext());
                Properties.ETag = blob.Properties.ETag;
                Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
                Properties.Length = blob.Properties.Length;
                // The SDK blob type is cast to the local BlobType, which relies on both enums
                // sharing numeric values.
                Properties.ServerBlobType = (BlobType)blob.Properties.BlobType;
                return true;
            } catch (StorageException e) {
                var result = e.RequestInformation;
                if (result.HttpStatusCode == 410 || result.HttpStatusCode == 404) {
                    return false;
                }
                if (result.HttpStatusCode == 400 && Container.IsRoot) {
                    // 400 (Bad Request) can be for valid account keys, but when looking up root on a
                    // storage emulator. As all containers are virtual there is no harm assuming root 
                    // will be or not be there.
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Fetches every attribute and copies it into the cache, including the state of any copy
        /// into this blob.
        /// </summary>
        public async Task GetPropertiesAsync() {
            var blob = GetBlob();
            await blob.FetchAttributesAsync(null, null, BlobStorage.GetOperationContext());
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            Properties.Length = blob.Properties.Length;
            Properties.ContentType = blob.Properties.ContentType;
            Properties.ContentMD5 = blob.Properties.ContentMD5;
            Properties.ContentEncoding = blob.Properties.ContentEncoding;
            Properties.ContentLanguage = blob.Properties.ContentLanguage;
            Properties.ContentDisposition = blob.Properties.ContentDisposition;
            Properties.CacheControl = blob.Properties.CacheControl;
            Properties.ServerBlobType = (BlobType)blob.Properties.BlobType;
            Properties.CopyId = blob.CopyState != null ? blob.CopyState.CopyId : null;
            Properties.CopySource = blob.CopyState != null && blob.CopyState.Source != null ? blob.CopyState.Source.AbsoluteUri : null;
            Properties.CopyStatusDescription = blob.CopyState != null ? blob.CopyState.StatusDescription : null;
            if (blob.CopyState != null) {
                // CopyCompletedAt is overwritten only when the server reports a time; otherwise
                // the previous cached value stays.
                if (blob.CopyState.CompletionTime.HasValue) {
                    Properties.CopyCompletedAt = blob.CopyState.CompletionTime.Value.UtcDateTime;
                }
                Properties.CopyStatus = blob.CopyState.Status;
                Properties.CopyBytesSoFar = blob.CopyState.BytesCopied;
                Properties.CopyBytesTotal = blob.CopyState.TotalBytes;
            } else {
                Properties.CopyCompletedAt = null;
                Properties.CopyStatus = CopyStatus.Invalid;
                Properties.CopyBytesSoFar = Properties.CopyBytesTotal = null;
            }
        }

        /// <summary>
        /// Lists by prefix page by page, continuing while the listing returns a non-null marker,
        /// and collects only snapshots of this blob.
        /// </summary>
        public async Task<IEnumerable<BlobProperties>> ListSnapshotsAsync() {
            var snapshots = new List<BlobProperties>();

            var marker = String.Empty;
            do {
                var context = new ListContext {
                    Marker = marker,
                    Prefix = Properties.Name,
                    Includes = ListInclude.IncludeSnapshots
                };
                var results = await Container.ListBlobsAsync(context);
                marker = results.Marker;

                foreach (var blob in results.Blobs) {
                    // The prefix also matches longer names such as "name2", so only entries with
                    // exactly this name and a snapshot time are kept.
                    if (blob.Snapshot.HasValue && blob.Name == Properties.Name) {
                        snapshots.Add(blob);
                    }
                }
            } while (marker != null);

            return snapshots;
        }

        /// <summary>
        /// A null snapshot deletes the base blob together with all its snapshots; a value deletes
        /// only that snapshot.
        /// </summary>
        public Task DeleteSnapshotAsync(DateTime? snapshot) {
            if (!snapshot.HasValue) {
                return DeleteAsync();
            }
            return DeleteImplAsync(snapshot, includeSnapshots: false);
        }

        public Task DeleteAsync() {
            return DeleteImplAsync(null, includeSnapshots: true);
        }

        private async Task DeleteImplAsync(DateTime? snapshot, Boolean includeSnapshots) {
            var container = GetBlob(snapshot);
            try {
                await container.DeleteAsync(
                    includeSnapshots ? DeleteSnapshotsOption.IncludeSnapshots : DeleteSnapshotsOption.None,
                    null,
                    null,
                    BlobStorage.GetOperationContext());
            } catch (StorageException e) {
                // In case the blob did not exist any longer we consider this successful anyway.
                // Handling this at call-site (or even at the model layer) would conflict with e.g.
                // sorting, where a delete and refresh would move the blob within list - moving
                // it to latest position if not disabled first.
                // Not worthy of bother anyway, as the interpretation seems valid. 410 can only
                // happen if delete is called twice.
                var result = e.RequestInformation;
                if (result.HttpStatusCode == 404 || result.HttpStatusCode == 410) {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Fetches attributes and returns a new collection holding the blob's metadata, which is
        /// empty when there is none; the Properties cache is not touched.
        /// </summary>
        public async Task<NameValueCollection> GetMetadataAsync() {
            var blob = GetBlob();
            await blob.FetchAttributesAsync(null, null, BlobStorage.GetOperationContext());
            var metadata = new NameValueCollection();
            if (blob.Metadata != null) {
                foreach (var item in blob.Metadata) {
                    metadata.Add(item.Key, item.Value);
                }
            }
            return metadata;
        }

        /// <summary>
        /// Each key in the collection is written into the reference's metadata before one call
        /// sends it. NameValueCollection's indexer joins a key's multiple values with commas.
        /// </summary>
        public async Task SetMetadataAsync(NameValueCollection metadata) {
            if (metadata == null) {
                throw new ArgumentNullException("metadata");
            }
            var blob = GetBlob();
            foreach (var key in metadata.AllKeys) {
                blob.Metadata[key] = metadata[key];
            }
            await blob.SetMetadataAsync(null, null, BlobStorage.GetOperationContext());
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
        }

        /// <summary>
        /// Downloads the blob in parallel ranges of LargeBlockSize into the stream, resuming from a
        /// partial-download state keyed by the stream and the cached ETag.
        /// </summary>
        public async Task GetAsync(Stream stream, DateTime? snapshot, Func<Int64, Boolean> callback) {
            var contentLength = Properties.Length;
            if (stream.CanSeek) {
                var position = stream.Position;
            }
            var blockSize = LargeBlockSize;
            // Ceiling division: 10 MB (10,485,760 bytes) gives 2 full 4 MB blocks plus a 2 MB
            // remainder, so 3 blocks, and the last count is min(4 MB, 10 MB - 8 MB) = 2 MB. A
            // length of 0 gives no blocks.
            var blocks = (Int32)(contentLength / blockSize + (contentLength % blockSize == 0 ? 0 : 1));
            // Each parallel invocation ignores its own item and dequeues the next index instead,
            // so every block index is handled exactly once.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, blocks));
            var eTagIfMatch = Properties.ETag;

            var state = Storage.PartialDownloadState.Create(stream, eTagIfMatch);
            try {
                // Progress tracking exists only with a callback; SetProgress returning true is
                // turned into an OperationCanceledException that aborts the whole download.
                var context = callback == null ? null : new Storage.ParallelState(blocks, callback);
                await Common.ParallelHelper.ForEachAsync(
                    Enumerable.Range(0, blocks),
                    Common.TaskHelper.DownloadDop,
                    async i => {
                        if (queue.TryDequeue(out var index)) {
                            var offset = index * blockSize;
                            var count = Math.Min(blockSize, contentLength - offset);

                            // A block recorded as done in an earlier attempt only reports its full
                            // size as progress and is not downloaded again.
                            if (state.HasIndex(index)) {
                                // MD5 already processed set progress and continue
                                if (context?.SetProgress(index, count) == true) {
                                    throw new OperationCanceledException();
                                }
                                return;
                            }

                            var blob = GetBlob(snapshot);
                            var operationContext = BlobStorage.GetOperationContext();
                            String checksum = null;
                            // Asks the service for an MD5 of just this range, which it returns
                            // only for ranges of at most 4 MB, matching LargeBlockSize, and
                            // captures it from the response.
                            operationContext.SendingRequest += (x, y) => y.Request.Headers["x-ms-range-get-content-md5"] = "true";
                            operationContext.ResponseReceived += (x, y) => checksum = y.Response.Headers["Content-MD5"];
                            // Writes this block's bytes at its own offset in the shared stream, so
                            // blocks can finish in any order.
                            using (var blockStream = new Storage.PartialWriteStream(stream, offset, true)) {
                                using (var wrapper = new Storage.ProgressAwareStream(blockStream, bytesCopied => context?.SetProgress(index, bytesCopied) == true)) {
                                    await blob.DownloadRangeToStreamAsync(
                                        wrapper,
                                        offset,
                                        count,
                                        !String.IsNullOrEmpty(eTagIfMatch) && !snapshot.HasValue ? new AccessCondition { IfMatchETag = eTagIfMatch } : null,
                                        new BlobRequestOptions { DisableContentMD5Validation = true },
                                        operationContext);
                                }
                                // Verify md5 after closing (so all bytes flushed)
                                if (!String.Equals(checksum, blockStream.GetChecksum(), StringComparison.Ordinal)) {
                                    throw new ApplicationException(AzureBlobsProperties.Error.Md5Mismatch);
                                }
                            }
                            // An index is recorded only after its checksum matches, so a failed or
                            // corrupted block is downloaded again on a later attempt.
                            state.WriteIndex(index); // mark complete done
                        }
                    });
                state.Complete();
            } catch (Exception e) {
                // Parallel helpers may wrap the storage error, so one level of InnerException is
                // also checked. A 404 or 410 aborts the partial state before it is disposed.
                var storageException = e as StorageException ?? e.InnerException as StorageException;
                if (storageException != null && storageException.RequestInformation != null) {
                    var result = storageException.RequestInformation;
                    if (result.HttpStatusCode == 404 || result.HttpStatusCode == 410) {
                        state.Abort();
                    }
                }
                state.Dispose();
                // Rethrows the storage error if found, else the inner exception, else the original
                // one.
                throw storageException ?? e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Only non-empty content fields are written to the reference before the call. The cache
        /// afterwards takes every given value as it is, including empty ones.
        /// </summary>
        public async Task SetPropertiesAsync(BlobProperties properties) {
            if (properties == null) {
                throw new ArgumentNullException("properties");
            }
            var blob = GetBlob();
            if (!String.IsNullOrEmpty(properties.ContentType)) {
                blob.Properties.ContentType = properties.ContentType;
            }
            if (!String.IsNullOrEmpty(properties.ContentEncoding)) {
                blob.Properties.ContentEncoding = properties.ContentEncoding;
            }
            if (!String.IsNullOrEmpty(properties.ContentLanguage)) {
                blob.Properties.ContentLanguage = properties.ContentLanguage;
            }
            if (!String.IsNullOrEmpty(properties.CacheControl)) {
                blob.Properties.CacheControl = properties.CacheControl;
            }
            if (!String.IsNullOrEmpty(properties.ContentDisposition)) {
                blob.Properties.ContentDisposition = properties.ContentDisposition;
            }
            await blob.SetPropertiesAsync(null, null, BlobStorage.GetOperationContext());
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            Properties.ContentType = properties.ContentType;
            Properties.ContentEncoding = properties.ContentEncoding;
            Properties.ContentLanguage = properties.ContentLanguage;
            Properties.CacheControl = properties.CacheControl;
            Properties.ContentDisposition = properties.ContentDisposition;
        }
        #endregion

        #region Serialization functions

        /// <summary>
        /// Writes the same three keys the deserialization constructor reads; Tag is not included.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context) {
            info.AddValue("Parent", Parent);
            info.AddValue("Container", Container);
            info.AddValue("Properties", Properties);
        }
        #endregion
    }
}
