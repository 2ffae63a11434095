/*
 * Downloads and uploads block blobs over HTTP. Blobs stored gzip-encoded are downloaded through a
 * decompressor. Other blobs are downloaded by the base class, or split into 1 MiB ranges that are
 * fetched in parallel, skipping ranges already recorded in a partial-download state. Uploads over
 * 1 MiB are cut into blocks, uploaded in parallel and then committed with a block list; smaller
 * uploads go in one request. _ParallelState is shared by the parallel workers to sum per-chunk
 * byte counts into one progress callback, and a true return from that callback cancels the
 * transfer.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Holds per-chunk byte counts for one parallel transfer and passes their total to a progress
    /// callback, letting only one thread at a time run the callback.
    /// </summary>
    class _ParallelState
    {
        /// <summary>
        /// Reporting gate: 0 when no thread is inside the callback, 1 while one is.
        /// </summary>
        private int m_reportProgressState;
        public ConcurrentDictionary<int, long> ProgressState { get; private set; }
        public Func<long, bool> ProgressCallback { get; private set; }

        public _ParallelState(int noOfChunks, Func<long, bool> progressCallback)
        {
            // Seeds a zero entry for every chunk index from 0 to noOfChunks-1, so the total starts
            // at 0 and every chunk is included in the sum.
            ProgressState = new ConcurrentDictionary<int, long>(
                Enumerable.Range(0, noOfChunks).Select(x => new KeyValuePair<int, long>(x, 0)));
            ProgressCallback = progressCallback;
        }

        public bool SetProgress(int index, long bytesCopied)
        {
            // Overwrites rather than adds, so the stored value is the bytes done within that
            // chunk; callers pass the chunk's running count, or its full size when the chunk is
            // skipped.
            ProgressState[index] = bytesCopied;
            return TryReportProgress();
        }

        public bool TryReportProgress()
        {
            // Only the thread that flips the gate from 0 to 1 sums and reports. A thread that
            // finds another one reporting returns false at once, and its update appears in the
            // next report instead.
            if (Interlocked.CompareExchange(ref m_reportProgressState, 1, 0) == 0)
            {
                try
                {
                    long totalBytesCopied = 0;
                    foreach (var kvp in ProgressState)
                    {
                        totalBytesCopied += kvp.Value;
                    }
                    // The callback's result is passed up unchanged; callers treat true as a
                    // request to cancel.
                    var retVal = ProgressCallback.Invoke(totalBytesCopied);
                    return retVal;
                }
                finally
                {
                    // Reopened in finally so that an exception thrown by the callback does not
                    // leave the gate shut and block every later report.
                    Interlocked.Exchange(ref m_reportProgressState, 0);
                }
            }

            return false;
        }
    }

    /// <summary>
    /// A <see cref="BlockBlob"/> represents a block blob.
    /// </summary>
    [Serializable]
    public class BlockBlob : Blob
    {
        #region Internal Supporting Classes and Methods
        internal BlockBlob(Container container, BlobProperties properties)
            : this(container, null, properties) { }

        internal BlockBlob(Container container, BlobDirectory parent, BlobProperties properties)
            : base(container, parent, properties) {}
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of <see cref="BlobService.BlockBlob"/> class.
        /// </summary>
        /// <param name="info">The instance of <see cref="SerializationInfo"/>.</param>
        /// <param name="context">The instance of <see cref="StreamingContext"/>.</param>
        protected BlockBlob(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the blob.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        /// <param name="snapshot">An <see cref="Nullable&lt;DateTime&gt;"/> object.</param>
        /// <param name="progressCallback">The progress callback.</param>
        public override void Get(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // Blobs whose Content-Encoding is gzip, compared case-insensitively, are returned
            // decompressed; all other blobs are returned as stored.
            if ("gzip".Equals(Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
            {
                GetCompressed(stream, snapshot, progressCallback);
                return;
            }

            base.Get(stream, snapshot, progressCallback);
        }

        void GetCompressed(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            var contentLength = Properties.Length;
            // Remembered so that each retry can rewind a seekable target to where this download
            // began; a non-seekable stream cannot be rewound.
            var originalPosition = stream.CanSeek ? stream.Position : 0;

            RetryPolicy.Invoke(() =>
                {
                    // Runs at the start of every attempt: if an earlier attempt wrote part of the
                    // output and then failed, the position is moved back so the retry overwrites
                    // that output instead of appending to it.
                    if (stream.CanSeek && stream.Position != originalPosition)
                    {
                        stream.Position = originalPosition; // reset stream, if original implementation failed without reporting error, but did advance stream
                    }

                    // Compressed bytes are read by _ContinuousReadStream and decompressed by
                    // GZipStream while they are copied into the target, so the whole blob is never
                    // held in memory. The progress callback goes to the reader, not to the copy.
                    using (var decompStream = new _ContinuousReadStream(
                           this.MakeRequestUri(), this.Credentials, snapshot, contentLength, progressCallback))
                    {
                        using (var gz = new GZipStream(decompStream, CompressionMode.Decompress))
                        {
                            try
                            {
                                StreamHelper.CopyStream(gz, stream);
                            }
                            catch (System.Exception)
                            {
                                // Marks the reader aborted before the using blocks dispose it,
                                // then rethrows so RetryPolicy sees the failure.
                                decompStream.SetAborted();
                                throw;
                            }
                        }
                    }
                });
        }

        /// <summary>
        /// Each 1 MiB range is fetched by DownloadData under RetryPolicy. Finished ranges are
        /// recorded in partialDownloadState, so HasIndex can skip them.
        /// </summary>
        protected override void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            var contentLength = Properties.Length;
            var originalPosition = stream.CanSeek ? stream.Position : 0;

            // Ceiling division by 1 MiB. For example, 2,500,000 bytes gives 2 full chunks plus 1
            // for the remainder, so 3 chunks. A zero-length blob gives 0 chunks, and Parallel.For
            // then does nothing.
            var noOfChunks = contentLength / 1048576L + (contentLength % 1048576L == 0 ? 0 : 1);
            // Workers take chunk indexes from this queue instead of using the loop variable; with
            // one dequeue per iteration and matching counts, each index is handled once.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)noOfChunks));
            try
            {
                var requestETag = Properties.ETag;

                // The ETag captured here, before any range is requested, is also passed to every
                // DownloadData call.
                using (var partialDownloadState = _PartialDownloadState.Create(stream, requestETag))
                {
                    var context = progressCallback == null
                        ? null
                        : new _ParallelState((int)noOfChunks, progressCallback);

                    // Worker count is the processor count times the download preference, for
                    // example 8 × 2 = 16, or 1 when multithreaded downloads are turned off.
                    var options = new ParallelOptions
                    {
                        MaxDegreeOfParallelism = IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForDownloads
                            ? Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismDownloads
                            : 1
                    };

                    Parallel.For(0, (int)noOfChunks, options, (x, state) =>
                        {
                            int index;
                            if (queue.TryDequeue(out index))
                            {
                                var offset = index * 1048576L;
                                // The last chunk is shorter. In the 2,500,000-byte example, index
                                // 2 has offset 2,097,152 and 402,848 bytes.
                                var bytes = Math.Min(1048576L, contentLength - offset);

                                // A chunk that is already recorded is not fetched again, but its
                                // full size still counts toward progress. If the callback then
                                // asks to cancel, the loop is stopped and the cancel exception is
                                // thrown.
                                if (partialDownloadState.HasIndex(index))
                                {
                                    if (context != null && context.SetProgress(index, bytes))
                                    {
                                        state.Stop();
                                        ThrowCancelled();
                                    }
                                    return;
                                }

                                RetryPolicy.Invoke(() => DownloadData(
                                                              stream, snapshot, offset, bytes,
                                                              requestETag, state, context, index));

                                // Recorded only after DownloadData returns without throwing, so a
                                // failed chunk is not marked as present.
                                partialDownloadState.WriteIndex(index);
                            }
                        });
                    // Reached only when every iteration finished without an exception.
                    partialDownloadState.Complete();
                }
            }
            catch (AggregateException ae)
            {
                // Parallel.For wraps worker failures in AggregateException. The first inner
                // exception, such as the cancel exception, is rethrown on its own, so callers
                // catch the underlying exception type.
                if (ae.InnerExceptions.Count > 0 || ae.InnerException != null)
                {
                    throw (ae.InnerExceptions.FirstOrDefault() ?? ae.InnerException);
                }
                throw;
            }
        }

        /// <summary>
        /// Uploads the whole stream, from 0 for stream.Length bytes, in one UploadData call with no
        /// block ID. The call runs inside a single-iteration Parallel.For with the same retry and
        /// AggregateException handling as the block path.
        /// </summary>
        void PutBlobImpl(Stream stream, Func<long, bool> progressCallback)
        {
            var context = progressCallback == null
                ? null
                : new _ParallelState(1, progressCallback);

            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForUploads
                    ? Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismUploads
                    : 1
            };

            try
            {
                Parallel.For(0, 1, options, (index, state) =>
                    RetryPolicy.Invoke(() => UploadData(stream, 0, stream.Length, null, state, context, index)));
            }
            catch (AggregateException ae)
            {
                if (ae.InnerExceptions.Count > 0 || ae.InnerException != null)
                {
                    throw (ae.InnerExceptions.FirstOrDefault() ?? ae.InnerException);
                }
                throw;
            }
        }

        /// <summary>
        /// Blocks already in the server's uncommitted list are skipped, and the rest are uploaded
        /// in parallel and then committed in index order with a block list. Each block opens its
        /// own stream through openStreamCallback and hands it to closeStreamCallback afterwards, so
        /// concurrent blocks never share a stream position.
        /// </summary>
        void PutLargeBlobImpl(Func<Stream> openStreamCallback, Action<Stream> closeStreamCallback, Func<long, bool> progressCallback)
        {
            // Blobs under 1 GiB use 1 MiB blocks and larger ones use 4 MiB blocks; for example, a
            // 5 GiB file gives 1,280 blocks of 4 MiB.
            var blockSize = Properties.Length < 1073741824L
                ? 1048576L
                : 4194304L;

            var noOfBlocks = (int)Math.Ceiling((double)Properties.Length / blockSize);
            var blockIds = new string[noOfBlocks];
            var uncommittedBlocks = new List<ListBlockItem>();
            try
            {
                // A missing blob or container only means that no uncommitted blocks exist, so
                // every block is uploaded; any other error is rethrown.
                uncommittedBlocks.AddRange(GetUncommittedBlockList());
            }
            catch (AzureClientException ce)
            {
                if (ce.GetErrorCode() != AzureErrorCode.ResourceNotFound &&
                    ce.GetErrorCode() != AzureErrorCode.BlobNotFound)
                {
                    throw;
                }
            }
            var lastModified = Properties.LastModifiedUtc;
            var context = progressCallback == null ? null : new _ParallelState(noOfBlocks, progressCallback);

            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = IoC.Resolve<IPreferenceManager>().Preferences.UseMultipleThreadsForUploads
                    ? Environment.ProcessorCount * IoC.Resolve<IPreferenceManager>().Preferences.DegreeOfParallelismUploads
                    : 1
            };

            try
            {
                Parallel.For(0, noOfBlocks, options, (index, state) =>
                {
                    var blockOffset = index * blockSize;
                    var blockLength = Math.Min(blockSize, Properties.Length - blockOffset);
                    // The block ID is 4 bytes of index followed by 8 bytes of LastModifiedUtc
                    // ticks, Base64-encoded to 16 characters. Every ID therefore has the same
                    // length, and it matches an uncommitted block only when both the index and the
                    // captured LastModifiedUtc agree.
                    var arrIndex = new byte[12];
                    BitConverter.GetBytes(index).CopyTo(arrIndex, 0);
                    BitConverter.GetBytes(lastModified.Ticks).CopyTo(arrIndex, 4);
                    var blockId = Convert.ToBase64String(arrIndex);
                    // Each worker writes only its own slot, so the array needs no lock and ends up
                    // in block order for the commit.
                    blockIds[index] = blockId;
                    // A block whose ID is already uncommitted on the server is not uploaded again;
                    // its length is still counted as progress.
                    if (uncommittedBlocks.Any(item => String.CompareOrdinal(item.Name, blockId) == 0))
                    {
                        if (context != null && context.SetProgress(index, blockLength))
                        {
                            state.Stop();
                            throw new AzureClientException(
                                AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                        }
                        return;
                    }
                    // Opened for this block only, and handed to closeStreamCallback in finally,
                    // even when the upload fails or is cancelled.
                    var stream = openStreamCallback.Invoke();
                    try
                    {
                        RetryPolicy.Invoke(() => UploadData(stream, blockOffset, blockLength, blockId, state, context, index));
                    }
                    finally
                    {
                        if (closeStreamCallback != null)
                        {
                            closeStreamCallback.Invoke(stream);
                        }
                    }
                });
            }
            catch (AggregateException ae)
            {
                if (ae.InnerExceptions.Count > 0 || ae.InnerException != null)
                {
                    throw (ae.InnerExceptions.FirstOrDefault() ?? ae.InnerException);
                }
                throw;
            }

            // Commits the block IDs in index order. On success, the new LastModifiedUtc and ETag
            // from the response are stored in Properties. I/O errors, timeouts and web errors are
            // turned into Azure exceptions inside the retried action.
            RetryPolicy.Invoke(() =>
            {
                try
                {
                    Stream requestBody;
                    var request = BlobRequest.PutBlockList(MakeRequestUri(), Properties, blockIds, out requestBody);
                    request.ContentLength = requestBody.Length;
                    Credentials.SignRequest(request);
                    using (var response = request.GetRequestStream())
                    {
                        StreamHelper.CopyStream(requestBody, response);
                    }

                    using (var httpResponse = (HttpWebResponse)request.GetResponse())
                    {
                        // Any status other than 201 Created becomes an exception.
                        if (httpResponse.StatusCode != HttpStatusCode.Created)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(httpResponse);
                        }
                        Properties.LastModifiedUtc = httpResponse.LastModified.ToUniversalTime();
                        Properties.ETag = httpResponse.Headers["ETag"];
                    }
                }
                catch (IOException ie)
                {
                    throw new AzureServerException(AzureErrorCode.TransportError, WindowsAzure.Properties.Error.ConnectionLost, 0, null, ie);
                }
                catch (TimeoutException te)
                {
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout, WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, null, te);
                }
                catch (WebException we)
                {
                    throw ExceptionHelper.TranslateWebException(we);
                }
            });
        }

        /// <summary>
        /// Puts the blob.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <param name="createNew">If set to <c>true</c> treats the create as a new blob.</param>
        /// <param name="progressCallback">The progress callback.</param>
        public override void Put(string path, bool createNew, Func<long, bool> progressCallback)
        {
            var info = new FileInfo(path);
            Properties.Length = info.Length;

            // Files over 1 MiB take the block path, which opens a new FileStream for each block;
            // FileShare.ReadWrite lets these concurrent opens of the same file succeed. Files of
            // exactly 1 MiB or less are sent in one request.
            if (Properties.Length > 1048576L)
            {
                PutLargeBlobImpl(
                    () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite),
                    stream => stream.Close(),
                    progressCallback);
                return;
            }

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                PutBlobImpl(stream, progressCallback);
            }
        }

        /// <summary>
        /// Puts the blob.
        /// </summary>
        /// <param name="stream">The put stream.</param>
        public override void Put(Stream stream)
        {
            // The stream must support Length. It is uploaded in one request, with no progress
            // reporting.
            Properties.Length = stream.Length;
            PutBlobImpl(stream, null);
        }
        #endregion
    }
}
