/*
 * Uploads, downloads, snapshots and lists blocks of Azure block blobs through the storage client
 * library. GetBlob turns this blob's name into a client-library reference, and every instance
 * operation starts from it. Files larger than LargeBlockSize go through PutLargeAsync, which
 * uploads fixed-size blocks in parallel, skips blocks already present as uncommitted with the same
 * ID, and then commits the ID list in order. Smaller sources go to UploadBlockAsync as one
 * request. Properties is shared state: PutAsync sets Length before any upload, and uploads write
 * back the ETag, last-modified time, lease and encryption state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using Ionic.Zip;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.RetryPolicies;
using BlockType = Microsoft.WindowsAzure.Storage.Blob.BlockListingFilter;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// A blob handled as a block blob. Its instance methods act on the blob named by Properties
    /// within Container.
    /// </summary>
    [Serializable]
    public class BlockBlob : Blob
    {
        internal BlockBlob(Container container, BlobProperties properties) : this(container, null, properties)
        {
        }

        internal BlockBlob(Container container, Folder parent, BlobProperties properties) : base(container, parent, properties)
        {
        }

        /// <summary>
        /// Deserialization constructor. The base class restores the state.
        /// </summary>
        protected BlockBlob(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Builds the reference one path segment at a time. For example, "a/b/c.txt" splits into a,
        /// b and c.txt: directory a, then its subdirectory b, then block blob c.txt inside it. A
        /// name with no separator becomes a blob directly under the container. Both '/' and '\'
        /// count as separators.
        /// </summary>
        protected override ICloudBlob GetBlob(DateTime? snapshot = null)
        {
            var container = Infrastructure.Container.GetContainer(Container.Account, Container.Name);
            // A null snapshot gives a null offset, which means the base blob; otherwise the local
            // time is converted to UTC.
            var dto = snapshot == null ? default(DateTimeOffset?) : snapshot.Value.ToUniversalTime();
            var segments = Properties.Name.Split('/', '\\');

            CloudBlockBlob result;
            if (segments.Length > 1)
            {
                var dir = container.GetDirectoryReference(segments[0]);
                for (var i = 1; i < segments.Length - 1; i++)
                    dir = dir.GetDirectoryReference(segments[i]);
                result = dir.GetBlockBlobReference(segments[segments.Length - 1], dto);
            }
            else
            {
                result = container.GetBlockBlobReference(segments[0], dto);
            }

            // Gives the returned reference's client the same location mode and retry policy as the
            // container's client, so requests made through it behave the same way.
            result.ServiceClient.DefaultRequestOptions.LocationMode =
                container.ServiceClient.DefaultRequestOptions.LocationMode;
            result.ServiceClient.DefaultRequestOptions.RetryPolicy =
                container.ServiceClient.DefaultRequestOptions.RetryPolicy;

            return result;
        }

        /// <summary>
        /// Uploads a stream to a blob addressed by URI, without an instance. GetLeftPart(Path)
        /// drops any query string from the URI. Credentials come from the query of the account's
        /// shared access URI when the account uses shared access, and from the account name and key
        /// otherwise.
        /// </summary>
        public static void Put(IStorageAccount account, Uri absoluteUri, Stream stream)
        {
            if (account == null) throw new ArgumentNullException(nameof(account));
            if (absoluteUri == null) throw new ArgumentNullException(nameof(absoluteUri));
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            var ai = (StorageAccountInfo) account.AccountInfo;
            var blob = new CloudBlockBlob(
                new Uri(absoluteUri.GetLeftPart(UriPartial.Path)),
                ai.IsSharedAccess
                    ? new StorageCredentials(new Uri(ai.SharedAccessUri).Query)
                    : new StorageCredentials(ai.AccountName, ai.AccountKey));

            var context = BlobStorage.GetOperationContext();
            // Turns write buffering off when there is no proxy, or when the proxy resolves to the
            // request's own host (a direct connection). It turns buffering on only when requests
            // go through a different proxy host.
            context.SendingRequest += (_, e) =>
            {
                if (e.Request.Proxy == null)
                {
                    e.Request.AllowWriteStreamBuffering = false;
                    return;
                }

                var proxyUri = e.Request.Proxy.GetProxy(e.Request.RequestUri);

                if (proxyUri == null || string.Equals(proxyUri.Authority, e.Request.RequestUri.Authority,
                        StringComparison.InvariantCultureIgnoreCase))
                    e.Request.AllowWriteStreamBuffering = false;
                else
                    e.Request.AllowWriteStreamBuffering = true;
            };

            // Picks the secondary or primary endpoint from the account setting.
            // StoreBlobContentMD5 is false, so no MD5 is stored for the blob.
            blob.UploadFromStream(stream, null, new BlobRequestOptions
            {
                LocationMode = ai.UseSecondaryEndpoint ? LocationMode.SecondaryOnly : LocationMode.PrimaryOnly,
                StoreBlobContentMD5 = false
            }, context);
        }

        /// <summary>
        /// Downloads the blob at the URI into the stream. Credentials are chosen as in Put.
        /// ProgressAwareStream passes byte counts to the callback as data is written.
        /// </summary>
        public static void Get(IStorageAccount account, Uri absoluteUri, Stream stream, Func<long, bool> callback)
        {
            if (account == null) throw new ArgumentNullException(nameof(account));
            if (absoluteUri == null) throw new ArgumentNullException(nameof(absoluteUri));
            if (stream == null) throw new ArgumentNullException(nameof(stream));

            var ai = (StorageAccountInfo) account.AccountInfo;
            var blob = new CloudBlockBlob(
                new Uri(absoluteUri.GetLeftPart(UriPartial.Path)),
                ai.IsSharedAccess
                    ? new StorageCredentials(new Uri(ai.SharedAccessUri).Query)
                    : new StorageCredentials(ai.AccountName, ai.AccountKey));

            blob.DownloadToStream(new ProgressAwareStream(stream, callback), null, new BlobRequestOptions
            {
                LocationMode = ai.UseSecondaryEndpoint ? LocationMode.SecondaryOnly : LocationMode.PrimaryOnly
            }, BlobStorage.GetOperationContext());
        }

        /// <summary>
        /// Snapshots the base blob and describes the snapshot. Length is copied from this blob's
        /// Properties, not from the response. SnapshotTime and LastModified are read with .Value,
        /// so they must be set on the returned reference.
        /// </summary>
        public override async Task<BlobProperties> CreateSnapshotAsync()
        {
            var blob = (CloudBlockBlob) GetBlob();
            var result = await blob.CreateSnapshotAsync(null, null, null, BlobStorage.GetOperationContext());
            return new BlobProperties(result.Name)
            {
                BlobType = BlobType.BlockBlob,
                Length = Properties.Length,
                Snapshot = result.SnapshotTime.Value.UtcDateTime,
                CacheControl = result.Properties.CacheControl,
                ContentDisposition = result.Properties.ContentDisposition,
                ContentEncoding = result.Properties.ContentEncoding,
                ContentLanguage = result.Properties.ContentLanguage,
                ContentType = result.Properties.ContentType,
                ContentMD5 = result.Properties.ContentMD5,
                ETag = result.Properties.ETag,
                LastModifiedUtc = result.Properties.LastModified.Value.UtcDateTime
            };
        }

        public async Task<IEnumerable<Block>> GetBlockListAsync(DateTime? snapshot, BlockType blockListType)
        {
            // Any value outside the range from Committed to Uncommitted throws.
            if (blockListType < BlockType.Committed || blockListType > BlockType.Uncommitted)
                throw new ArgumentOutOfRangeException(nameof(blockListType));

            var blob = (CloudBlockBlob) GetBlob(snapshot);
            var blocks = await blob.DownloadBlockListAsync(blockListType, null, null, BlobStorage.GetOperationContext());

            return
                blocks.Select(
                    x => new Block {Name = x.Name, Size = x.Length, IsCommitted = x.Committed});
        }

        /// <summary>
        /// Single-request upload at index 0 with no block ID. Progress tracking with one slot is
        /// created only when a callback is given.
        /// </summary>
        public async Task PutAsync(Stream stream, Func<long, bool> callback)
        {
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            var context = callback == null ? null : new ParallelState(1, callback);
            await UploadBlockAsync(stream, 0, null, context);
        }

        /// <summary>
        /// openCallback is called once per block that needs uploading, so each parallel worker
        /// reads its own stream rather than sharing one position.
        /// </summary>
        private async Task PutLargeAsync(Func<Stream> openCallback, Func<long, bool> callback)
        {
            if (openCallback == null) throw new ArgumentNullException(nameof(openCallback));

            var length = Properties.Length;
            var blockSize = LargeBlockSize;
            var numBlocks = (int) Math.Ceiling((double) length/blockSize);
            // When the large block size would need more blocks than the service allows, the block
            // size is raised so the length fits in the allowed count, and the count is recomputed.
            if (numBlocks > MaxNumberOfBlocks)
            {
                // Worked case: with a length of 100, a block size of 1 and a maximum of 50 blocks,
                // the block size becomes 2 and the count becomes 50.
                blockSize = (int) Math.Ceiling((double) length/MaxNumberOfBlocks);
                numBlocks = (int) Math.Ceiling((double) length/blockSize);
            }

            // Each ID is stored at its block's index, so the committed list follows source order
            // whatever order the parallel uploads finish in.
            var blockIds = new string[numBlocks];
            var uncommittedBlocks = new List<Block>();
            try
            {
                // Uncommitted blocks left by an earlier attempt let a restarted upload skip work.
                // A 404 or 410 means there is nothing to reuse, so the upload starts empty; any
                // other storage error propagates.
                uncommittedBlocks.AddRange(await GetBlockListAsync(null, BlockType.Uncommitted));
            }
            catch (StorageException ex)
            {
                var result = ex.RequestInformation;
                if (result.HttpStatusCode != 410 && result.HttpStatusCode != 404) throw;
            }

            // The last-modified time goes into every block ID. Leftover blocks from an attempt
            // with a different timestamp therefore never match and are uploaded again.
            var lastModified = Properties.LastModifiedUtc;
            var context = callback == null ? null : new ParallelState(numBlocks, callback);

            await
                ParallelHelper.ForEachAsync(Enumerable.Range(0, numBlocks), TaskHelper.UploadDop, async idx =>
                {
                    // Offsets are computed from idx and blockSize, so each block starts
                    // idx*blockSize bytes into the source.
                    var fileOffset = idx*blockSize;
                    // Only the last block can be shorter. For example, a length of 10 with a block
                    // size of 4 gives blocks of 4, 4 and 2 at offsets 0, 4 and 8.
                    var currentLength = Math.Min(blockSize, length - fileOffset);

                    // The ID is 20 bytes: 4 for the int index, 8 for currentLength (a long after
                    // Math.Min) and 8 for the ticks. Every ID therefore encodes to the same Base64
                    // length, and the service requires equal-length block IDs within a blob.
                    var bytes = new byte[20];
                    BitConverter.GetBytes(idx).CopyTo(bytes, 0);
                    BitConverter.GetBytes(currentLength).CopyTo(bytes, 4);
                    BitConverter.GetBytes(lastModified.Ticks).CopyTo(bytes, 12);

                    var blockId = Convert.ToBase64String(bytes);
                    blockIds[idx] = blockId;

                    // A matching uncommitted block is not uploaded again, but its full length is
                    // still reported as progress. A true result from SetProgress aborts the whole
                    // loop with OperationCanceledException.
                    if (uncommittedBlocks.Any(item => string.Equals(item.Name, blockId, StringComparison.Ordinal)))
                    {
                        if (context != null && context.SetProgress(idx, currentLength))
                            throw new OperationCanceledException();
                        return;
                    }

                    // PartialReadStream limits the read to this block's byte range of the freshly
                    // opened source.
                    using (var stream = openCallback())
                        await UploadBlockAsync(new PartialReadStream(stream, fileOffset, currentLength, false), idx, blockId, context);
                }, CancellationToken.None);

            // The content headers are set on the reference before the commit, so the committed
            // blob carries them.
            var blob = (CloudBlockBlob) GetBlob();

            if (!string.IsNullOrEmpty(Properties.ContentType))
                blob.Properties.ContentType = Properties.ContentType;

            if (!string.IsNullOrEmpty(Properties.ContentEncoding))
                blob.Properties.ContentEncoding = Properties.ContentEncoding;

            if (!string.IsNullOrEmpty(Properties.ContentLanguage))
                blob.Properties.ContentLanguage = Properties.ContentLanguage;

            if (!string.IsNullOrEmpty(Properties.CacheControl))
                blob.Properties.CacheControl = Properties.CacheControl;

            if (!string.IsNullOrEmpty(Properties.ContentDisposition))
                blob.Properties.ContentDisposition = Properties.ContentDisposition;

            // Committing the ID list turns the uploaded blocks into the blob's content, in array
            // order.
            await blob.PutBlockListAsync(blockIds, null, null, BlobStorage.GetOperationContext());

            Properties.ETag = blob.Properties.ETag;
            Properties.ContentMD5 = blob.Properties.ContentMD5;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            Properties.LeaseStatus = LeaseStatus.Unlocked;
            Properties.LeaseState = LeaseState.Available;
            Properties.IsServerEncrypted = blob.Properties.IsServerEncrypted;
        }

        /// <summary>
        /// An empty or null blockId means the whole stream is uploaded as the blob, with the
        /// content headers. Otherwise the stream is sent as one uncommitted block under that ID.
        /// </summary>
        private async Task UploadBlockAsync(Stream stream, int index, string blockId, ParallelState context)
        {
            var blob = (CloudBlockBlob) GetBlob();

            if (string.IsNullOrEmpty(blockId))
            {
                if (!string.IsNullOrEmpty(Properties.ContentType))
                    blob.Properties.ContentType = Properties.ContentType;

                if (!string.IsNullOrEmpty(Properties.ContentEncoding))
                    blob.Properties.ContentEncoding = Properties.ContentEncoding;

                if (!string.IsNullOrEmpty(Properties.ContentLanguage))
                    blob.Properties.ContentLanguage = Properties.ContentLanguage;

                if (!string.IsNullOrEmpty(Properties.CacheControl))
                    blob.Properties.CacheControl = Properties.CacheControl;

                if (!string.IsNullOrEmpty(Properties.ContentDisposition))
                    blob.Properties.ContentDisposition = Properties.ContentDisposition;
            }

            // BufferStream.Get reads the source. The position is restored afterwards even if it
            // throws, so a caller can read the stream again.
            var originalPosition = stream.Position;
            BufferStream buffers;
            try
            {
                buffers = BufferStream.Get(stream);
            }
            finally
            {
                stream.Position = originalPosition;
            }

            var ctx = BlobStorage.GetOperationContext();
            ctx.SendingRequest += (_, e) =>
            {
                // Adds a Content-MD5 header computed from the buffered content to any request that
                // lacks one. Proxy buffering is then set as in Put.
                if (string.IsNullOrEmpty(e.Request.Headers["Content-MD5"]))
                    e.Request.Headers["Content-MD5"] = Convert.ToBase64String(buffers.ContentHash);

                if (e.Request.Proxy == null)
                {
                    e.Request.AllowWriteStreamBuffering = false;
                    return;
                }

                var proxyUri = e.Request.Proxy.GetProxy(e.Request.RequestUri);

                if (proxyUri == null || string.Equals(proxyUri.Authority, e.Request.RequestUri.Authority,
                        StringComparison.InvariantCultureIgnoreCase))
                    e.Request.AllowWriteStreamBuffering = false;
                else
                    e.Request.AllowWriteStreamBuffering = true;
            };

            // Upload progress is reported under this block's index. With no context the lambda
            // returns false, so nothing is cancelled.
            using (var wrapper = new ProgressAwareStream(buffers,
                bytesRead => context != null && context.SetProgress(index, bytesRead)))
            {
                if (string.IsNullOrEmpty(blockId))
                {
                    await blob.UploadFromStreamAsync(wrapper, null,
                        new BlobRequestOptions {StoreBlobContentMD5 = false}, ctx);
                }
                else
                {
                    // The block's MD5 is passed explicitly, so the service can check the block
                    // against the buffered hash.
                    await blob.PutBlockAsync(blockId, wrapper, Convert.ToBase64String(buffers.ContentHash), null,
                        new BlobRequestOptions {StoreBlobContentMD5 = false}, ctx);
                }
            }

            // Only whole-blob uploads update Properties here. For block uploads, PutLargeAsync
            // updates Properties after the commit.
            if (string.IsNullOrEmpty(blockId))
            {
                Properties.ETag = blob.Properties.ETag;
                Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
                Properties.LeaseStatus = LeaseStatus.Unlocked;
                Properties.LeaseState = LeaseState.Available;
                Properties.IsServerEncrypted = blob.Properties.IsServerEncrypted;
            }
        }

        public override async Task PutAsync(string path, long length, bool failIfExists, Func<long, bool> callback)
        {
            // Length must be set first, because PutLargeAsync reads Properties.Length to size and
            // count the blocks.
            Properties.Length = length;

            // The existence check runs only when failIfExists is true, and it happens before any
            // upload.
            if (failIfExists && await ((CloudBlockBlob) GetBlob()).ExistsAsync())
                throw new IOException("The blob already exists.");

            // A length exactly equal to LargeBlockSize still takes the single-request path; only
            // larger files are split into blocks.
            if (length > LargeBlockSize)
            {
                // FileShare.ReadWrite lets the file be opened even while other handles have it
                // open for writing.
                await PutLargeAsync(() => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), callback);
            }
            else
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    await PutAsync(stream, callback);
            }
        }

        public override Task PutAsync(Stream stream)
        {
            // Length comes from stream.Length, so the stream must support Length; no progress
            // callback is used.
            Properties.Length = stream.Length;
            return PutAsync(stream, null);
        }
    }
}
