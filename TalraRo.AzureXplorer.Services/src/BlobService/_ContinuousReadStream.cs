namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System;
    using System.IO;
    using System.Net;
    using System.Security.Cryptography;

    /// <summary>
    /// Provides a read stream that makes additional requests as required until all data is read.
    /// </summary>
    internal class _ContinuousReadStream : Stream
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="_ContinuousReadStream"/> class.
        /// </summary>
        /// <param name="uri">The URI of the blob.</param>
        /// <param name="credentials">The credentials to use.</param>
        /// <param name="snapshot">The snapshot timestamp.</param>
        /// <param name="contentLength">The length of the content.</param>
        /// <param name="progressCallback">The progress callback.</param>
        public _ContinuousReadStream(Uri uri, SharedKeyCredentials credentials, DateTime? snapshot, long contentLength, Func<long, bool> progressCallback)
        {
            // The content length is fixed here and decides when reading stops; it is not refreshed
            // from responses.
            this.Uri = uri;
            this.Credentials = credentials;
            this.Snapshot = snapshot;
            this.ContentLength = contentLength;
            this.ProgressCallback = progressCallback;
        }

        /// <summary>
        /// Gets the URI.
        /// </summary>
        public Uri Uri { get; private set; }

        /// <summary>
        /// Gets or sets the etag.
        /// </summary>
        public string ETagIfMatch { get; private set; }

        /// <summary>
        /// Gets the credentials to use.
        /// </summary>
        public SharedKeyCredentials Credentials { get; private set; }

        /// <summary>
        /// Gets the snapshot.
        /// </summary>
        public DateTime? Snapshot { get; private set; }

        /// <summary>
        /// Gets the progress callback.
        /// </summary>
        public Func<long, bool> ProgressCallback { get; private set; }

        /// <summary>
        /// Gets a value indicating whether reading is supported by the stream.
        /// </summary>
        /// <value>True because reading is supported by the stream.</value>
        public override bool CanRead
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Gets a value indicating whether seeking is supported by the stream.
        /// </summary>
        /// <value>False because seeking is not supported by the stream.</value>
        public override bool CanSeek
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether writing is supported by the stream.
        /// </summary>
        /// <value>False because writing is not supported by the stream.</value>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Does nothing because writing is not supported by the stream.
        /// </summary>
        public override void Flush()
        {
        }

        /// <summary>
        /// Gets the length in bytes of the stream.
        /// </summary>
        public override long Length
        {
            get
            {
                return this.ContentLength;
            }
        }

        /// <summary>
        /// Gets or sets the content length.
        /// </summary>
        private long ContentLength { get; set; }

        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        private HttpWebResponse Response { get; set; }

        /// <summary>
        /// Gets or sets the MD5 hash used to validate the current response.
        /// </summary>
        private MD5 Md5 { get; set; }

        /// <summary>
        /// Gets or sets the content md5 of the current response.
        /// </summary>
        private string ContentMd5 { get; set; }

        /// <summary>
        /// Gets a value indicating whether the stream is aborted.
        /// </summary>
        private bool Aborted { get; set; }

        /// <summary>
        /// Gets or sets the position within the current stream.
        /// </summary>
        /// <value>The position within the stream.</value>
        public override long Position { get; set; }

        /// <summary>
        /// Performs integrity check by calculating the current MD5 hash and comparing it to the stored MD5 hash.
        /// </summary>
        private void PerformIntegrityCheck()
        {
            // Ensure everything was read
            this.Md5.TransformFinalBlock(new byte[0], 0, 0);

            // Final hash check
            if (!string.Equals(Convert.ToBase64String(this.Md5.Hash), this.ContentMd5, StringComparison.Ordinal))
            {
                throw new AzureClientException(
                    AzureErrorCode.ServiceIntegrityCheckFailed,
                    Properties.Resources.Error_IntegrityCheckFailed,
                    HttpStatusCode.BadRequest,
                    null,
                    null);
            }
        }

        /// <summary>
        /// Reads the specified bytes from the stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The number of bytes to read.</param>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Once aborted, reads report end of stream instead of fetching more.
            if (this.Aborted)
            {
                return 0;
            }

            try
            {
                // First check if reading from current response succeed or check if response is ready
                if (this.Response != null)
                {
                    var stream = this.Response.GetResponseStream();
                    // Reads are served from the current chunk's response until it runs dry, then
                    // the next chunk is requested.
                    int read = stream.Read(buffer, offset, count);
                    if (read > 0)
                    {
                        this.Position += read;

                        if (this.Md5 != null)
                        {
                            // The hash is updated with exactly the bytes returned, so it covers
                            // this chunk's body only.
                            this.Md5.TransformBlock(buffer, offset, read, buffer, offset);
                        }

                        var callback = this.ProgressCallback;
                        if (callback != null)
                        {
                            // Abort if wanted by the user
                            this.Aborted = callback(Position);
                            if (this.Aborted)
                            {
                                // Cancelling throws immediately; later reads then return 0 because
                                // Aborted stays set.
                                throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                            }
                        }

                        return read;
                    }

                    // A read of 0 means this chunk is finished: verify its MD5 before moving to
                    // the next range.
                    if (this.Md5 != null)
                    {
                        // Perform integrity check if not done already
                        if (!this.Aborted)
                        {
                            this.PerformIntegrityCheck();
                        }

                        this.Md5.Dispose();
                        this.Md5 = null;
                    }

                    // The finished chunk's response is closed so the next request does not hold an
                    // extra connection.
                    this.Response.Close();
                    this.Response = null;
                }

                // Check if everything was read
                if (this.Position < this.ContentLength)
                {
                    // Get a response for the request
                    var request = BlobRequest.GetChunked(this.Uri, this.Snapshot, this.ETagIfMatch, this.Position, Math.Min(1024 * 1024, this.ContentLength - this.Position));
                    this.Credentials.SignRequest(request);
                    var response = (HttpWebResponse)request.GetResponse();

                    // Handle response
                    if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.PartialContent)
                    {
                        // Store etag if no snapshot
                        if (!this.Snapshot.HasValue)
                        {
                            this.ETagIfMatch = response.Headers["ETag"];
                        }

                        // Get whether content md5 should be verified
                        this.ContentMd5 = response.Headers["Content-MD5"];
                        // MD5 is checked only when this chunk's response carries Content-MD5;
                        // otherwise the chunk passes unchecked.
                        if (!string.IsNullOrEmpty(this.ContentMd5))
                        {
                            // Create md5 object
                            this.Md5 = MD5.Create();
                        }

                        // Store response
                        this.Response = response;
                        // The recursion serves the caller from the new response right away, so a
                        // successful call never returns 0 before the end.
                        return Read(buffer, offset, count);
                    }

                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                return 0;
            }
            catch (IOException e)
            {
                // Transport failures are mapped to a connection-lost error with status 0.
                throw new AzureServerException(AzureErrorCode.TransportError, Properties.Resources.Error_ConnectionLost, 0, e);
            }
            catch (TimeoutException e)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout, Properties.Resources.Error_Timeout, HttpStatusCode.RequestTimeout, e);
            }
            catch (WebException e)
            {
                // A web error after cancelling is reported as a user cancel, not a server fault.
                if (this.Aborted)
                {
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }

                throw ExceptionHelper.TranslateWebException(e);
            }
        }

        /// <summary>
        /// Throws because seeking is not supported by the stream.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <param name="origin">The anchor.</param>
        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Throws because writing is not supported by the stream.
        /// </summary>
        /// <param name="value">The length to set.</param>
        public override void SetLength(long value)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Throws because writing is not supported by the stream.
        /// </summary>
        /// <param name="buffer">The buffer.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="count">The number of bytes to write.</param>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Sets that the stream has been aborted.
        /// </summary>
        public void SetAborted()
        {
            this.Aborted = true;
        }

        /// <summary>
        /// Closes the current stream and releases any resources associated with the current stream.
        /// </summary>
        public override void Close()
        {
            if (this.Response != null)
            {
                try
                {
                    if (this.Md5 != null)
                    {
                        // Only a chunk read to the end of the content is checked; a partial
                        // chunk's hash cannot match.
                        if (!this.Aborted && this.Position >= this.ContentLength)
                        {
                            this.PerformIntegrityCheck();
                        }

                        this.Md5.Dispose();
                        this.Md5 = null;
                    }
                }
                finally
                {
                    this.Response.Close();
                    this.Response = null;
                }
            }
        }
    }
}
