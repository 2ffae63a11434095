using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Represents a block blob in the Windows Azure Blob servce.
    /// </summary>
    [Serializable]
    public class BlockBlob : Blob
    {
        private const long OneMegaByte = BlobBlockConstants.MB;

        /// <summary>
        /// Initializes a new instance of the BlockBlob class with the specified container and blob properties.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="properties"></param>
        internal BlockBlob(Container container, BlobProperties properties)
            : this(container, null, properties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the BlockBlob class with the specified directory and blob properties.
        /// </summary>
        /// <param name="container"></param>
        /// <param name="parent"></param>
        /// <param name="properties"></param>
        internal BlockBlob(Container container, BlobDirectory parent, BlobProperties properties)
            : base(container, parent, properties)
        {
        }

        #region Serialization

        /// <summary>
        /// Initializes a new instance of the BlockBlob class with serialized data.
        /// </summary>
        /// <param name="info">The SerializationInfo that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The StreamingContext that contains contextual information about the source or destination.</param>
        protected BlockBlob(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        #endregion

        #region Get Blob

        /// <summary>
        /// Writes the blob to the specified steam.
        /// </summary>
        /// <param name="stream">Stream to write the blob to</param>
        /// <param name="snapshot">The snapshot timestamp, if requesting a blob snapshot.</param>
        /// <param name="progressCallback"></param>
        public override void Get(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            if (stream == null) throw new ArgumentNullException("stream");

            // Only a Content-Encoding of "gzip", in any letter case, takes the decompressing path.
            // Any other value, or none, uses the base download.
            if (!string.Equals("gzip", Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase))
            {
                base.Get(stream, snapshot, progressCallback);
            }
            else
            {
                GetCompressed(stream, snapshot, progressCallback);
            }
        }

        /// <summary>
        /// Writes the gzipped blob to the specified steam.
        /// </summary>
        /// <param name="stream">Stream to write the blob to</param>
        /// <param name="snapshot">The snapshot timestamp, if requesting a blob snapshot.</param>
        /// <param name="progressCallback"></param>
        private void GetCompressed(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            long contentLength = Properties.Length;
            // Records where this call started writing, so that each retry can rewind and overwrite
            // earlier partial output. A stream that cannot seek is never rewound.
            long originalPosition = stream.CanSeek ? stream.Position : 0;

            // The whole request and decompression is retried as one unit, because a gzip stream
            // can only be decoded from its beginning.
            RetryPolicy.Invoke(() =>
            {
                // Set the stream back to its' original position
                if (stream.CanSeek && stream.Position != originalPosition)
                {
                    stream.Position = originalPosition;
                }

                // Read and decompress the stream
                using (var readStream = new _ContinuousReadStream(MakeRequestUri(), Credentials, snapshot, contentLength, progressCallback))
                using (var decompressor = new GZipStream(readStream, CompressionMode.Decompress))
                {
                    try
                    {
                        StreamHelper.CopyStream(decompressor, stream);
                    }
                    catch (Exception)
                    {
                        // Marks the read stream aborted before the using blocks dispose it. The
                        // original exception is then rethrown so that RetryPolicy sees it.
                        readStream.SetAborted();
                        throw;
                    }
                }
            });
        }

        /// <summary>
        /// Downloads the out of band blob content stream and copies it in non-overlapping chunks.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="snapshot"></param>
        /// <param name="progressCallback"></param>
        protected override void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            // Get the object's properties
            long contentLength = Properties.Length;

            // Calculate the number of 1MB chunks in the blob, in order to download them in parallel 
            long blockCount = (contentLength / OneMegaByte) + ((contentLength % OneMegaByte) == 0 ? 0 : 1);

            // blockCount is the length divided by OneMegaByte, rounded up. A 2.5 MB blob gives 3
            // chunks. An empty blob gives 0, and the loop does nothing.
            try
            {
                // Download data 
                string eTagIfMatch = Properties.ETag;

                // Progress is tracked per chunk index. Without a callback no state is created, and
                // DownloadData receives null.
                var context = (progressCallback == null ? null : new _ParallelState((int)blockCount, progressCallback));

                // At most twice the processor count of chunk requests run at once.
                var options = new ParallelOptions
                {
                    MaxDegreeOfParallelism = Environment.ProcessorCount * 2
                };

                Parallel.For(0, (int)blockCount, options, (index, state) =>
                {
                    // For a 2.5 MB blob, index 2 gives offset 2 MB and length Math.Min(1 MB, 0.5
                    // MB) = 0.5 MB. Only the last chunk can be shorter.
                    long offset = (index * OneMegaByte);
                    long length = Math.Min(OneMegaByte, contentLength - offset);

                    // Every chunk uses the ETag read before the loop started. Each chunk is
                    // retried on its own, so a failure repeats only that megabyte.
                    RetryPolicy.Invoke(() => DownloadData(stream, snapshot, offset, length, eTagIfMatch, state, context, index));
                });
            }
            catch (AggregateException ex)
            {
                // Parallel.For wraps failures in AggregateException. The first inner exception is
                // unwrapped so that callers can catch the Azure exception types directly. Any
                // other failures are dropped.
                if (ex.InnerExceptions.Count > 0 || ex.InnerException != null)
                {
                    // The first exception is as good as any exception description
                    throw (ex.InnerExceptions.FirstOrDefault() ?? ex.InnerException);
                }

                // Rethrows the aggregate unchanged only when it carries no inner exception at all.
                throw;
            }
        }

        #endregion

        #region Put Blob

        /// <summary>
        /// Uploads a single block blob.
        /// This API is primarily for blobs under 64 MB, this API can also be used for large blobs as well
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="progressCallback"></param>
        private void PutBlobImpl(Stream stream, Func<long, bool> progressCallback)
        {
            // Context that is shared between all parallel tasks.
            var context = progressCallback == null ? null : new _ParallelState(1, progressCallback);

            // Uses the same degree-of-parallelism cap as the block upload, although this loop has
            // only one iteration.
            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount * 2
            };

            // Split operation in blocks for better usability and transfer speed
            try
            {
                // A one-iteration loop is used so that UploadData gets a ParallelLoopState and the
                // same cancel and exception unwrapping as the block upload.
                Parallel.For(0, 1, options, (index, state) =>
                {
                    // Sends the whole stream from offset 0 with no block ID, so UploadData puts it
                    // as the complete blob. stream.Length requires a stream that supports Length.
                    RetryPolicy.Invoke(() => UploadData(stream, 0, stream.Length, null, state, context, index));
                });
            }
            catch (AggregateException ex)
            {
                if (ex.InnerExceptions.Count > 0 || ex.InnerException != null)
                {
                    // The first exception is as good as any exception description
                    throw (ex.InnerExceptions.FirstOrDefault() ?? ex.InnerException);
                }

                throw;
            }
        }

        /// <summary>
        /// Uploads a large block blob.
        /// </summary>
        /// <param name="openStreamCallback"></param>
        /// <param name="closeStreamCallback"></param>
        /// <param name="progressCallback"></param>        
        private void PutLargeBlobImpl(Func<Stream> openStreamCallback, Action<Stream> closeStreamCallback, Func<long, bool> progressCallback)
        {
            // Calculate the block size (needs to stay the same in order to resume later)
            long blockSize = (Properties.Length < 1024 * 1024 * 1024) ? OneMegaByte : 4 * OneMegaByte;

            // Blobs under 1 GiB use 1 MB blocks and larger ones use 4 MB blocks, e.g. 10.5 MB
            // gives 11 blocks and 5 GiB gives 1280. The size must be the same on every attempt so
            // that offsets and block IDs line up with blocks uploaded earlier.
            int blockCount = (int)Math.Ceiling((double)Properties.Length / blockSize);
            // IDs are stored by block index, so the committed list follows file order whatever
            // order the parallel uploads finish in. Each iteration writes only its own slot.
            string[] blockIds = new string[blockCount];

            // Get list of uncommitted blocks
            List<ListBlockItem> uncommittedBlocks = new List<ListBlockItem>();
            // Blocks uploaded but not committed by an earlier attempt let a resumed upload skip
            // them.
            try
            {
                // Retrieve storage blob info synchronously
                uncommittedBlocks.AddRange(GetUncommittedBlockList());
            }
            catch (AzureClientException ex)
            {
                // A missing blob or resource means there is no earlier attempt, so the upload
                // starts with an empty list. Any other error stops the upload before anything is
                // sent.
                if (ex.GetErrorCode() != AzureErrorCode.ResourceNotFound && ex.GetErrorCode() != AzureErrorCode.BlobNotFound)
                {
                    throw;
                }
            }

            // Last-Modified is used as the tag that identifies the version of the blob
            var lastModified = Properties.LastModifiedUtc;

            // Context that's shared between all parallel tasks, since we support sparse block lists, it's not
            // possible to track individual blocks - otherwise we could simply use ThreadLocal for this purpose
            var context = progressCallback == null ? null : new _ParallelState(blockCount, progressCallback);

            var options = new ParallelOptions
            {
                MaxDegreeOfParallelism = Environment.ProcessorCount * 2
            };

            // Split operation in blocks for better usability and transfer speed
            try
            {
                // Each iteration either counts an already-uploaded block toward progress or
                // uploads that block.
                Parallel.For(0, blockCount, options, (index, state) =>
                {
                    // The last block takes the remainder. For 10.5 MB in 1 MB blocks, index 10
                    // gets 10.5 − 10 = 0.5 MB.
                    long blockLength = Math.Min(blockSize, Properties.Length - (index * blockSize));

                    // Block IDs have to be the same length when base64 encoded
                    byte[] blockIdBytes = new byte[12];
                    // Bytes 0–3 hold the int index and bytes 4–11 hold the ticks of
                    // LastModifiedUtc. The fixed 12 bytes always encode to 16 base64 characters.
                    // IDs only match earlier blocks while the blob keeps the same LastModifiedUtc,
                    // so a changed blob gets new IDs and nothing is skipped.
                    BitConverter.GetBytes(index).CopyTo(blockIdBytes, 0);
                    BitConverter.GetBytes(lastModified.Ticks).CopyTo(blockIdBytes, 4);
                    string blockId = Convert.ToBase64String(blockIdBytes);
                    blockIds[index] = blockId;

                    // Base64 is case-sensitive, so IDs are compared ordinally. A skipped block
                    // still reports its full length, so the progress total reaches the file size.
                    if (uncommittedBlocks.Any(item => string.CompareOrdinal(item.Name, blockId) == 0 ))
                    {
                        // This block ID has already been uploaded - no need to do that again
                        if (context != null && context.SetProgress(index, blockLength))
                        {
                            // User canceled operation
                            state.Break();

                            // Throw an exception that indicates this was a user cancel
                            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                        }
                    }
                    else
                    {
                        // Each iteration opens its own stream, so parallel uploads never share a
                        // stream position. When a close callback is given, it runs even if the
                        // upload fails.
                        Stream stream = openStreamCallback();
                        try
                        {
                            RetryPolicy.Invoke(() => UploadData(stream, index * blockSize, blockLength, blockId, state, context, index));
                        }
                        finally
                        {
                            if (closeStreamCallback != null)
                            {
                                closeStreamCallback(stream);
                            }
                        }
                    }
                });
            }
            catch (AggregateException ex)
            {
                // Same unwrapping as in the download: the first inner exception surfaces, and no
                // block list is committed.
                if (ex.InnerExceptions.Count > 0 || ex.InnerException != null)
                {
                    // The first exception is as good as any exception description
                    throw (ex.InnerExceptions.FirstOrDefault() ?? ex.InnerException);
                }

                throw;
            }

            // Commit block list
            RetryPolicy.Invoke(() =>
            {
                try
                {
                    // Commit data to underlying blob store
                    Stream bodyStream;
                    // This is reached only when every iteration finished, so every slot of
                    // blockIds is filled, in index order.
                    HttpWebRequest request = BlobRequest.PutBlockList(MakeRequestUri(), Properties, blockIds, out bodyStream);
                    // The length of the request body is the length of the generated block list,
                    // not the file size.
                    request.ContentLength = bodyStream.Length;

                    // Sign request
                    Credentials.SignRequest(request);

                    // Pipe data from local file over the network
                    using (Stream requestStream = request.GetRequestStream())
                    {
                        StreamHelper.CopyStream(bodyStream, requestStream);
                    }

                    // The commit is expected to return 201 Created. Any other status becomes an
                    // Azure exception.
                    using (var httpWebResponse = (HttpWebResponse)request.GetResponse())
                    {
                        // Verify
                        if (httpWebResponse.StatusCode != HttpStatusCode.Created)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(httpWebResponse);
                        }

                        // Update ETag and LastModified
                        Properties.LastModifiedUtc = httpWebResponse.LastModified.ToUniversalTime();
                        // Stores the committed version's ETag and time. A later resume would
                        // derive new block IDs from this time.
                        Properties.ETag = httpWebResponse.Headers["ETag"];
                    }
                }
                catch (IOException ex)
                {
                    // There is no HTTP response for a transport failure, so the status code is 0.
                    throw new AzureServerException(AzureErrorCode.TransportError, Resources.Error_ConnectionLost, 0, null, ex);
                }
                catch (TimeoutException ex)
                {
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout, Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, ex);
                }
                catch (WebException ex)
                {
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        /// <summary>
        /// Uploads the specified data to the underlying HTTP stream.
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="offset"></param>
        /// <param name="length"></param>
        /// <param name="blockId"></param>
        /// <param name="state"></param>
        /// <param name="context"></param>
        /// <param name="parallelIndex"></param>
        private void UploadData(Stream stream, long offset, long length, string blockId, ParallelLoopState state, _ParallelState context, int parallelIndex)
        {
            // Generate an MD5 hash on the outgoing blob stream
            BlobProperties properties = String.IsNullOrEmpty(blockId) ? Properties : new BlobProperties("properties") { BlobType = Properties.BlobType };
            // A block gets its own BlobProperties carrying only the blob type, so that its MD5
            // does not overwrite the blob's ContentMD5. Without a block ID the hash goes on the
            // blob's own Properties.
            properties.ContentMD5 = IntegrityVerificationHelper.ComputeHash(stream, offset, length);

            // Create request
            HttpWebRequest request = BlobRequest.Create(MakeRequestUri(), properties, blockId, length);

            // Sign request
            Credentials.SignRequest(request);

            // Keep track if this operation has been aborted
            bool aborted = false;

            // Write data and verify operation
            try
            {
                Stream requestStream = request.GetRequestStream();
                // Stops when the progress callback returns true, or when the loop is ending
                // because another iteration broke or failed.
                StreamHelper.CopyStream(stream, requestStream, offset, length, 
                    (bytesCopied) => aborted = (context != null && context.SetProgress(parallelIndex, bytesCopied)) || state.ShouldExitCurrentIteration);

                // Aborting keeps the partial body from being completed as a whole request. Abort
                // errors are ignored because the cancel exception follows anyway.
                if (aborted)
                {
                    try
                    {
                        request.Abort();
                    }
                    catch (Exception)
                    {
                        // Ignore these errors
                    }
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }

                // The request stream must be closed before GetResponse, or the request is not
                // finished.
                requestStream.Close();

                using (var httpWebResponse = (HttpWebResponse)request.GetResponse())
                {
                    // Verify
                    if (httpWebResponse.StatusCode != HttpStatusCode.Created)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(httpWebResponse);
                    }

                    // Update properties
                    Properties.LastModifiedUtc = httpWebResponse.LastModified.ToUniversalTime();
                    Properties.ETag = httpWebResponse.Headers["ETag"];
                }
            }
            catch (IOException ex)
            {
                throw new AzureServerException(AzureErrorCode.TransportError, Resources.Error_ConnectionLost, 0, null, ex);
            }
            catch (TimeoutException ex)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout, Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, ex);
            }
            catch (WebException ex)
            {
                // A WebException after a stop was requested is reported as a user cancel, not as a
                // transport error.
                if (aborted)
                {
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }

                throw ExceptionHelper.TranslateWebException(ex);
            }
        }

        /// <summary>
        /// Upload a block blob.
        /// </summary>
        /// <remarks>Directories will end up as 0 byte files with special metadata attached if path ends with a '/'</remarks>
        /// <param name="path">Path to the local file to be uploaded</param>
        /// <param name="createNew"></param>
        /// <param name="progressCallback"></param>
        public override void Put(string path, bool createNew, Func<long, bool> progressCallback)
        {
            // Get access to local file
            FileInfo fileInfo = new FileInfo(path);
            // Must be set before choosing a path, because PutLargeBlobImpl derives the block size
            // and block count from Properties.Length.
            Properties.Length = fileInfo.Length;

            // Files up to exactly one megabyte go in a single request. Anything larger is split
            // into blocks and can resume.
            if (Properties.Length > OneMegaByte)
            {
                // Each block opens its own FileStream. FileShare.ReadWrite lets these parallel
                // opens of the same file succeed.
                PutLargeBlobImpl(() => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), 
                                (stream) => stream.Close(), 
                                progressCallback);
            }
            else
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    PutBlobImpl(stream, progressCallback);
                }
            }
        }

        /// <summary>
        /// Upload a block blob.
        /// </summary>
        /// <param name="stream">Input stream containing the content to be stored</param>        
        public override void Put(Stream stream)
        {
            // The stream must support Length. No progress is reported and there is no resume.
            this.Properties.Length = stream.Length;
            PutBlobImpl(stream, null);
        }

        #endregion
    }
}
