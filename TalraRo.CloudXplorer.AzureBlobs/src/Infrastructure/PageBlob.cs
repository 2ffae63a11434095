/*
 * Represents a page blob in a storage container and writes data to it in 512-byte pages through
 * the storage client library. Uploads start in the public PutAsync overloads or PutVhdAsync, which
 * first fix Properties.Length at a page-rounded size. They then create or reconcile the remote
 * blob and pass a stream factory to the chunked uploader. In the uploader, a background task fills
 * a bounded queue from GetBlobChunksAsync while several workers each open their own stream, read
 * one chunk and write it as pages. Calls that change the blob copy the returned ETag and
 * last-modified time back into Properties, and parallel writers do this under a lock.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Vhd;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;

namespace TalraRo.CloudXplorer.AzureBlobs.Infrastructure
{
    /// <summary>
    /// The protected constructor below restores serialized state through the base class.
    /// </summary>
    [Serializable]
    public class PageBlob : Blob
    {
        /// <summary>
        /// Page granularity passed to BufferStream.Get during uploads; the other methods here use
        /// the literal 512 for the same unit.
        /// </summary>
        public const int PageSize = 512;

        #region Public constructors

        internal PageBlob(Container container, BlobProperties properties)
            : this(container, null, properties)
        {
        }

        internal PageBlob(Container container, Folder parent, BlobProperties properties)
            : base(container, parent, properties)
        {
        }

        #endregion

        #region Protected constructor for deserialization

        /// <inheritdoc />
        protected PageBlob(SerializationInfo info, StreamingContext context)
            : base(info, context){}

        #endregion

        #region Common methods

        /// <inheritdoc />
        protected override ICloudBlob GetBlob(DateTime? snapshot = null)
        {
            // Snapshot times are converted to UTC before becoming the snapshot parameter; null
            // addresses the base blob.
            DateTimeOffset? snapshotTime = !snapshot.HasValue ? (DateTimeOffset?)null : snapshot.Value.ToUniversalTime();
            var container = Container.GetContainer(Container.Account, Container.Name);
            CloudPageBlob blob;
            // Either slash separates segments, so a name such as "a/b/c.vhd" walks directory "a",
            // then "b", and references blob "c.vhd".
            var split = Properties.Name.Split(new []{'/', '\\'});
            if (split.Length > 1)
            {
                var directory = container.GetDirectoryReference(split[0]);
                for (int i = 1; i < split.Length - 1; i++)
                    directory = directory.GetDirectoryReference(split[i]);
                blob = directory.GetPageBlobReference(split[split.Length - 1], snapshotTime);
            }
            else
            {
                blob = container.GetPageBlobReference(split[0], snapshotTime);
            }
            
            // The new reference takes the container client's location mode and retry policy, so
            // its requests follow the same read location and retry behaviour as the container's.
            blob.ServiceClient.DefaultRequestOptions.LocationMode = container.ServiceClient.DefaultRequestOptions.LocationMode;
            blob.ServiceClient.DefaultRequestOptions.RetryPolicy = container.ServiceClient.DefaultRequestOptions.RetryPolicy;

            return blob;
        }

        /// <inheritdoc />
        public override async Task<BlobProperties> CreateSnapshotAsync()
        {
            var snapshot = await ((CloudPageBlob)GetBlob()).CreateSnapshotAsync(null,
                null, null, BlobStorage.GetOperationContext());
            // Length comes from this blob's cached Properties rather than the snapshot response;
            // the other values are read from the snapshot reference after the call.
            return new BlobProperties(snapshot.Name)
            {
                BlobType = BlobType.PageBlob,
                Length = Properties.Length,
                Snapshot = snapshot.SnapshotTime.Value.UtcDateTime,
                CacheControl = snapshot.Properties.CacheControl,
                ContentDisposition = snapshot.Properties.ContentDisposition,
                ContentEncoding = snapshot.Properties.ContentEncoding,
                ContentLanguage = snapshot.Properties.ContentLanguage,
                ContentType = snapshot.Properties.ContentType,
                ContentMD5 = snapshot.Properties.ContentMD5,
                ETag = snapshot.Properties.ETag,
                LastModifiedUtc = snapshot.Properties.LastModified.Value.UtcDateTime
            };
        }

        #endregion

        #region Uploads

        /// <summary>
        /// Expects Properties.Length to already hold the page-rounded target size, as the public
        /// overloads set it. A 409 from creation means the blob exists, so it is resized to that
        /// size and, unless resuming, zeroed so old pages can't remain. Any other storage error
        /// propagates.
        /// </summary>
        private async Task PutAsync(Func<Stream> openCallback, bool resume, Func<long, bool> callback)
        {
            // The local keeps the requested size for the comparison and for the final upload.
            long length = Properties.Length;
            try
            {
                await CreateAsync(length);
            }
            catch (StorageException e)
            {
                if (e.RequestInformation.HttpStatusCode != 409)
                    throw;
                // Length holds the requested size, so the stored properties are fetched before the
                // sizes are compared.
                await GetPropertiesAsync();
                if (Properties.Length != length)
                    await ResizeAsync(length);
                if (!resume)
                    await ClearAsync(0, length);
            }

            await PutAsync(openCallback, length, resume, callback);
        }

        /// <summary>
        /// Splits the upload into inclusive byte ranges of at most blockSize. With resume, the
        /// ranges the service reports as written shape the list; if fetching them throws a
        /// StorageException, the list covers the whole blob from offset 0.
        /// </summary>
        private async Task<IEnumerable<PageRange>> GetBlobChunksAsync(long length, long blockSize, bool resume)
        {
            long offset = 0;
            var result = new List<PageRange>();
            var ranges = new List<PageRange>(1024);

            if (resume)
            {
                try
                {
                    // Sorting by Start matters because GetRangesSegmentedAsync returns ranges in
                    // completion order, and the loop below only moves offset forward.
                    ranges.AddRange((await GetRangesAsync(null)).OrderBy(x => x.Start));
                }
                catch (StorageException)
                {
                    // The blob may not have been saved yet.
                }
                
            }

            // When written ranges exist, the loop after this branch continues from the end of the
            // last one up to length. A range that starts at or before offset only moves offset past its end.
            if (ranges.Count > 0)
            {
                foreach (var range in ranges)
                {
                    if (offset < range.Start)
                    {
                        while (offset < range.End)
                        {
                            long count = Math.Min(blockSize, range.End + 1 - offset);

                            result.Add(new PageRange
                            {
                                Start = offset,
                                End = offset + count - 1
                            });

                            offset += count;
                        }
                    }
                    else
                    {
                        offset = range.End + 1;
                    }
                }
            }
            
            // Example with no written ranges: length 10000 and blockSize 4096 give [0,4095],
            // [4096,8191] and [8192,9999]. A length of zero gives an empty list.
            while (offset < length)
            {
                long count = Math.Min(blockSize, length - offset);

                result.Add(new PageRange
                {
                    Start = offset, 
                    End = offset + count - 1
                });

                offset += count;
            }

            return result;
        }

        /// <summary>
        /// Producer–consumer upload of the first length bytes. Progress is tracked only when
        /// callback is non-null.
        /// </summary>
        private async Task PutAsync(Func<Stream> openCallback, long length, bool resume, Func<long, bool> callback)
        {
            var context = callback == null ? null : new ParallelState(0, callback);
            int dop = TaskHelper.UploadDop;
            // Capacity dop makes the producer block once dop ranges are waiting, so chunks are
            // listed only as fast as workers take them.
            var queue = new BlockingCollection<PageRange>(dop);
            // The producer isn't awaited here. CompleteAdding in finally lets the workers stop
            // even if listing chunks throws.
            TaskHelper.Forget(Task.Run(async () =>
            {
                try
                {
                    var blocks = await GetBlobChunksAsync(length, LargeBlockSize, resume);
                    foreach (var block in blocks)
                        queue.Add(block);
                }
                finally
                {
                    queue.CompleteAdding();
                }
            }));

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, dop), dop, async idx =>
            {
                while (true)
                {
                    PageRange range;
                    try
                    {
                        // Take throws InvalidOperationException once adding is complete and the
                        // queue is empty; that is each worker's exit.
                        range = queue.Take();
                    }
                    catch (InvalidOperationException)
                    {
                        break;
                    }

                    if (context != null)
                        idx = context.AddChunk();
                    // Each chunk opens its own stream, so the factory must return a new readable
                    // stream per call. PartialReadStream limits reading to range.Start through
                    // range.End.
                    using (var stream = openCallback())
                    {
                        var stm = new PartialReadStream(stream, range.Start, range.End - range.Start + 1, false);

                        long bytesProcessed;
                        long bytesSoFar = 0;
                        while (true)
                        {
                            // Reads the chunk's next run of page buffers. bytesProcessed places
                            // them within the chunk, so the write lands at range.Start +
                            // bytesProcessed. An empty result ends the chunk.
                            var buffers = BufferStream.Get(stm, true, PageSize, out bytesProcessed);
                            if (buffers.IsEmpty)
                                break;

                            var blob = (CloudPageBlob) GetBlob();
                            // Progress passed to SetProgress is the chunk's bytes already written
                            // plus bytes read from the current buffers; without a context the
                            // delegate returns false.
                            using (var wrapper = new ProgressAwareStream(buffers, bytesRead => { return context != null && context.SetProgress(idx, bytesSoFar + bytesRead); }))
                            {
                                OperationContext opContext = BlobStorage.GetOperationContext();
                                // Write-stream buffering is turned off unless the request goes
                                // through a proxy whose authority differs from the target URI's.
                                opContext.SendingRequest += (_, e) =>
                                {
                                    if (e.Request.Proxy != null)
                                    {
                                        var proxy = e.Request.Proxy.GetProxy(e.Request.RequestUri);
                                        if (proxy == null ||
                                            string.Equals(proxy.Authority, e.Request.RequestUri.Authority,
                                                StringComparison.InvariantCultureIgnoreCase))
                                            e.Request.AllowWriteStreamBuffering = false;
                                        else
                                            e.Request.AllowWriteStreamBuffering = true;
                                    }
                                    else
                                        e.Request.AllowWriteStreamBuffering = false;
                                };

                                // The buffers' content hash is sent Base64-encoded as the MD5 of
                                // this write.
                                await blob.WritePagesAsync(wrapper, range.Start + bytesProcessed,
                                    Convert.ToBase64String(buffers.ContentHash), null, null, opContext);
                            
                                // Workers finish out of order. Comparing LastModified keeps the
                                // ETag of the newest response, so a slower, earlier write can't
                                // overwrite it, and the lock serializes the check and update.
                                lock (Properties)
                                {
                                    if (Properties.LastModifiedUtc < blob.Properties.LastModified.Value.UtcDateTime)
                                    {
                                        Properties.ETag = blob.Properties.ETag;
                                        Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
                                    }
                                }
                            }

                            // Advances past the buffers just written so the next progress report
                            // starts from there.
                            bytesSoFar += buffers.Length;
                        }
                    }
                }
            });

            // Sets only the local lease fields after every worker has finished; no service call is
            // made.
            Properties.LeaseStatus = LeaseStatus.Unlocked;
            Properties.LeaseState = LeaseState.Available;

        }

        #endregion

        #region Page operations

        /// <summary>
        /// Returns the written ranges of the blob or of the given snapshot as inclusive offsets.
        /// Blobs of 10 GiB (10,737,418,240 bytes) or more use the segmented query; smaller ones use
        /// one call over the whole blob.
        /// </summary>
        public async Task<List<PageRange>> GetRangesAsync(DateTime? snapshot)
        {
            if (Properties.Length >= 10L * 1024 * 1024 * 1024)
                return await GetRangesSegmentedAsync(snapshot);

            var result = new List<PageRange>();
            result.AddRange((await ((CloudPageBlob)GetBlob(snapshot)).GetPageRangesAsync(null, null, null, null,
                BlobStorage.GetOperationContext())).Select(x => new PageRange
            {
                Start = x.StartOffset,
                End = x.EndOffset
            }));
            return result;
        }

        private async Task<List<PageRange>> GetRangesSegmentedAsync(DateTime? snapshot)
        {
            long size = Properties.Length;
            var ranges = new List<PageRange>();
            await ParallelHelper.ForEachAsync(Enumerable.Range(0, 10), TaskHelper.UploadDop, async idx =>
            {
                // Example: size 10,737,418,245 gives nine slices of 1,073,741,824 bytes at offsets
                // 0 to 9,663,676,416. The tenth slice takes the remainder, 1,073,741,829 bytes.
                long offset = idx * (size / 10);
                long length = idx < 9 ? (size / 10) : size - offset;
                var list =
                    (await ((CloudPageBlob) GetBlob(snapshot)).GetPageRangesAsync(offset, length, null, null,
                        BlobStorage.GetOperationContext())).Select(
                            x => new PageRange {Start = x.StartOffset, End = x.EndOffset}).ToList();

                // Slices complete concurrently, so appends are locked and the combined list comes
                // back unsorted.
                lock (ranges)
                    ranges.AddRange(list);
            });
            return ranges;
        }

        /// <summary>
        /// Rejects negative arguments before any service call. ETag and last-modified are refreshed
        /// from the reference after the clear.
        /// </summary>
        public async Task ClearAsync(long offset, long length)
        {
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");
            if (length < 0)
                throw new ArgumentOutOfRangeException("length");

            var blob = (CloudPageBlob) GetBlob();
            await blob.ClearPagesAsync(offset, length, null, null, BlobStorage.GetOperationContext());
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
        }

        /// <summary>
        /// Writes the stream at a byte offset with transactional and stored MD5 enabled, using the
        /// same proxy buffering rule as the uploader.
        /// </summary>
        public async Task PutPagesAsync(Stream stream, long offset)
        {
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (offset < 0)
                throw new ArgumentOutOfRangeException("offset");

            OperationContext context = BlobStorage.GetOperationContext();
            context.SendingRequest += (_, e) =>
            {
                if (e.Request.Proxy != null)
                {
                    var proxy = e.Request.Proxy.GetProxy(e.Request.RequestUri);
                    if (proxy == null ||
                        string.Equals(proxy.Authority, e.Request.RequestUri.Authority,
                            StringComparison.InvariantCultureIgnoreCase))
                        e.Request.AllowWriteStreamBuffering = false;
                    else
                        e.Request.AllowWriteStreamBuffering = true;
                }
                else
                    e.Request.AllowWriteStreamBuffering = false;
            };

            var blob = (CloudPageBlob) GetBlob();
            await blob.WritePagesAsync(stream, offset, null, null, new BlobRequestOptions{UseTransactionalMD5 = true,StoreBlobContentMD5 = true}, context);
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
        }

        public Task PutPageAsync(long page, byte[] buffer)
        {
            if (page < 0)
                throw new ArgumentOutOfRangeException("page");
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            // Converts the page index to a byte offset: page 3 writes at 1536. The buffer's length
            // isn't checked here.
            return PutPagesAsync(new MemoryStream(buffer), page*512);
        }

        public Task ClearPageAsync(long page)
        {
            if (page < 0)
                throw new ArgumentOutOfRangeException("page");
            // Clears exactly one page; page 3 clears bytes 1536 to 2047.
            return ClearAsync(page*512, 512);
        }

        /// <summary>
        /// The requested size is rounded up to whole pages.
        /// </summary>
        public async Task CreateAsync(long length, bool failIfExists = true)
        {
            if (length <= 0)
                throw new ArgumentOutOfRangeException("length");

            // Example: 1000 gives (1 + 1) * 512 = 1024, while 1024 stays 1024.
            long maxSize = (length/512 + (length%512 == 0 ? 0 : 1))*512;
            try
            {
                var blob = (CloudPageBlob) GetBlob();
                AccessCondition condition = null;
                if (failIfExists)
                    condition = new AccessCondition {IfNoneMatchETag = "*"};
                await blob.CreateAsync(maxSize, condition, null, BlobStorage.GetOperationContext());
                Properties.Length = maxSize;
                Properties.ETag = blob.Properties.ETag;
                Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
            }
            catch (StorageException e)
            {
                // With failIfExists, a 412 is swallowed and Properties stay unchanged; they are
                // updated only after a successful create.
                if (!failIfExists || e.RequestInformation.HttpStatusCode != 412)
                    throw;
            }
        }

        public async Task ResizeAsync(long length)
        {
            // Must be a positive multiple of 512; anything else throws before any service call.
            if (length <= 0 || length%512 != 0)
                throw new ArgumentOutOfRangeException("length");

            var blob = (CloudPageBlob) GetBlob();
            await blob.ResizeAsync(length, null, null, BlobStorage.GetOperationContext());
            Properties.Length = length;
            Properties.ETag = blob.Properties.ETag;
            Properties.LastModifiedUtc = blob.Properties.LastModified.Value.UtcDateTime;
        }

        #endregion

        #region Operations

        public override Task PutAsync(string path, long length, bool failIfExists, Func<long, bool> callback)
        {
            Properties.Length = (length/512 + (length%512 == 0 ? 0 : 1))*512;

            // Each chunk reopens the file, with sharing that lets other handles read, write or
            // delete it.
            return PutAsync(() => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete), failIfExists, callback);
        }

        public override Task PutAsync(Stream stream)
        {
            // Size comes from stream.Length, rounded up to whole pages. The upload runs without
            // resume or progress, and every chunk's PartialReadStream wraps this same stream.
            Properties.Length = (stream.Length/512 + (stream.Length%512 == 0 ? 0 : 1))*512;

            return PutAsync(() => new PartialReadStream(stream, 0, stream.Length), false, null);
        }

        /// <summary>
        /// Uploads a VHD as a fixed-format page blob: data pages followed by one footer page.
        /// Nothing happens when VhdFile.Open returns null.
        /// </summary>
        public async Task PutVhdAsync(string path, bool resume, Func<long, bool> callback)
        {
            var vhd = VhdFile.Open(path);
            if (vhd != null)
            {
                try
                {
                    // Example: MaxSize 1,073,741,824 gives a blob of 1,073,742,336 bytes with the
                    // footer at page 2,097,152. Fixed disks reuse their own footer; other types
                    // get a new fixed footer of MaxSize.
                    await CreateAsync(vhd.MaxSize + 512);
                    await PutPageAsync(vhd.MaxSize/512, (vhd.DiskType == DiskType.Fixed
                        ? vhd.Footer
                        : new VhdFooter(vhd.MaxSize, DiskType.Fixed)).ToByteArray());
                }
                catch (StorageException e)
                {
                    if (e.RequestInformation.HttpStatusCode != 409)
                        throw;

                    // A negative Length is taken as unknown, so the stored properties are fetched
                    // before sizes are compared.
                    if (Properties.Length < 0)
                        await GetPropertiesAsync();

                    if (Properties.Length != vhd.MaxSize + 512)
                    {
                        // On a size mismatch, the old last page is cleared before resizing, and
                        // then the footer is written at the new last page.
                        await ClearPageAsync(Properties.Length/512 - 1);
                        await ResizeAsync(vhd.MaxSize + 512);
                        await PutPageAsync(vhd.MaxSize/512, (vhd.DiskType == DiskType.Fixed
                            ? vhd.Footer
                            : new VhdFooter(vhd.MaxSize, DiskType.Fixed)).ToByteArray());
                    }
                    // Without resume only the data area is zeroed; the footer page is kept.
                    if (!resume)
                        await ClearAsync(0, vhd.MaxSize);
                }

                try
                {
                    // Each chunk reopens the file through VhdFile.Open, so workers read
                    // independent streams. The first handle is closed in finally whether the
                    // upload succeeds or fails.
                    await PutAsync(() => VhdFile.Open(path).GetStream(), vhd.MaxSize, resume, callback);
                }
                finally
                {
                    vhd.Close();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// End is inclusive: one page at offset 0 is Start 0, End 511.
    /// </summary>
    public class PageRange
    {
        public long Start { get; set; }
        public long End { get; set; }
    }
}
