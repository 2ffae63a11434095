#region

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.AzureXplorer.Common;

#endregion

namespace TalraRo.AzureXplorer.Services.BlobService
{
    /// <summary>
    /// Representation of a blob.
    /// </summary>
    /// 
    /// <remarks>
    /// Members of this class correspond to calls to the Windows Azure Blob API. All of these
    /// calls include either a <c>timeout</c> or <c>useTransaction</c> parameter. Both
    /// parameters control forwarding of these requests to a Windows Azure Storage server; however,
    /// each of them does so in somewhat different ways. The <c>timeout</c> parameter is the
    /// server-side timeout of these requests, which states the number of seconds the server will
    /// spend processing the request at most. In contrast, the <c>useTransaction</c> parameter
    /// controls whether or not the request is to be forwarded to a Windows Azure Storage server
    /// at all: if <c>false</c> then the call will only return information using the local
    /// instance of this class and will not make use of the REST API, for instance, only the
    /// locally cached properties of the blob will be updated.
    /// </remarks>
    [Serializable]
    public abstract class Blob : IBlobItem, ISerializable
    {
        /// <summary>
        /// Serialized object constructor.
        /// </summary>
        /// <param name="info">The serialization information.</param>
        /// <param name="context">The streaming context.</param>
        protected Blob(SerializationInfo info, StreamingContext context)
        {
            // These keys must match those written in GetObjectData. The name is derived again from
            // the full path rather than being stored.
            this.Parent = (BlobDirectory)info.GetValue("Parent", typeof(BlobDirectory));
            this.Container = (Container)info.GetValue("Container", typeof(Container));
            this.Properties = (BlobProperties)info.GetValue("Properties", typeof(BlobProperties));
            this.Name = BlobHelper.GetName(this.Properties.Name);
        }

        /// <summary>
        /// Gets the properties of this blob.
        /// </summary>
        /// <value>The properties of this blob.</value>
        public BlobProperties Properties { get; private set; }

        /// <summary>
        /// Container of this blob.
        /// </summary>
        /// <value>Container of this blob.</value>
        public Container Container { get; private set; }

        /// <summary>
        /// Gets the parent directory of this blob.
        /// </summary>
        /// <value>The parent directory of this blob.</value>
        public BlobDirectory Parent { get; private set; }

        /// <summary>
        /// Gets the name of this blob without a any parent path.
        /// </summary>
        /// <value>The name of this blob without a any parent path.</value>
        public string Name { get; private set; }

        internal RetryPolicy RetryPolicy
        {
            get { return this.Container.RetryPolicy; }
        }

        internal SharedKeyCredentials Credentials
        {
            get { return this.Container.Credentials; }
        }

        /// <summary>
        /// Returns <c>true</c> if the name of this blob is <c>$$$.$$$</c>, which is essentially used as a placeholder to store
        /// metadata for a virtual directory.
        /// </summary>
        /// <value>Returns <c>true</c> if the name of this blob is <c>$$$.$$$</c>.</value>
        public bool IsPlaceHolder
        {
            get
            {
                // The comparison is ordinal and case-sensitive, so a name that differs only in
                // case is not a placeholder.
                return string.CompareOrdinal("$$$.$$$", this.Name) == 0;
            }
        }

        /// <summary>
        /// Gets the absolute path of this blob, including this blob's container name.
        /// </summary>
        /// 
        /// <value>The absolute path of this blob, including this blob's container name.</value>
        public string AbsolutePath
        {
            get { return this.Properties.Name; }
        }

        /// <summary>
        /// Gets or sets the user defined data associated with this instance.
        /// </summary>
        /// <value>
        /// The user defined data associated with this instance.
        /// </value>
        public object Tag { get; set; }

        /// <summary>
        /// Gets the URI of this blob.
        /// </summary>
        /// <value>The URI of this blob.</value>
        public string Uri
        {
            get { return string.Join("/", this.Container.Uri, this.Properties.Name); }
        }

        internal Blob(Container container, BlobProperties properties)
            : this(container, null, properties)
        {
        }

        internal Blob(Container container, BlobDirectory parent, BlobProperties properties)
        {
            this.Parent = parent;
            this.Container = container;
            this.Properties = properties;
            this.Name = BlobHelper.GetName(properties.Name);
        }

        #region implementation

        /// <summary>
        /// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        /// <param name="obj">The <see cref="T:System.Object"/> to compare with the current object. </param><filterpriority>2</filterpriority>
        public override bool Equals(object obj)
        {
            var blob = obj as Blob;

            if (blob != null)
            {
                // Names are compared with the current culture, while GetHashCode uses
                // string.GetHashCode, which is ordinal. Blobs with the same name are equal only if
                // both have a parent directory that is equal, or neither has one and their
                // containers are equal.
                if (string.Compare(this.Properties.Name, blob.Properties.Name, StringComparison.CurrentCulture) != 0)
                {
                    return false;
                }

                if ((this.Parent == null && blob.Parent != null) || (this.Parent != null && blob.Parent == null))
                {
                    return false;
                }

                if (this.Parent != null)
                {
                    return this.Parent.Equals(blob.Parent);
                }
                return this.Container.Equals(blob.Container);
            }

            // A non-Blob argument, including null, falls back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// Serves as a hash function for a particular type. 
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        /// <filterpriority>2</filterpriority>
        public override int GetHashCode()
        {
            // The hash combines the same owner as Equals, the parent if there is one or otherwise
            // the container, with the full blob name.
            return (this.Parent == null ? this.Container.GetHashCode() : this.Parent.GetHashCode())
                ^ this.Properties.Name.GetHashCode();
        }

        /// <summary>
        /// Similar to <see cref="AbsolutePath" /> except relative to the
        /// specified parent container or blob directory.
        /// </summary>
        /// <returns>The relative path of this blob.</returns>
        public string GetRelativePath(object parent)
        {
            // With no parent given, only the bare name is returned. With a container, the full
            // path is returned.
            if (parent == null)
            {
                return this.Name;
            }

            if (parent is Container)
            {
                // Returns the absolute path of this blob
                return this.AbsolutePath;
            }

            if (parent is BlobDirectory)
            {
                var name = ((BlobDirectory)parent).Prefix;

                // The prefix must be a strict prefix of the name, so a blob whose name equals the
                // prefix, or that lies outside the directory, gets null.
                if (this.Properties.Name.Length > name.Length && this.Properties.Name.StartsWith(name, StringComparison.CurrentCulture))
                {
                    return this.Properties.Name.Substring(name.Length);
                }
            }

            return null;
        }

        protected Uri MakeRequestUri()
        {
            // The URI is built from the account and the container and blob names. A Blob created
            // for a snapshot still addresses the base blob unless a snapshot is passed separately.
            return UriHelper.ConstructBlobUri(this.Container.Account, this.Container.Properties.Name, this.Properties.Name);
        }

        /// <summary>
        /// Downloads one byte range of the blob into the shared stream, as one iteration of a
        /// parallel loop. eTagIfMatch pins every chunk to the same version of the blob, and
        /// parallelIndex identifies this chunk when reporting progress.
        /// </summary>
        internal void DownloadData(Stream stream, DateTime? snapshot, long offset, long nBytes, string eTagIfMatch, ParallelLoopState state, _ParallelState context, int parallelIndex)
        {
            var request = BlobRequest.GetChunked(this.MakeRequestUri(), snapshot, eTagIfMatch, offset, nBytes);
            this.Credentials.SignRequest(request);

            // This check runs after signing but before sending, so an iteration that another chunk
            // has already stopped or broken makes no request at all.
            if (state.ShouldExitCurrentIteration)
            {
                return;
            }

            RequestHelper.SendRequest(request, response =>
            {
                // The loop state is checked again once the response arrives, because other
                // iterations may have stopped the loop while this request was in flight.
                if (state.ShouldExitCurrentIteration)
                {
                    return;
                }

                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.PartialContent)
                {
                    var contentMD5 = response.Headers["Content-MD5"];
                    bool aborted = false;

                    try
                    {
                        using (var responseStream = response.GetResponseStream())
                        {
                            // Each chunk writes into the shared stream at its own offset, so
                            // parallel chunks do not overlap. The callback records progress for
                            // this chunk's index, and a true result from SetProgress or a stop
                            // requested on the loop marks the download as aborted.
                            var bytesCopied = StreamHelper.CopyStream(responseStream, stream, offset, contentMD5, bytesCopied2 => aborted = context != null && context.SetProgress(parallelIndex, bytesCopied2) || state.ShouldExitCurrentIteration);

                            if (aborted)
                            {
                                // Aborting the request closes the connection instead of reading
                                // the rest of the body. Any error from the abort is swallowed so
                                // that the user-cancel exception below is always the one raised.
                                try
                                {
                                    request.Abort();
                                }
                                catch (Exception)
                                {
                                }
                                throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout);
                            }

                            // A zero or negative nBytes means no expected length is checked. For
                            // example, asking for 4194304 bytes and receiving 1000000 is treated
                            // as a server timeout, so the retry logic can run it again.
                            if (nBytes > 0 && bytesCopied < nBytes)
                            {
                                throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.AzureXplorer.Services.Properties.Resources.Error_DataIncomplete, HttpStatusCode.RequestTimeout);
                            }
                        }
                    }
                    catch (WebException)
                    {
                        // Aborting the request can make the stream copy fail with a WebException.
                        // When the abort was ours, that failure is reported as a user cancel
                        // rather than as a network error.
                        if (aborted)
                        {
                            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout);
                        }

                        throw;
                    }
                }
                else
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Deletes an existing copy operation which is concurrent or pending. <see cref="Blob.ExtendedCopy"/>
        /// </summary>
        /// <param name="copyId">A unique string for the copy operation on the destination blob.</param>
        /// <remarks>
        /// <para>To target a particular blob, simply issue your request based on the actual destination <see cref="Blob"/>.</para>  
        /// <para>The Abort Copy operation can be reliably called to cancel any pending copy.</para>
        /// <para>This operation can be used to abort a blob that is concurrently being copied into,
        /// and has the side-effect of deleting the blob when called. Only the concurrent copy taking
        /// place at a particular moment can be aborted with this call. To cancel a copy before it
        /// has initiated or completed, this operation should either be called repeatedly, or
        /// called after the copy action has succeeded.</para>  
        /// </remarks>
        public void AbortExtendedCopy(string copyId)
        {
            // An empty copy id is rejected with the same exception as a null one.
            if (string.IsNullOrEmpty(copyId))
            {
                throw new ArgumentNullException("copyId");
            }
            this.RetryPolicy.Invoke(() =>
                                        {
                                            var request = BlobRequest.AbortExtendedCopy(this.MakeRequestUri(), copyId);
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                            {
                                                // Conflict is accepted along with the success codes,
                                                // so aborting a copy that is no longer pending does
                                                // not throw.
                                                if (response.StatusCode != HttpStatusCode.NoContent &&
                                                    response.StatusCode != HttpStatusCode.Accepted &&
                                                    response.StatusCode != HttpStatusCode.OK &&
                                                    response.StatusCode != HttpStatusCode.Conflict)
                                                {
                                                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                }
                                            });
                                        });
        }

        /// <summary>
        /// Initiates a request to WindowsAzure to asynchronously copy another blob to this blob url.
        /// </summary>
        /// <remarks>
        /// Note that this operation is asynchronous; it returns after the target blob is created, and
        /// copies the source blob in the background.  From the client, you may call ExtendedCopy
        /// multiple times with the same parameters, and the behavior should be idempotent. You may
        /// check the state of the pending copy operation with a call to GetProperties, which
        /// returns a CopyStatus. To actually wait for the copy to be completed, you may want to put
        /// a while loop around the call to GetProperties, breaking only when the copy status has
        /// succeeded or failed.
        /// 
        /// <para>
        /// A Copy operation copies the source blob to the specified destination. If the destination blob already exists, it will be overwritten.  
        /// The source blob will remain unmodified. 
        /// Once the Copy operation is complete, the destination blob is guaranteed to be identical to the source blob.
        /// </para>  
        /// <para>The destination blob retains its name and container path. It will, however, differ in the following respects:</para>  
        /// <list>
        /// <item>The last-modified time will change to the time of the completion of the copy operation.</item>  
        /// <item>The destination blob will retain its system properties except for ContentType, ContentEncoding, ContentLanguage, CacheControl, ContentMD5.</item>  
        /// <item>Any existing user-defined metadata for the destination blob is overwritten with the source blob's metadata.</item>  
        /// <item>Any blob snapshots for the destination blob are not affected by the copy.</item>  
        /// </list>
        /// </remarks>
        /// 
        /// <param name="to">The blob that to be copied.</param>
        /// 
        /// <returns>Copy Id</returns>
        public string ExtendedCopy(Blob to)
        {
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            // The id is captured from inside the retried lambda. A later successful attempt
            // overwrites the value set by an earlier one.
            string copyId = null;

            this.RetryPolicy.Invoke(() =>
                                        {
                                            // The destination service reads the source through a
                                            // read-only shared access signature. Its start time is
                                            // set 15 minutes in the past so clock skew between
                                            // client and server cannot make it not yet valid. It
                                            // expires after 14 days, which gives a long background
                                            // copy time to finish.
                                            var request =
                                                BlobRequest.ExtendedCopy(to.MakeRequestUri(), this.Container.Account,
                                                                         this.Container.Name, this.Properties.Name,
                                                                         new SharedAccessSignature
                                                                         {
                                                                             ObjectType = BlobSharedAccessSignatureObjectType.Blob,
                                                                             Permissions = SharedAccessPermissions.Read,
                                                                             StartTime = DateTime.UtcNow.AddMinutes(-15),
                                                                             ExpiryTime = DateTime.UtcNow.AddDays(14)
                                                                         }.Create(this));

                                            var destinationAccount = to.Container.Account;

                                            // The request goes to the destination blob's URI, so
                                            // it is signed with the destination account's key
                                            // rather than this blob's credentials. The source
                                            // account may differ from the destination account.
                                            var credentials = new SharedKeyCredentials(destinationAccount.AccountName, Convert.FromBase64String(destinationAccount.AccountKey));
                                            credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.Accepted)
                                                                            {
                                                                                // Only the locally cached properties of the
                                                                                // destination are updated here, by copying this
                                                                                // blob's values. Its metadata is not refreshed.
                                                                                to.Properties.ETag = response.Headers["ETag"];
                                                                                to.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                                                                to.Properties.ContentType = Properties.ContentType;
                                                                                to.Properties.ContentEncoding = Properties.ContentEncoding;
                                                                                to.Properties.ContentLanguage = Properties.ContentLanguage;
                                                                                to.Properties.CacheControl = Properties.CacheControl;
                                                                                to.Properties.Length = Properties.Length;
                                                                                to.Properties.ContentMD5 = Properties.ContentMD5;

                                                                                CopyStatus copyStatus;
                                                                                // The copy id is returned only when the status is
                                                                                // Pending. For Failed, Success, or an unparsable
                                                                                // status the method returns null, so a caller cannot
                                                                                // tell a finished copy from a failed one by the
                                                                                // return value alone.
                                                                                if (Enum.TryParse(response.Headers["x-ms-copy-status"], true, out copyStatus))
                                                                                {
                                                                                    switch (copyStatus)
                                                                                    {
                                                                                        case CopyStatus.Failed:
                                                                                            break;
                                                                                        case CopyStatus.Pending:
                                                                                            copyId = response.Headers["x-ms-copy-id"];
                                                                                            break;
                                                                                    }
                                                                                }

                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                                );
                                        });

            return copyId;
        }

        /// <summary>
        /// Initiates a request to WindowsAzure to synchronously copy another blob to this blob url.
        /// </summary>
        /// <remarks>
        /// This operation is allegedly deprecated. This method is meant for retro-compatibility with SDK 1.x.
        /// </remarks>
        /// 
        /// <param name="to">The blob that to be copied.</param>
        public void Copy(Blob to)
        {
            this.CopyImpl(to, default(DateTime?));
        }

        /// <summary>
        /// Promoting copies a snapshot of this blob back over the blob itself. When properties are
        /// given, which would normally be the snapshot's, they replace the cached values, because
        /// the copy to self skips that step.
        /// </summary>
        public void Promote(DateTime? snapshot, BlobProperties properties)
        {
            this.CopyImpl(this, snapshot);

            if (properties != null)
            {
                this.Properties.ContentType = properties.ContentType;
                this.Properties.ContentEncoding = properties.ContentEncoding;
                this.Properties.ContentLanguage = properties.ContentLanguage;
                this.Properties.CacheControl = properties.CacheControl;
                this.Properties.Length = properties.Length;
                this.Properties.ContentMD5 = properties.ContentMD5;
            }
        }

        private void CopyImpl(Blob to, DateTime? snapshot)
        {
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            this.RetryPolicy.Invoke(() =>
                                        {
                                            // This is the synchronous copy. The source is named by
                                            // account, container and blob name, so it is
                                            // authorized with this blob's shared key, and success
                                            // is signalled only by 201 Created.
                                            var request =
                                                BlobRequest.Copy(to.MakeRequestUri(), this.Container.Account.AccountName,
                                                                 this.Container.Name, this.Properties.Name, snapshot);
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.Created)
                                                                            {
                                                                                to.Properties.ETag = response.Headers["ETag"];
                                                                                to.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();

                                                                                // When a blob is copied onto itself, as Promote
                                                                                // does, its own cached properties are kept. The
                                                                                // properties that belong to the snapshot are applied
                                                                                // by the caller instead.
                                                                                if (!ReferenceEquals(to, this))
                                                                                {
                                                                                    to.Properties.ContentType = Properties.ContentType;
                                                                                    to.Properties.ContentEncoding = Properties.ContentEncoding;
                                                                                    to.Properties.ContentLanguage = Properties.ContentLanguage;
                                                                                    to.Properties.CacheControl = Properties.CacheControl;
                                                                                    to.Properties.Length = Properties.Length;
                                                                                    to.Properties.ContentMD5 = Properties.ContentMD5;
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                                );
                                        });
        }

        /// <summary>
        /// Determines whether the current instance of this blob exists.
        /// </summary>
        /// <returns><c>true</c>, the blob exists</returns>
        /// <remarks>
        /// This method basically checks for the existence of the blob by attempting to retrieve its
        /// properties and returns <c>false</c>, if the blob does not exist.
        /// </remarks>
        public bool Exists()
        {
            try
            {
                var result = false;
                this.RetryPolicy.Invoke(() =>
                                            {
                                                var request = BlobRequest.GetProperties(this.MakeRequestUri());
                                                this.Credentials.SignRequest(request);

                                                RequestHelper.SendRequest(request, response =>
                                                                                {
                                                                                    // Only a few properties are refreshed here.
                                                                                    // GetProperties updates the full set.
                                                                                    if (response.StatusCode == HttpStatusCode.OK)
                                                                                    {
                                                                                        this.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                                                                        this.Properties.Length = response.ContentLength;
                                                                                        this.Properties.ContentType = response.ContentType;
                                                                                        result = true;
                                                                                    }
                                                                                    else if (response.StatusCode != HttpStatusCode.NotFound &&
                                                                                             response.StatusCode != HttpStatusCode.Gone)
                                                                                    {
                                                                                        // Neither success, nor failure which indicates a non-existent blob
                                                                                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                                    }
                                                                                }
                                                        );
                                            });

                return result;
            }
            catch (AzureClientException ex)
            {
                // A missing blob can surface as a client exception rather than as a 404 response.
                // Under the root container, a BadRequest is also read as "does not exist", and any
                // other error is rethrown.
                if (ex.GetErrorCode() == AzureErrorCode.ResourceNotFound ||
                    ex.GetErrorCode() == AzureErrorCode.BlobNotFound ||
                    (ex.GetErrorCode() == AzureErrorCode.BadRequest && this.Container.IsRoot))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets information on the specified blob.
        /// </summary>
        /// <returns><c>false</c> if the blob does not exist</returns>
        public bool GetProperties()
        {
            try
            {
                var result = false;
                this.RetryPolicy.Invoke(() =>
                                            {
                                                var request = BlobRequest.GetProperties(this.MakeRequestUri());
                                                this.Credentials.SignRequest(request);

                                                RequestHelper.SendRequest(request, response =>
                                                                                {
                                                                                    if (response.StatusCode == HttpStatusCode.OK)
                                                                                    {
                                                                                        this.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                                                                        // Any blob type header other than PageBlob,
                                                                                        // including a missing one, is recorded as a block
                                                                                        // blob.
                                                                                        this.Properties.BlobType = "PageBlob".Equals(response.Headers["x-ms-blob-type"], StringComparison.OrdinalIgnoreCase) ? BlobType.PageBlob : BlobType.BlockBlob;
                                                                                        this.Properties.Length = response.ContentLength;
                                                                                        this.Properties.ContentType = response.ContentType;
                                                                                        this.Properties.ETag = response.Headers["ETag"];
                                                                                        this.Properties.ContentMD5 = response.Headers["Content-MD5"];
                                                                                        this.Properties.ContentEncoding = response.ContentEncoding;
                                                                                        this.Properties.ContentLanguage = response.Headers["Content-Language"];
                                                                                        this.Properties.CacheControl = response.Headers["Cache-Control"];
                                                                                        this.Properties.CopyId = response.Headers["x-ms-copy-id"];
                                                                                        this.Properties.CopySource = response.Headers["x-ms-copy-source"];
                                                                                        this.Properties.CopyStatusDescription = response.Headers["x-ms-copy-status-description"];

                                                                                        DateTime? copyCompletedAt;
                                                                                        // Each copy property is assigned only when its
                                                                                        // header parses, so after a failed parse the value
                                                                                        // from an earlier call stays in place.
                                                                                        if (DateTimeHelper.TryGetDateTimeFromHttpString(response.Headers["x-ms-copy-completion-time"], out copyCompletedAt))
                                                                                        {
                                                                                            this.Properties.CopyCompletedAt = copyCompletedAt;
                                                                                        }


                                                                                        CopyStatus copyStatus;
                                                                                        if (Enum.TryParse(response.Headers["x-ms-copy-status"], true, out copyStatus))
                                                                                        {
                                                                                            this.Properties.CopyStatus = copyStatus;
                                                                                        }

                                                                                        // The progress header has the form "copied/total".
                                                                                        // For example, "1048576/4194304" gives 1048576 bytes
                                                                                        // copied out of 4194304. Any other number of parts
                                                                                        // is ignored, while non-numeric parts make
                                                                                        // long.Parse throw.
                                                                                        if (!string.IsNullOrEmpty(response.Headers["x-ms-copy-progress"]))
                                                                                        {
                                                                                            var copyProgress = response.Headers["x-ms-copy-progress"].Split('/');
                                                                                            if (copyProgress.Length == 2)
                                                                                            {
                                                                                                this.Properties.CopyBytesSoFar = long.Parse(copyProgress[0]);
                                                                                                this.Properties.CopyBytesTotal = long.Parse(copyProgress[1]);
                                                                                            }
                                                                                        }

                                                                                        result = true;
                                                                                    }
                                                                                    else if (response.StatusCode != HttpStatusCode.NotFound &&
                                                                                             response.StatusCode != HttpStatusCode.Gone)
                                                                                    {
                                                                                        // Neither success, nor failure which indicates a non-existent blob
                                                                                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                                    }
                                                                                }
                                                        );
                                            });
                return result;
            }
            catch (AzureClientException ex)
            {
                // These are the same not-found rules as in Exists, so a missing blob returns false
                // instead of throwing.
                if (ex.GetErrorCode() == AzureErrorCode.ResourceNotFound ||
                    ex.GetErrorCode() == AzureErrorCode.BlobNotFound ||
                    (ex.GetErrorCode() == AzureErrorCode.BadRequest && this.Container.IsRoot))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Lists the snapshots.
        /// </summary>
        /// <returns>The snapshot List</returns>
        public IEnumerable<BlobProperties> ListSnapshots()
        {
            // Listing starts from an empty marker and repeats until the service returns no marker.
            // Because the method is an iterator, each page is fetched lazily as the caller
            // enumerates.
            var marker = string.Empty;

            do
            {
                var listingResult = this.Container.ListBlobsImpl(new ListingContext
                                                                     {
                                                                         Marker = marker,
                                                                         Prefix = this.Properties.Name,
                                                                         IncludeSnapshots = true
                                                                     });
                marker = listingResult.Marker;

                foreach (var b in listingResult.Blobs)
                {
                    if (b.Snapshot != null && string.CompareOrdinal(b.Name, this.Properties.Name) == 0)
                    {
                        yield return b;
                    }
                }
            }
            while (marker != null);
        }

        /// <summary>
        /// Creates the snapshot.
        /// </summary>
        public BlobProperties CreateSnapshot()
        {
            BlobProperties snapshot = null;

            this.RetryPolicy.Invoke(() =>
                                        {
                                            var request = BlobRequest.Snapshot(this.MakeRequestUri());
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.Created ||
                                                                                response.StatusCode == HttpStatusCode.OK)
                                                                            {
                                                                                var snapshotDateTime = DateTimeHelper.SnapshotStringToDateTime(response.Headers["x-ms-snapshot"]);

                                                                                // If the response carries no parsable snapshot time,
                                                                                // the method returns null even though the service
                                                                                // reported success.
                                                                                if (snapshotDateTime != null)
                                                                                {
                                                                                    // Apart from the ETag and the last-modified time,
                                                                                    // the snapshot's properties are copied from this
                                                                                    // blob's cached values, which may be stale if they
                                                                                    // were never refreshed.
                                                                                    snapshot = new BlobProperties(Properties.Name)
                                                                                                   {
                                                                                                       Snapshot = snapshotDateTime,
                                                                                                       Length = Properties.Length,
                                                                                                       BlobType = Properties.BlobType,
                                                                                                       CacheControl = Properties.CacheControl,
                                                                                                       ContentEncoding = Properties.ContentEncoding,
                                                                                                       ContentLanguage = Properties.ContentLanguage,
                                                                                                       ContentMD5 = Properties.ContentMD5,
                                                                                                       ContentType = Properties.ContentType,
                                                                                                       ETag = response.Headers["ETag"],
                                                                                                       LastModifiedUtc = response.LastModified.ToUniversalTime()
                                                                                                   };
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                                );
                                        });
            return snapshot;
        }

        /// <summary>
        /// Deletes the snapshot.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        public void DeleteSnapshot(DateTime? snapshot)
        {
            // A null snapshot deletes the base blob together with all of its snapshots, not just a
            // single snapshot.
            if (!snapshot.HasValue)
            {
                this.Delete();
            }
            else
            {
                this.DeleteImpl(snapshot, DeleteSnapshotsOption.None);
            }
        }

        /// <summary>
        /// Deletes this blob, along with any of its snapshots.
        /// </summary>
        public void Delete()
        {
            this.DeleteImpl(null, DeleteSnapshotsOption.Include);
        }

        private void DeleteImpl(DateTime? snapshot, DeleteSnapshotsOption deleteSnapshotOption)
        {
            // The response is read directly rather than through the shared request helper, so that
            // 404 and 410 errors can be caught and treated as success. This makes the delete
            // repeatable under retries.
            this.Container.RetryPolicy.Invoke(() =>
                                                  {
                                                      var request = BlobRequest.Delete(this.MakeRequestUri(), snapshot, deleteSnapshotOption);
                                                      this.Credentials.SignRequest(request);

                                                      try
                                                      {
                                                          // Disposing the response releases the connection
                                                          // even when the status check throws.
                                                          using (var response = (HttpWebResponse)request.GetResponse())
                                                          {
                                                              if (response.StatusCode != HttpStatusCode.OK &&
                                                                  response.StatusCode != HttpStatusCode.Accepted)
                                                              {
                                                                  throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                              }
                                                          }
                                                      }
                                                      catch (IOException ex)
                                                      {
                                                          // This type of exception means that the connection was forcibly closed by the
                                                          // remote host (can happen intentionally on the server side for load balancing).
                                                          throw new AzureServerException(AzureErrorCode.TransportError, TalraRo.AzureXplorer.Services.Properties.Resources.Error_ConnectionLost, 0, ex);
                                                      }
                                                      catch (TimeoutException tex)
                                                      {
                                                          // Convert to one our exceptions
                                                          throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.AzureXplorer.Services.Properties.Resources.Error_Timeout, HttpStatusCode.RequestTimeout, tex);
                                                      }
                                                      catch (WebException wex)
                                                      {
                                                          // Anything with a response type other than 404 NotFound or 410 Gone should still throw an exception
                                                          if (wex.Response != null)
                                                          {
                                                              var statusCode = ((HttpWebResponse)wex.Response).StatusCode;

                                                              // A blob that is already gone, perhaps removed by an
                                                              // earlier attempt of this retry, counts as
                                                              // successfully deleted.
                                                              if (statusCode == HttpStatusCode.NotFound ||
                                                                  statusCode == HttpStatusCode.Gone)
                                                              {
                                                                  // Ignored, blob already deleted
                                                                  return;
                                                              }

                                                              throw ExceptionHelper.TranslateWebException(wex);
                                                          }

                                                          throw ExceptionHelper.TranslateWebException(wex);
                                                      }
                                                  });
        }

        /// <summary>
        /// Returns all user-defined metadata for this blob.
        /// </summary>
        /// <returns>The metadata for this blob</returns>
        public NameValueCollection GetMetadata()
        {
            NameValueCollection metadata = null;

            this.RetryPolicy.Invoke(() =>
                                        {
                                            var request = BlobRequest.GetMetadata(this.MakeRequestUri());
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.OK)
                                                                            {
                                                                                // Only headers carrying the user metadata prefix are
                                                                                // returned. If a retry attempt fails, the value from
                                                                                // the last successful attempt is what the method
                                                                                // returns.
                                                                                metadata = Response.GetMetadata(response, "x-ms-meta-");
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                            );
                                        });
            return metadata;
        }

        /// <summary>
        /// Sets the blob's metadata from the specified values.
        /// </summary>
        /// <param name="metadata">The user-defined metadata to set for this blob</param>
        public void SetMetadata(NameValueCollection metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            this.RetryPolicy.Invoke(() =>
                                        {
                                            // The request sends the whole collection as the blob's
                                            // metadata. Only the ETag and the last-modified time
                                            // are refreshed locally.
                                            var request = BlobRequest.SetMetadata(this.MakeRequestUri(), metadata);
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.OK)
                                                                            {
                                                                                Properties.ETag = response.Headers["ETag"];
                                                                                Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                                );
                                        });
        }

        public abstract void Put(Stream stream);

        /// <summary>
        /// Uploads the contents of a file to a realized block blob.
        /// </summary>
        /// <param name="path">The file to read from</param>
        public void Put(string path)
        {
            this.Put(path, false, null);
        }

        public abstract void Put(string path, bool createNew, Func<long, bool> progressCallback);

        /// <summary>
        /// Retrieves an enumerable collection of blocks for this blob.
        /// </summary>
        /// <param name="snapshot">Date and time of the snapshot, if retrieving the block list for a snapshot.</param>
        /// <returns>The list of committed blocks</returns>
        public List<ListBlockItem> GetCommittedBlockList(DateTime? snapshot)
        {
            return this.GetBlockListImpl(snapshot, BlockListType.Committed);
        }

        /// <summary>
        /// Retrieves an enumerable collection of blocks for a block blob that are currently uncommitted.
        /// </summary>
        /// <returns>The list of uncommitted blocks</returns>
        public List<ListBlockItem> GetUncommittedBlockList()
        {
            return this.GetBlockListImpl(null, BlockListType.Uncommitted);
        }

        private List<ListBlockItem> GetBlockListImpl(DateTime? snapshot, BlockListType blockListType)
        {
            // This range check assumes that Committed through All are the lowest and highest
            // values of the enum.
            if (blockListType < BlockListType.Committed || blockListType > BlockListType.All)
            {
                throw new ArgumentOutOfRangeException("blockListType");
            }

            var blocks = new List<ListBlockItem>();

            this.RetryPolicy.Invoke(() =>
                                        {
                                            var uri = this.MakeRequestUri();
                                            var request = BlobRequest.GetBlockList(uri, snapshot, blockListType);
                                            this.Credentials.SignRequest(request);

                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.OK)
                                                                            {
                                                                                blocks = BlobResponse.GetBlockListFromResponse(response);
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        });
                                        });
            return blocks;
        }

        /// <summary>
        /// Downloads the specified blob into the given stream.
        /// </summary>
        /// <param name="account">Account that owns the the blob.</param>
        /// <param name="absoluteUri">The absolute URI of the blob, optionally including a snapshot.</param>
        /// <param name="stream">The stream that receives the contents of the blob.</param>
        public static void Get(IStorageAccount account, string absoluteUri, Stream stream)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            if (string.IsNullOrEmpty(absoluteUri))
            {
                throw new ArgumentNullException("absoluteUri");
            }

            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The starting position is recorded once, so every retry rewinds the stream and
            // overwrites any partial data. A stream that cannot seek is not rewound, so a retry
            // appends after the bytes already written.
            var originalPosition = stream.CanSeek ? stream.Position : 0;

            // With zero retries configured, the request is attempted exactly once.
            var retryPolicy = account.Retries > 0 ? RetryPolicies.RetryN(account.Retries) : new RetryPolicy(RetryPolicies.NoRetry);
            retryPolicy.Invoke(() =>
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }
                var request = BlobRequest.Get(new Uri(absoluteUri), null);
                // The absolute URI may point at a snapshot. The request is signed with the given
                // account's key, independently of any container instance.
                var credentials = new SharedKeyCredentials(account.AccountName, Convert.FromBase64String(account.AccountKey));
                credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var contentMD5 = response.Headers["Content-MD5"];
                            using (var responseStream = response.GetResponseStream())
                            {
                                var bytesCopied = StreamHelper.CopyStream(responseStream, stream, contentMD5);

                                // If fewer bytes arrive than the declared content length, this is
                                // raised as a timeout so the retry policy tries the whole download
                                // again.
                                if (bytesCopied < response.ContentLength)
                                {
                                    throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.AzureXplorer.Services.Properties.Resources.Error_DataIncomplete, HttpStatusCode.RequestTimeout);
                                }
                            }
                        }
                        else
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                );
            });
        }

        /// <summary>
        /// Downloads the realized blob, including any metadata and properties stored on the server.
        /// </summary>
        /// <param name="stream"> that receives the contents of the blob.</param>
        /// <param name="progressCallback">Callback method to update download progress. Returns whether task should abort or not.</param>
        public void Get(Stream stream, Func<long, bool> progressCallback)
        {
            this.Get(stream, null, progressCallback);
        }

        /// <summary>
        /// Downloads the realized blob, including any metadata and properties stored on the server.
        /// </summary>
        /// <param name="stream"> that receives the contents of the blob.</param>
        /// <param name="snapshot">The snapshot identifier.</param>
        /// <param name="progressCallback">Callback method to update download progress. Returns whether task should abort or not.</param>
        public virtual void Get(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            this.GetChunked(stream, snapshot, progressCallback);
        }

        protected void GetChunked(Stream stream, Func<long, bool> progressCallback)
        {
            this.GetChunked(stream, null, progressCallback);
        }

        protected abstract void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback);

        /// <summary>
        /// Sets the specified blob properties.
        /// </summary>
        /// <param name="properties">The properties to set.</param>
        public void SetProperties(BlobProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            // The caller's object supplies the values that are sent. On success only the content
            // headers and the ETag are copied back, while Length and MD5 keep their cached values.
            this.RetryPolicy.Invoke(() =>
                                        {
                                            var request = BlobRequest.SetProperties(this.MakeRequestUri(), properties);
                                            this.Credentials.SignRequest(request);
                                            RequestHelper.SendRequest(request, response =>
                                                                        {
                                                                            if (response.StatusCode == HttpStatusCode.OK)
                                                                            {
                                                                                Properties.ETag = response.Headers["ETag"];
                                                                                Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                                                                                Properties.ContentType = properties.ContentType;
                                                                                Properties.ContentEncoding = properties.ContentEncoding;
                                                                                Properties.ContentLanguage = properties.ContentLanguage;
                                                                                Properties.CacheControl = properties.CacheControl;
                                                                            }
                                                                            else
                                                                            {
                                                                                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                                                                            }
                                                                        }
                                                );
                                        });
        }

        /// <summary>
        /// These keys must match the ones read by the serialization constructor. The name and the
        /// tag are not stored, and the name is rebuilt from the properties.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Parent", this.Parent);
            info.AddValue("Container", this.Container);
            info.AddValue("Properties", this.Properties);
        }
        #endregion
    }
}
