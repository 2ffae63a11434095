/*
 * Manages a page blob: creating or resizing it, downloading it in parallel pieces, and uploading a
 * file or stream as pages. Every size sent to the service is rounded up to a multiple of 512. A
 * download first fetches the page list and the total length, splits the written ranges into pieces
 * of at most 1 MB, and fetches them concurrently into a stream sized in advance. An upload creates
 * the blob and then sends data in 1 MB blocks; above 1 MB the blocks run in parallel, and all-zero
 * runs and runs the page list already covers are skipped. Each successful write refreshes the ETag
 * and last-modified time in Properties.
 */
namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Security.Cryptography;
    using System.Threading.Tasks;

    [Serializable]
    public class PageBlob : Blob
    {
        internal PageBlob(Container container, BlobProperties properties)
            : this(container, null, properties)
        {
        }

        internal PageBlob(Container container, BlobDirectory parent, BlobProperties properties)
            : base(container, parent, properties)
        {
        }

        protected PageBlob(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// Creates the blob with its length rounded up to a page boundary. With failIfExists the
        /// request carries If-None-Match: *, an HTTP condition that only succeeds when no blob
        /// exists yet.
        /// </summary>
        public void Create(long length, bool failIfExists = true)
        {
            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            // Rounds up to a multiple of 512. For example, length 1000 gives 1 * 512 + 512 = 1024,
            // while 1024 stays 1024.
            long maxSize = (length / 512L + (length % 512L == 0 ? 0 : 1))
                * 512L;
            
            this.RetryPolicy(() =>
            {
                // The request is built inside the retried action, so each attempt sends a newly
                // created and signed request.
                HttpWebRequest request = BlobRequest.Create(this.MakeRequestUri(), this.Properties, null, maxSize);
                if (failIfExists)
                {
                    request.Headers.Add("If-None-Match", "*");
                }

                this.Credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.Created)
                    {
                        // Properties record the rounded size, not the length the caller passed.
                        this.Properties.Length = maxSize;
                        this.Properties.ETag = response.Headers["ETag"];
                        this.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                    }
                    else
                    {
                        // Under failIfExists a 412 means the blob was already there; it is ignored
                        // and Properties are left unchanged. With failIfExists false, this
                        // callback ignores every status other than 201.
                        if (failIfExists && response.StatusCode != HttpStatusCode.PreconditionFailed)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Sets the blob's length to the next multiple of 512 at or above length. Only 200 OK is
        /// accepted, and Properties are then updated from that response.
        /// </summary>
        public void Resize(long length)
        {
            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            long maxSize = ((length / 512L) + (length % 512L == 0 ? 0 : 1)) 
                * 512L;
            this.RetryPolicy(() =>
            {
                HttpWebRequest request = BlobRequest.SetLength(this.MakeRequestUri(), maxSize);
                this.Credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        this.Properties.Length = maxSize;
                        this.Properties.ETag = response.Headers["ETag"];
                        this.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
        }

        /// <summary>
        /// Writes the blob, or the given snapshot, into stream. Only ranges in the page list are
        /// fetched, so bytes outside them are never written. A null page list or a length of zero
        /// or less returns without touching the stream.
        /// </summary>
        protected override void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            long startPosition = stream.Position;

            long maxSize;
            List<PageRange> pageRange = this.GetPageRange(snapshot, out maxSize);
            if (pageRange == null || maxSize <= 0)
            {
                return;
            }

            // Ranges shorter than 1 MB stay whole; longer ones are cut into 1 MB pieces. For
            // example, 0..2621439 becomes 0..1048575, 1048576..2097151 and 2097152..2621439, since
            // the last count is min(524288, 1048576).
            List<PageRange> chunks = new List<PageRange>();
            foreach (var range in pageRange)
            {
                if (range.End - range.Start < 1048576L)
                {
                    chunks.Add(range);
                }
                else 
                {
                    // Break it into blocks
                    long offset = range.Start;
                    while (offset < range.End)
                    {
                        long count = Math.Min(range.End - offset + 1, 1048576L);
                        chunks.Add(new PageRange { Start = offset, End = offset + count - 1 });
                        offset += count;
                    }
                }
            }
            
            // Sizing the stream to the full blob length first lets each piece be placed at its own
            // offset, in any order.
            stream.SetLength(maxSize);

            try
            {
                // Read once, so every piece of this download is requested with the same ETag
                // value.
                string eTagIfMatch = this.Properties.ETag;
                // One progress tracker is shared by all iterations and keyed by chunk index; with
                // no callback it stays null.
                _ParallelState context = progressCallback == null ? null : new _ParallelState(chunks.Count, progressCallback);
                ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount * 2 };
                Parallel.For(0, chunks.Count, options, (index, state) =>
                {
                    long offset = chunks[index].Start;
                    long nBytes = chunks[index].End - chunks[index].Start + 1;

                    // Each piece is retried on its own, so a failure repeats one piece rather than
                    // the whole download.
                    this.RetryPolicy(() => 
                    {
                        this.DownloadData(stream, snapshot, offset, nBytes, eTagIfMatch, state, context, index);
                    });
                });
            }
            catch (AggregateException exc)
            {
                // Rethrows the first inner exception so callers see the underlying service error
                // instead of the parallel wrapper.
                if (exc.InnerExceptions.Count > 0 || exc.InnerException != null)
                {
                    throw exc.InnerExceptions.FirstOrDefault() ?? exc.InnerException;
                }

                throw;
            }
        }

        /// <summary>
        /// Fetches the page list, for the snapshot when one is given, and reads the total blob
        /// length from x-ms-blob-content-length. A missing or unparsable header leaves length at 0,
        /// which makes GetChunked return without downloading. There is no retry here.
        /// </summary>
        private List<PageRange> GetPageRange(DateTime? snapshot, out long length)
        {
            long maxSize = 0L;
            List<PageRange> ranges = null;
            HttpWebRequest request = BlobRequest.GetPageList(this.MakeRequestUri(), snapshot);
            this.Credentials.SignRequest(request);

            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    string lengthText = response.Headers["x-ms-blob-content-length"];
                    if (!string.IsNullOrEmpty(lengthText))
                    {
                        long.TryParse(lengthText, out maxSize);
                    }

                    ranges = BlobResponse.GetPageListFromResponse(response);
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });

            length = maxSize;
            return ranges;
        }
            
        /// <summary>
        /// Creates the blob at Properties.Length, which Create rounds up, and accepts a blob that
        /// already exists; then it uploads. Data over 1 MB takes the parallel path. Otherwise one
        /// stream is opened here and released through closeStreamCallback, which Put(Stream) passes
        /// as null so the caller's stream stays open.
        /// </summary>
        private void PutPageBlobImpl(
            Func<Stream> openStreamCallback,
            Action<Stream> closeStreamCallback,
            bool createNew,
            Func<long, bool> progressCallback)
        {
            try
            {
                Create(this.Properties.Length, createNew);
            }
            catch (AzureClientException exc)
            {
                // An existing blob is reused and overwritten page by page, so only this error code
                // is swallowed.
                if (exc.GetErrorCode() != AzureErrorCode.BlobAlreadyExists)
                {
                    throw;
                }
            }

            long length = this.Properties.Length;
            if (length > 1048576L)
            {
                this.PutLargePageBlobImpl(openStreamCallback, closeStreamCallback, length, progressCallback);
                return;
            }

            Stream stream = openStreamCallback();
            try
            {
                long startPosition = stream.Position;
                long blockSize = 1048576L; // In bytes
                // Since length is at most 1 MB here, this is 1, or 0 for an empty source, in which
                // case nothing is sent.
                int numBlocks = (int)Math.Ceiling(length / (double)blockSize);
                Action action = null;

                for (int i = 0; i < numBlocks; i++)
                {
                    // The action is built once and reused. It reads the loop variable i, which the
                    // lambda captures as a single shared variable, so each call sees the current
                    // block.
                    this.RetryPolicy(action ?? (action = () =>
                    {
                        stream.Position = startPosition + (i * blockSize);
                        long count = Math.Min(blockSize, length - (i * blockSize));
                        // A short final block is padded to a page boundary; for example, 700 bytes
                        // becomes 1024. CopyStream writes zeros for the bytes past the end of the
                        // source.
                        if (count != blockSize && count % 512L > 0)
                        {
                            count = (count / 512L + 1) * 512L;
                        }

                        this.UploadPages(stream, startPosition + (i * blockSize), (i * blockSize), count, (i * blockSize), progressCallback);
                    }));
                }
            }
            finally
            {
                if (closeStreamCallback != null)
                {
                    closeStreamCallback(stream);
                }
            }
        }

        /// <summary>
        /// Uploads 1 MB blocks in parallel, one iteration per block; for example, 2.5 MB gives
        /// blockCount 3. Inside a block, GetNextPagesChunk yields runs of non-zero data, so zero
        /// regions are never sent.
        /// </summary>
        private void PutLargePageBlobImpl(
            Func<Stream> openStreamCallback,
            Action<Stream> closeStreamCallback,
            long length,
            Func<long, bool> progressCallback)
        {
            int blockSize = 1048576;
            int blockCount = (int)(length / blockSize);
            if (length % blockSize > 0)
            {
                blockCount++;
            }

            _ParallelState context = progressCallback == null ? null : new _ParallelState(blockCount, progressCallback);
            ParallelOptions options = new ParallelOptions { MaxDegreeOfParallelism = Environment.ProcessorCount };

            try
            {
                List<PageRange> chunks;
                try
                {
                    // Get correct list and total size of chunks
                    chunks = this.GetPageRange(this.Properties.Snapshot, out length);
                }
                catch (Exception)
                {
                    // If the page list can't be read, no range counts as present, and every
                    // non-zero run is uploaded.
                    chunks = new List<PageRange>();
                }

                Parallel.For(0, blockCount, options, (index, state) =>
                {
                // openStreamCallback is called once per block; a stream returned to several
                // iterations is shared, and _PartialReadStream locks it around each seek and read.
                _PartialReadStream stream = new _PartialReadStream(openStreamCallback(), (long)index * blockSize, blockSize);
                    try
                    {
                        long offset;
                        long chunkLength;
                        // offset is relative to the block's start inside _PartialReadStream. The
                        // loop ends when a call finds no more non-zero data.
                        while ((chunkLength = GetNextPagesChunk(stream, out offset)) > 0)
                        {
                            // Skip the chunk when it is already covered by an existing page range
                            long baseOffset = (long)index * blockSize;
                            // The chunk's blob position is the block base plus its offset in the
                            // block; the chunks after it are still read.
                            if (chunks.Any(x => x.Start <= baseOffset + offset && x.End >= (baseOffset + offset + chunkLength - 1)))
                            {
                                continue;
                            }

                            this.RetryPolicy(() =>
                            {
                                // Repositions on every attempt so that a retry re-reads the same
                                // run.
                                stream.Position = offset;
                                // offset serves both as the position inside the block and as the
                                // bytes-so-far value for progress. UploadPages adds index *
                                // blockSize to get the blob offset.
                                this.UploadPages(stream, offset, chunkLength, offset, state, context, index, blockSize);
                            });
                        }
                    }
                    finally
                    {
                        if (closeStreamCallback != null)
                        {
                            closeStreamCallback(stream);
                        }
                    }
                });
            }
            catch (AggregateException exc)
            {
                if (exc.InnerExceptions.Count > 0 || exc.InnerException != null)
                {
                    throw exc.InnerExceptions.FirstOrDefault() ?? exc.InnerException;
                }

                throw;
            }
        }

        /// <summary>
        /// Finds the next run of non-zero data, reading 4096 bytes at a time, and returns its
        /// length with its start in offset. For example, 8192 zero bytes, then 5000 data bytes,
        /// then zeros give offset +8192 and length 8192, because the second data buffer holds 904
        /// non-zero bytes. A return of 0 means the data is exhausted.
        /// </summary>
        private long GetNextPagesChunk(Stream stream, out long offset)
        {
            long length = 0;
            offset = stream.Position;
            byte[] buffer = new byte[4096];
            while (length < 1048576L)
            {
                int count = stream.Read(buffer, 0, buffer.Length);
                if (count == 0)
                {
                    break;
                }

                // Leading all-zero buffers move offset forward. A zero buffer after data ends the
                // run; the stream is already past that buffer, so the next call starts after it.
                if (buffer.Take(count).All(b => b == 0))
                {
                    if (length != 0)
                    {
                        break;
                    }

                    offset += count;
                }
                else
                {
                    length += count;
                }
            }

            // Page writes must cover whole 512-byte pages; for example, a run of 4196 bytes
            // becomes 4608.
            if (length % 512L > 0)
            {
                length = ((length / 512L) + 1) * 512L;
            }

            // Caps the run at 1 MB.
            return Math.Min(length, 1048576L);
        }

        /// <summary>
        /// Sends length bytes, starting at streamOffset, to blob position offset, together with an
        /// MD5 hash of that range. progressCallback receives bytesSoFar plus the bytes copied;
        /// returning true aborts the request and raises UserCanceled. IO, timeout and web errors
        /// are translated into service exceptions.
        /// </summary>
        private void UploadPages(Stream stream, long streamOffset, long offset, long length, long bytesSoFar, Func<long, bool> progressCallback)
        {
            string contentMD5 = IntegrityVerificationHelper.ComputeHash(stream, streamOffset, length);

            HttpWebRequest request = BlobRequest.PutPage(this.MakeRequestUri(), offset, length, contentMD5);
            this.Credentials.SignRequest(request);
            bool aborted = false;

            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    StreamHelper.CopyStream(stream, requestStream, streamOffset, length, bytesCopied =>
                    {
                        if (progressCallback != null)
                        {
                            return aborted = progressCallback(bytesCopied + bytesSoFar);
                        }

                        return false;
                    });

                    if (aborted)
                    {
                        try
                        {
                            request.Abort();
                        }
                        catch (Exception)
                        { 
                        }

                        throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                    }
                }

                using (WebResponse response = request.GetResponse())
                {
                    HttpWebResponse webResponse = (HttpWebResponse)response;
                    if (webResponse.StatusCode != HttpStatusCode.Created)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(webResponse);
                    }

                    // Each page write changes the blob's ETag, so Properties keep the latest one.
                    this.Properties.ETag = webResponse.Headers["ETag"];
                    this.Properties.LastModifiedUtc = webResponse.LastModified.ToUniversalTime();
                }
            }
            catch (IOException exc)
            {
                throw new AzureServerException(AzureErrorCode.TransportError, TalraRo.AzureXplorer.Services.Properties.Resources.Error_ConnectionLost, 0, null, exc);
            }
            catch (TimeoutException exc)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.AzureXplorer.Services.Properties.Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, exc);
            }
            catch (WebException exc)
            {
                // Disposing the request stream after Abort can throw a WebException that replaces
                // the cancel exception; aborted turns it back into UserCanceled.
                if (aborted)
                {
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }

                throw ExceptionHelper.TranslateWebException(exc);
            }
        }

        /// <summary>
        /// The parallel form. offset is a position inside the block stream, and the blob position
        /// is offset + parallelIndex * blockSize; for example, offset 8192 in block 2 goes to
        /// 2105344. It also cancels when the shared tracker reports cancellation or when another
        /// iteration has stopped the loop.
        /// </summary>
        private void UploadPages(Stream stream, long offset, long length, long bytesSoFar, ParallelLoopState state, _ParallelState context, int parallelIndex, int blockSize)
        {
            string contentMD5 = IntegrityVerificationHelper.ComputeHash(stream, offset, length);

            HttpWebRequest request = BlobRequest.PutPage(this.MakeRequestUri(), offset + ((long)parallelIndex * blockSize), length, contentMD5);
            this.Credentials.SignRequest(request);
            bool aborted = false;

            try
            {
                using (Stream requestStream = request.GetRequestStream())
                {
                    StreamHelper.CopyStream(stream, requestStream, offset, length, bytesCopied =>
                    {
                        return aborted = (context != null && context.SetProgress(parallelIndex, bytesSoFar + bytesCopied)) || state.ShouldExitCurrentIteration;
                    });

                    if (aborted)
                    {
                        try
                        {
                            request.Abort();
                        }
                        catch (Exception)
                        {
                        }

                        throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                    }
                }

                using (WebResponse response = request.GetResponse())
                {
                    HttpWebResponse webResponse = (HttpWebResponse)response;
                    if (webResponse.StatusCode != HttpStatusCode.Created)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(webResponse);
                    }

                    // Parallel iterations overwrite these fields, so the last write to finish
                    // decides the stored ETag.
                    this.Properties.ETag = webResponse.Headers["ETag"];
                    this.Properties.LastModifiedUtc = webResponse.LastModified.ToUniversalTime();
                }
            }
            catch (IOException exc)
            {
                throw new AzureServerException(AzureErrorCode.TransportError, TalraRo.AzureXplorer.Services.Properties.Resources.Error_ConnectionLost, 0, null, exc);
            }
            catch (TimeoutException exc)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.AzureXplorer.Services.Properties.Resources.Error_Timeout, HttpStatusCode.RequestTimeout, null, exc);
            }
            catch (WebException exc)
            {
                if (aborted)
                {
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }

                throw ExceptionHelper.TranslateWebException(exc);
            }
        }

        /// <summary>
        /// Takes the length from the file. The open callback creates a new FileStream on every
        /// call, so in the parallel path each block reads through its own handle, closed after use.
        /// Read, write and delete sharing let other processes keep using the file.
        /// </summary>
        public override void Put(string path, bool createNew, Func<long, bool> progressCallback)
        {
            System.IO.FileInfo info = new System.IO.FileInfo(path);
            this.Properties.Length = info.Length;

            this.PutPageBlobImpl(() =>
            {
                return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read | FileShare.Write | FileShare.Delete);
            },
            (stream) => stream.Close(), createNew, progressCallback);
        }

        /// <summary>
        /// When Length is negative, uses the bytes remaining from the current position. The
        /// caller's stream is reused for every block and is not closed. createNew is false, and
        /// there is no progress callback.
        /// </summary>
        public override void Put(Stream stream)
        {
            if (this.Properties.Length < 0)
            {
                this.Properties.Length = stream.Length - stream.Position;
            }
            
            this.PutPageBlobImpl(() => stream, null, false, null);
        }

    }
}
