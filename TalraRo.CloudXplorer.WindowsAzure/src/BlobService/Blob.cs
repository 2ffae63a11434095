/*
 * Represents one blob in a storage container and carries out the blob service operations on it:
 * download, chunk upload, leases, server-side copy, snapshots, deletion, metadata and properties.
 * Most operations follow the same path. A request is built by BlobRequest against the URI from
 * MakeRequestUri, signed with the container's shared key credentials, and sent through
 * RequestHelper inside the container's retry policy. A response callback then checks the status
 * code and writes results back into the shared Properties object. DownloadData and UploadData each
 * move one chunk and are meant to run inside a parallel loop, so they report progress through
 * _ParallelState and cancel through ParallelLoopState without any retry of their own. Subclasses
 * supply the actual chunked download and the Put uploads.
 */
namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Collections.Specialized;
    using System.Runtime.Serialization;
    using System.Threading.Tasks;
    using TalraRo.CloudXplorer.Common.Storage;

    /// <summary>
    /// An abstract base class for <see cref="BlockBlob"/> and <see cref="PageBlob"/>.
    /// </summary>
    [Serializable]
    public abstract class Blob : IBlobItem, ISerializable
    {
        /// <summary>
        /// Server-side state of the blob as last seen by this client. Its Name is the full blob
        /// name within the container. Most operations overwrite fields here from response headers,
        /// so it tracks the latest known ETag, times, lengths, content headers and lease state.
        /// </summary>
        public BlobProperties Properties { get; private set; }

        /// <summary>
        /// Gets the container that this blob belongs to.
        /// </summary>
        public Container Container { get; private set; }

        /// <summary>
        /// Gets the parent directory tree of the blob.
        /// </summary>
        /// <value>The parent directory tree which this blob belongs to or null if the blob is top level</value>
        public BlobDirectory Parent { get; private set; }

        /// <summary>
        /// Gets the blob name.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Delegates to the container, so every instance operation on blobs of one container shares
        /// that container's retry policy.
        /// </summary>
        internal RetryPolicy RetryPolicy
        {
            get { return Container.RetryPolicy; }
        }

        /// <summary>
        /// The container's shared key credentials, used to sign almost every request this class
        /// sends.
        /// </summary>
        internal SharedKeyCredentials Credentials
        {
            get { return Container.Credentials; }
        }


        /// <summary>
        /// Implemented by each subclass to download the whole blob or a snapshot into the stream.
        /// The public Get overloads route here.
        /// </summary>
        protected abstract void GetChunked(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback);

        /// <summary>
        /// Used for blobs that sit at the top of the container, with no enclosing directory.
        /// </summary>
        internal Blob(Container container, BlobProperties properties) : this(container, null, properties) { }

        /// <summary>
        /// Name is derived from the full name through GetName, so properties must not be null and
        /// must already carry the blob name.
        /// </summary>
        internal Blob(Container container, BlobDirectory parent, BlobProperties properties)
        {
            Parent = parent;
            Container = container;
            Properties = properties;
            Name = properties.Name.GetName();
        }

        /// <summary>
        /// Reads back the three values GetObjectData writes. Name is recomputed from Properties
        /// rather than stored, so it always matches the full name.
        /// </summary>
        protected Blob(SerializationInfo info, StreamingContext context)
        {
            Parent = (BlobDirectory)info.GetValue("Parent", typeof(BlobDirectory));
            Container = (Container)info.GetValue("Container", typeof(Container));
            Properties = (BlobProperties)info.GetValue("Properties", typeof(BlobProperties));
            Name = Properties.Name.GetName();
        }

        /// <summary>
        /// Gets a value indicating whether this item is a placeholder.
        /// </summary>
        public bool IsPlaceHolder { get { return string.CompareOrdinal("$$$.$$$", Name) == 0; } }

        /// <summary>
        /// The full blob name within the container, including any directory prefix, whereas Name is
        /// only what GetName extracts from it.
        /// </summary>
        public string AbsolutePath
        {
            get { return Properties.Name; }
        }

        /// <summary>
        /// Free slot for caller data. GetObjectData does not write it, so it is lost across
        /// serialization.
        /// </summary>
        public object Tag
        {
            get;
            set;
        }

        /// <summary>
        /// Joins the container URI and the full blob name with a slash; for a container Uri "X" and
        /// name "a/b.txt" the result is "X/a/b.txt".
        /// </summary>
        public string Uri
        {
            get { return string.Join("/", Container.Uri, Properties.Name); }
        }

        /// <summary>
        /// Two blobs are equal when their full names compare equal under the current culture and
        /// they share the same location. If both have a parent the parents decide, if neither has
        /// one the containers decide, and a parent on only one side makes them unequal. Objects
        /// that are not Blob fall back to object equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            Blob blob = obj as Blob;
            if (blob != null)
            {
                if (String.Compare(Properties.Name, blob.Properties.Name, StringComparison.CurrentCulture) != 0) { return false; }
                if (Parent == null && blob.Parent != null || Parent != null && blob.Parent == null) { return false; }
                if (Parent != null) { return Parent.Equals(blob.Parent); }
                return Container.Equals(blob.Container);
            }
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Hashes the same location Equals uses, the parent when there is one and otherwise the
            // container, and XORs in the full name's hash.
            return (Parent == null ? Container.GetHashCode() : Parent.GetHashCode()) ^ Properties.Name.GetHashCode();
        }

        /// <summary>
        /// Get relative path.
        /// </summary>
        /// <param name="parent"> Parent container or directory to resolve in.</param>
        public string GetRelativePath(object parent)
        {
            // Without a resolving parent only the blob's own name is returned.
            if (parent == null)
            {
                return Name;
            }
            // Relative to a container the full blob name is already the relative path.
            if (parent is Container)
            {
                return AbsolutePath;
            }

            if (parent is BlobDirectory)
            {
                var blobDirectory = (BlobDirectory)parent;
                string prefix = blobDirectory.Prefix;
                // Strips the directory prefix; with prefix "photos/" and name "photos/raw/a.jpg"
                // the result is "raw/a.jpg". A name equal to the prefix, or one outside it, yields
                // null.
                if (Properties.Name.Length > prefix.Length && Properties.Name.StartsWith(prefix, StringComparison.CurrentCulture))
                {
                    return Properties.Name.Substring(prefix.Length);
                }
                return null;
            }
            // Any other parent type cannot resolve the blob and yields null.
            return null;
        }

        protected Uri MakeRequestUri()
        {
            // The URI names only account, container and blob. Snapshot, lease and copy details are
            // added by the BlobRequest builders.
            return UriHelper.CreateRequestUri(Container.Account, Container.Properties.Name, Properties.Name);
        }


        /// <summary>
        /// Throws operation cancelled exception.
        /// </summary>
        protected void ThrowCancelled()
        {
            // Cancellation is reported as a client exception with UserCanceled and a
            // RequestTimeout status. The chunk methods' catch blocks use the same pair when an
            // aborted request surfaces as a WebException.
            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
        }

        /// <summary>
        /// Downloads the data.
        /// </summary>
        /// <param name="stream">The target stream to receive the data</param>
        /// <param name="snapshot">The snapshot that specifies the snapshot to retrieve. Pass <c>null</c> to get data of the base blob.</param>
        /// <param name="offset">The start offset in bytes</param>
        /// <param name="nBytes">Size of data in bytes to download</param>
        /// <param name="eTagIfMatch">Etag that specifies that the operation should succeed only if the blob exists and has this ETag.</param>
        internal void DownloadData(Stream stream, DateTime? snapshot, long offset, long nBytes, string eTagIfMatch, ParallelLoopState state, _ParallelState context, int parallelIndex)
        {
            // Downloads one byte range for a parallel transfer. There is no retry here; a failure
            // propagates to the parallel loop that called it. A null context is allowed and only
            // disables progress reporting.
            var request = BlobRequest.GetChunked(MakeRequestUri(), snapshot, eTagIfMatch, offset, nBytes);
            Credentials.SignRequest(request);
            // Skips sending when another iteration has already stopped the loop.
            if (state.IsStopped)
            {
                ThrowCancelled();
            }
            RequestHelper.SendRequest(request, response =>
            {
                // The loop may have been stopped while this request was in flight, so it is
                // checked again before any data is copied.
                if (state.IsStopped)
                {
                    ThrowCancelled();
                }
                // 206 is the normal reply to a range request. 200 is also taken, for a reply that
                // carries the whole blob.
                if (response.StatusCode == HttpStatusCode.OK || response.StatusCode == HttpStatusCode.PartialContent)
                {
                    // The service's Content-MD5 header, possibly null, is handed to CopyStream
                    // together with the target offset so the bytes land at their position in the
                    // shared stream.
                    string contentMD5 = response.Headers["Content-MD5"];
                    bool aborted = false;
                    try
                    {
                        long bytesCopied;
                        using (var responseStream = response.GetResponseStream())
                        {
                            bytesCopied = responseStream.CopyStream(stream, offset, contentMD5,
                                bytes => aborted = (context != null && context.SetProgress(parallelIndex, bytes)) || state.IsStopped);

                            // Stopping the loop tells the other chunks to give up. Aborting the
                            // request releases the connection. Failures from either are swallowed
                            // so the cancellation exception is what the caller sees.
                            if (aborted)
                            {
                                try
                                {
                                    state.Stop();
                                    request.Abort();
                                }
                                catch (Exception) { /* absorbing exception */ }
                                ThrowCancelled();
                            }
                        }
                        // Guards against a connection that ended early; for nBytes 4194304 and
                        // bytesCopied 1000000 a DataIncomplete timeout error is thrown. A size of
                        // zero or less skips the check.
                        if (nBytes > 0L && bytesCopied < nBytes)
                        {
                            throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.DataIncomplete, HttpStatusCode.RequestTimeout);
                        }
                    }
                    catch (WebException) // probably aborted
                    {
                        // Aborting the request makes the stream throw a WebException. When this
                        // code did the abort, that is reported as a user cancellation; any other
                        // WebException is rethrown unchanged.
                        if (aborted)
                        {
                            throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout);
                        }

                        throw;
                    }
                }
                else
                {
                    // Any other status is turned into the exception ExceptionHelper builds from
                    // the response.
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Acquires a lease on the blob.
        /// </summary>
        /// <param name="duration">The duration, in seconds, of the lease, or <c>-1</c> for an infinite lease.</param>
        /// <returns>A string containing the lease ID.</returns>
        public string AcquireLease(int duration)
        {
            // Filled in by the response callback. It stays null if the response lacks the lease id
            // header.
            string leaseId = null;
            // Each retry attempt builds and signs a new request, because the whole lambda runs
            // again.
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.AcquireLease(MakeRequestUri(), duration);
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    // Both Created and Accepted count as a successful acquire.
                    if (response.StatusCode != HttpStatusCode.Created && response.StatusCode != HttpStatusCode.Accepted)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                    // The local lease state changes only after a successful reply, so Properties
                    // still shows the old state if the call throws.
                    Properties.LeaseState = LeaseState.Leased;
                    leaseId = response.Headers["x-ms-lease-id"];
                });
            });
            return leaseId;
        }

        /// <summary>
        /// Breaks the current lease on the blob.
        /// </summary>
        public void BreakLease()
        {
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.BreakLease(MakeRequestUri());
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    // Only Accepted counts as a successful break.
                    if (response.StatusCode != HttpStatusCode.Accepted)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                    // Recorded locally as Broken.
                    Properties.LeaseState = LeaseState.Broken;
                });
            });
        }

        /// <summary>
        /// Releases a lease on the blob.
        /// </summary>
        /// <param name="leaseId">The lease ID.</param>
        public void ReleaseLease(string leaseId)
        {
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.ReleaseLease(MakeRequestUri(), leaseId);
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    // Only OK counts as a successful release.
                    if (response.StatusCode != HttpStatusCode.OK)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                    // Recorded locally as Available, so a new lease can be acquired.
                    Properties.LeaseState = LeaseState.Available;
                });
            });
        }

        /// <summary>
        /// Asks the service to abort a pending server-side copy into this blob. An empty id is
        /// rejected with the same ArgumentNullException as a null one.
        /// </summary>
        public void AbortExtendedCopy(string copyId)
        {
            if (string.IsNullOrEmpty(copyId))
            {
                throw new ArgumentNullException("copyId");
            }
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.AbortExtendedCopy(MakeRequestUri(), copyId);
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    // Conflict is accepted alongside 204, 202 and 200, so a Conflict reply does
                    // not raise an error.
                    if (response.StatusCode != HttpStatusCode.NoContent
                        && response.StatusCode != HttpStatusCode.Accepted
                        && response.StatusCode != HttpStatusCode.OK
                        && response.StatusCode != HttpStatusCode.Conflict)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
        }

        /// <summary>
        /// Starts a server-side copy of this blob, or of its snapshot, into the target blob. The
        /// target may belong to a different account: the source is reached through a read-only
        /// shared access signature, and the request is signed with the destination account's key.
        /// It returns the copy id only while the copy is still pending, and null otherwise.
        /// </summary>
        public string ExtendedCopy(Blob to)
        {
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }
            string copyId = null;
            RetryPolicy.Invoke(() =>
            {
                // Read access on this blob only. The window runs from fifteen minutes before now
                // to fifteen minutes after, so the signature is already valid when sent and lasts
                // about half an hour.
                var sas = new SharedAccessSignature()
                {
                    ObjectType = SharedAccessSignatureObjectType.Blob,
                    Permissions = SharedAccessPermissions.Read,
                    StartTime = DateTime.UtcNow.AddMinutes(-15),
                    ExpiryTime = DateTime.UtcNow.AddMinutes(15)
                };

                // The request goes to the destination URI and names the source by account,
                // container, blob name and snapshot, together with the signature created for this
                // blob.
                var request = BlobRequest.ExtendedCopy(to.MakeRequestUri(), Container.Account, Container.Name, Properties.Name, Properties.Snapshot, sas.Create(this));

                var account = to.Container.Account;
                // The signing key comes from the destination account's base64 key.
                // Convert.FromBase64String throws FormatException if that key is not valid base64.
                var credentials = new SharedKeyCredentials(account.AccountInfo.AccountName, Convert.FromBase64String(account.AccountInfo.AccountKey));

                credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.Accepted)
                    {
                        // On Accepted the target's local properties are updated: the new ETag and
                        // time come from the response, and the content fields come from this
                        // blob's local Properties, not from the service.
                        to.Properties.ETag = response.Headers["ETag"];
                        to.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                        to.Properties.ContentType = Properties.ContentType;
                        to.Properties.ContentEncoding = Properties.ContentEncoding;
                        to.Properties.ContentLanguage = Properties.ContentLanguage;
                        to.Properties.CacheControl = Properties.CacheControl;
                        to.Properties.Length = Properties.Length;
                        to.Properties.ContentMD5 = Properties.ContentMD5;

                        CopyStatus status;
                        // The copy status header is parsed case-insensitively. Only Pending yields
                        // a copy id; Success, Failed, another value or a missing header all leave
                        // copyId null.
                        if (Enum.TryParse(response.Headers["x-ms-copy-status"], true, out status))
                        {
                            switch (status)
                            {
                                case CopyStatus.Success:
                                    break;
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
                });
            });
            return copyId;
        }

        /// <summary>
        /// Copies this blob to another blob.
        /// </summary>
        /// <param name="to">The target blob to receive the data.</param>
        public void Copy(Blob to)
        {
            // Copies the snapshot this instance represents, or the base blob when
            // Properties.Snapshot is null.
            CopyImpl(to, Properties.Snapshot);
        }

        /// <summary>
        /// Copies a snapshot over the blob itself. Because CopyImpl leaves the content fields alone
        /// when copying onto itself, the optional properties are applied afterwards to bring the
        /// local copy in line with the promoted snapshot.
        /// </summary>
        public void Promote(DateTime? snapshot, BlobProperties properties)
        {
            CopyImpl(this, snapshot);
            if (properties != null)
            {
                Properties.ContentType = properties.ContentType;
                Properties.ContentEncoding = properties.ContentEncoding;
                Properties.ContentLanguage = properties.ContentLanguage;
                Properties.CacheControl = properties.CacheControl;
                Properties.Length = properties.Length;
                Properties.ContentMD5 = properties.ContentMD5;
            }
        }

        /// <summary>
        /// Synchronous service-side copy into the target, expected to finish with 201 Created.
        /// </summary>
        private void CopyImpl(Blob to, DateTime? snapshot)
        {
            if (to == null)
            {
                throw new ArgumentNullException("to");
            }
            RetryPolicy.Invoke(() =>
            {
                // The request targets the destination URI, names the source by account name,
                // container, blob and snapshot, and is signed with this blob's container
                // credentials rather than the destination's.
                var request = BlobRequest.Copy(to.MakeRequestUri(), Container.Account.AccountInfo.AccountName, Container.Name, Properties.Name, snapshot);
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.Created)
                    {
                        // The target always gets the new ETag and last-modified time from the
                        // response.
                        to.Properties.ETag = response.Headers["ETag"];
                        to.Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                        // When copying onto itself, content fields would only be copied onto
                        // themselves, so they are left for Promote to set.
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
                });
            });
        }

        /// <summary>
        /// Gets a value indicating whether the blob exists.
        /// </summary>
        /// <returns><c>true</c> if the blob exists, otherwise <c>false</c>.</returns>
        public bool Exists()
        {
            // Issues the properties request. A 200 refreshes the last-modified time, length and
            // content type and yields true, 404 and 410 yield false, and any other status throws.
            try
            {
                bool result = false;
                RetryPolicy.Invoke(() =>
                {
                    var request = BlobRequest.GetProperties(MakeRequestUri());
                    Credentials.SignRequest(request);
                    RequestHelper.SendRequest(request, response =>
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                            Properties.Length = response.ContentLength;
                            Properties.ContentType = response.ContentType;
                            result = true;
                        }
                        else if ((response.StatusCode != HttpStatusCode.NotFound) && (response.StatusCode != HttpStatusCode.Gone))
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    });
                });
                return result;
            }
            catch (AzureClientException ex)
            {
                // Not-found error codes from a client exception also mean false, and so does
                // BadRequest on the root container.
                if (ex.GetErrorCode() == AzureErrorCode.ResourceNotFound || ex.GetErrorCode() == AzureErrorCode.BlobNotFound || 
                    (ex.GetErrorCode() == AzureErrorCode.BadRequest && Container.IsRoot))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Retrieves the attributes of the blob.
        /// </summary>
        /// <returns><c>true</c> if the blob exists. Otherwise, the method returns <c>false</c> and the blob properties are not retieved.</returns>
        /// <remarks>This API issues a HEAD request and reads back blob properties.</remarks>
        public bool GetProperties()
        {
            // Same request and outcome rules as Exists, but a 200 refreshes every property the
            // response headers carry, including copy progress.
            try
            {
                var result = false;
                RetryPolicy.Invoke(() =>
                {
                    var request = BlobRequest.GetProperties(MakeRequestUri());
                    Credentials.SignRequest(request);
                    RequestHelper.SendRequest(request, response =>
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                            // A case-insensitive "PageBlob" header selects PageBlob. Any other
                            // value, including a missing header, becomes BlockBlob.
                            Properties.BlobType = "PageBlob".Equals(response.Headers["x-ms-blob-type"], StringComparison.OrdinalIgnoreCase) ? BlobType.PageBlob : BlobType.BlockBlob;
                            Properties.Length = response.ContentLength;
                            Properties.ContentType = response.ContentType;
                            Properties.ETag = response.Headers["ETag"];
                            Properties.ContentMD5 = response.Headers["Content-MD5"];
                            Properties.ContentEncoding = response.ContentEncoding;
                            Properties.ContentLanguage = response.Headers["Content-Language"];
                            Properties.CacheControl = response.Headers["Cache-Control"];

                            Properties.CopyId = response.Headers["x-ms-copy-id"];
                            Properties.CopySource = response.Headers["x-ms-copy-source"];
                            Properties.CopyStatusDescription = response.Headers["x-ms-copy-status-description"];
                            DateTime? completedTime;
                            // The completion time is only overwritten when the header parses, so a
                            // missing header leaves the previous value in place.
                            if (response.Headers["x-ms-copy-completion-time"].TryGetDateTimeFromHttpString(out completedTime))
                            {
                                Properties.CopyCompletedAt = completedTime;
                            }

                            CopyStatus status;
                            // The copy status is updated only when the header names a known
                            // CopyStatus value.
                            if (Enum.TryParse(response.Headers["x-ms-copy-status"], true, out status))
                            {
                                Properties.CopyStatus = status;
                            }

                            if (!string.IsNullOrEmpty(response.Headers["x-ms-copy-progress"]))
                            {
                                // The progress header has the form done/total; "1024/4096" sets
                                // 1024 bytes copied of 4096. Values that do not split into exactly
                                // two parts are ignored, and long.Parse throws on non-numeric
                                // parts.
                                var x = response.Headers["x-ms-copy-progress"].Split('/');
                                if (x.Length == 2)
                                {
                                    Properties.CopyBytesSoFar = long.Parse(x[0]);
                                    Properties.CopyBytesTotal = long.Parse(x[1]);
                                }
                            }
                            
                            result = true;
                        }
                        else if ((response.StatusCode != HttpStatusCode.NotFound) && (response.StatusCode != HttpStatusCode.Gone))
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    });
                });
                return result;
            }
            catch (AzureClientException ex)
            {
                if (ex.GetErrorCode() == AzureErrorCode.ResourceNotFound || ex.GetErrorCode() == AzureErrorCode.BlobNotFound ||
                    (ex.GetErrorCode() == AzureErrorCode.BadRequest && Container.IsRoot))
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets a sequence of snapshots of the blob.
        /// </summary>
        public IEnumerable<BlobProperties> ListSnapshots()
        {
            // Lazy iterator. Listing requests are sent only as the caller enumerates, one page per
            // loop, starting from an empty marker.
            var marker = string.Empty;
            while (true)
            {
                // Listing by the full name as prefix also returns other blobs whose names merely
                // start with it, so the results are filtered below.
                var response = Container.ListBlobsImpl(new ListingContext
                {
                    Marker = marker,
                    Prefix = Properties.Name,
                    Includes = ListingInclude.IncludeSnapshots
                });
                marker = response.Marker;
                foreach (var blob in response.Blobs)
                {
                    // Keeps only snapshots of exactly this name. With name "a.txt", entries for
                    // "a.txt.bak" and the base blob itself, whose Snapshot is null, are dropped.
                    if (blob.Snapshot != null && string.CompareOrdinal(blob.Name, Properties.Name) == 0)
                    {
                        yield return blob;
                    }
                }
                // A null marker means the last page has been read.
                if (marker == null)
                {
                    yield break;
                }
            }
        }

        /// <summary>
        /// Creates a snapshot and returns its properties, or null when the snapshot header cannot
        /// be turned into a time. Length, type and content fields are copied from the local
        /// Properties, so they are only as current as the last refresh.
        /// </summary>
        public BlobProperties CreateSnapshot()
        {
            BlobProperties snapshot = null;
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.Snapshot(MakeRequestUri());
                Credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if ((response.StatusCode != HttpStatusCode.OK) && (response.StatusCode != HttpStatusCode.Created))
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }

                    // The snapshot time from the header identifies the new snapshot and becomes
                    // its Snapshot value.
                    var dt = DateTimeHelper.SnapshotStringToDateTime(response.Headers["x-ms-snapshot"]);
                    if (dt != null)
                    {
                        snapshot = new BlobProperties(Properties.Name)
                        {
                            Snapshot = dt.Value,
                            Length = Properties.Length,
                            BlobType = Properties.BlobType,
                            CacheControl = Properties.CacheControl,
                            ContentEncoding = Properties.ContentEncoding,
                            ContentLanguage = Properties.ContentLanguage,
                            ContentMD5 = Properties.ContentMD5,
                            ContentType = Properties.ContentType,
                            ETag = response.Headers["ETag"],
                            LastModifiedUtc = response.LastModified.ToUniversalTime(),
                        };
                    }
                });
            });
            return snapshot;
        }

        /// <summary>
        /// Deletes a snapshot of the blob.
        /// </summary>
        /// <param name="snapshot">The snapshot to delete.</param>
        public void DeleteSnapshot(DateTime? snapshot)
        {
            if (snapshot == null)
            {
                // if no snapshot is specified, both the blob and its snapshots will be deleted
                Delete();
            }
            else
            {
                // Deletes only the named snapshot and leaves the base blob and other snapshots in
                // place.
                DeleteImpl(snapshot, DeleteSnapshotsOption.None);
            }
        }

        /// <summary>
        /// Deletes the blob and its snapshots.
        /// </summary>
        public void Delete()
        {
            // Passing no snapshot together with Include removes the base blob and every snapshot
            // in one request.
            DeleteImpl(null, DeleteSnapshotsOption.Include);
        }

        /// <summary>
        /// Sends the request directly instead of through RequestHelper so it can treat 404 and 410
        /// as success. Deleting a blob that is already gone therefore does nothing.
        /// </summary>
        private void DeleteImpl(DateTime? snapshot, DeleteSnapshotsOption deleteSnapshotOption)
        {
            Container.RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.Delete(MakeRequestUri(), snapshot, deleteSnapshotOption);
                Credentials.SignRequest(request);

                try
                {
                    // The response is disposed so its connection is released even when the status
                    // check throws.
                    using (var response = (HttpWebResponse)request.GetResponse())
                    {
                        if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted)
                        {
                            throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                        }
                    }
                }
                catch (IOException inner)
                {
                    // Transport-level failures are mapped to service exceptions: IOException to a
                    // lost-connection TransportError, and TimeoutException to ServiceTimeout.
                    throw new AzureServerException(AzureErrorCode.TransportError, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.ConnectionLost, default(HttpStatusCode), inner);
                }
                catch (TimeoutException inner)
                {
                    throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, inner);
                }
                catch (WebException ex)
                {
                    // A WebException carrying a response is checked for 404 and 410 first; any
                    // other status, or a WebException without a response, goes through
                    // TranslateWebException.
                    if (ex.Response != null)
                    {
                        HttpStatusCode statusCode = ((HttpWebResponse)ex.Response).StatusCode;
                        if ((statusCode == HttpStatusCode.NotFound) || (statusCode == HttpStatusCode.Gone))
                        {
                            // Returning from the lambda ends this attempt as a success, so the
                            // retry policy does not try again.
                            return;
                        }
                        throw ExceptionHelper.TranslateWebException(ex);
                    }
                    throw ExceptionHelper.TranslateWebException(ex);
                }
            });
        }

        /// <summary>
        /// Gets user-defined metadata name-value pairs. 
        /// </summary>
        public NameValueCollection GetMetadata()
        {
            NameValueCollection metadata = null;
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.GetMetadata(MakeRequestUri());
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Metadata comes from the response headers that start with x-ms-meta-, as
                        // collected by Response.GetMetadata.
                        metadata = Response.GetMetadata(response, "x-ms-meta-");
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
            return metadata;
        }

        /// <summary>
        /// Sets user-defined metadata name-value pairs. 
        /// </summary>
        /// <param name="metadata">The metadata name-value pairs to be set on the blob.</param>
        public void SetMetadata(NameValueCollection metadata)
        {
            // Null is rejected, but an empty collection is passed on to the request builder as is.
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }
            RetryPolicy.Invoke(() =>
            {
                var request = BlobRequest.SetMetadata(MakeRequestUri(), metadata);
                Credentials.SignRequest(request);
                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // The new ETag and time are stored so later conditional requests match the
                        // updated blob.
                        Properties.ETag = response.Headers["ETag"];
                        Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
        }

        /// <summary>
        /// Uploads a file to a blob.
        /// </summary>
        /// <param name="path">A file path.</param>
        public void Put(string path)
        {
            // Uploads without the createNew option and without progress reporting.
            Put(path, false, null);
        }

        /// <summary>
        /// Uploads a source stream chunk to a blob.
        /// </summary>
        /// <param name="stream">The source stream to upload.</param>
        /// <param name="offset">The start offset from the source.</param>
        /// <param name="length">Size of the data to upload.</param>
        /// <param name="blockId">The block id to upload. Should be null if this is a page blob.</param>
        internal void UploadData(Stream stream, long offset, long length, string blockId, ParallelLoopState state, _ParallelState context, int parallelIndex)
        {
            // An upload without a block id writes into the shared Properties. A block upload
            // builds its own properties object with only the blob type, so parallel blocks do not
            // overwrite each other's ContentMD5.
            var blobProperties = string.IsNullOrEmpty(blockId) ?
                    Properties : new BlobProperties("properties") { BlobType = Properties.BlobType };
            // The hash covers exactly the chunk from offset for length bytes, which is what is
            // sent.
            var contentMD5 = IntegrityVerificationHelper.ComputeHash(stream, offset, length);

            HttpWebRequest request;
            // Several parallel chunks can share one Properties object. Locking keeps each chunk's
            // MD5 assignment and request creation together, so a request never carries another
            // chunk's hash.
            lock (blobProperties)
            {
                blobProperties.ContentMD5 = contentMD5;
                request = BlobRequest.Create(MakeRequestUri(), blobProperties, blockId, length);
            }
            Credentials.SignRequest(request);

            // Read by the WebException handler to tell a deliberate abort from a real network
            // failure.
            bool aborted = false;

            try
            {
                var requestStream = request.GetRequestStream();
                // Progress and cancellation follow the same rule as in DownloadData: true once
                // SetProgress asks to stop or the loop is stopped.
                stream.CopyStream(requestStream, offset, length, bytes =>
                    aborted = (context != null && context.SetProgress(parallelIndex, bytes)) || state.IsStopped);
                if (aborted)
                {
                    // Stopping the loop stops the other chunks. Aborting ends the request without
                    // sending a response, and failures from both are swallowed before the
                    // cancellation is thrown.
                    try
                    {
                        state.Stop();
                        request.Abort();
                    }
                    catch (Exception) { /* absorbing exception */ }
                    ThrowCancelled();
                }
                // The request body must be closed before GetResponse can complete the upload.
                requestStream.Close();

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Only 201 Created counts as success. The new ETag and time then go to the
                    // blob's own Properties, even for a block upload.
                    if (response.StatusCode != HttpStatusCode.Created)
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                    Properties.LastModifiedUtc = response.LastModified.ToUniversalTime();
                    Properties.ETag = response.Headers["ETag"];
                }
            }
            catch (IOException e)
            {
                // Transport failures are mapped the same way as in DeleteImpl, and the original
                // exception is kept as the inner exception.
                throw new AzureServerException(AzureErrorCode.TransportError, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.ConnectionLost, default(HttpStatusCode), null, e);
            }
            catch (TimeoutException e)
            {
                throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.Timeout, HttpStatusCode.RequestTimeout, null, e);
            }
            catch (WebException ex)
            {
                // An abort done above shows up here as a WebException and is reported as a user
                // cancellation. Other WebExceptions are translated from their response.
                if (aborted)
                {
                    throw new AzureClientException(AzureErrorCode.UserCanceled, null, HttpStatusCode.RequestTimeout, null, null);
                }
                throw ExceptionHelper.TranslateWebException(ex);
            }
        }




        /// <summary>
        /// Retrieves committed block IDs for a blob.
        /// </summary>
        /// <param name="snapshot">The snapshot.</param>
        public List<ListBlockItem> GetCommittedBlockList(DateTime? snapshot)
        {
            // Committed blocks can be read from the base blob or, when snapshot is given, from
            // that snapshot.
            return GetBlockListImpl(snapshot, BlockListType.Committed);
        }

        /// <summary>
        /// Retrieves uncommitted block IDs for a blob.
        /// </summary>
        /// <returns>Uncommitted blcok IDs</returns>
        public List<ListBlockItem> GetUncommittedBlockList()
        {
            // Uncommitted blocks are always read from the base blob, never from a snapshot.
            return GetBlockListImpl(null, BlockListType.Uncommitted);
        }

        private List<ListBlockItem> GetBlockListImpl(DateTime? snapshot, BlockListType blockListType)
        {
            // Values outside the range from Uncommitted to All are rejected before any request is
            // sent.
            if (blockListType < BlockListType.Uncommitted || blockListType > BlockListType.All)
            {
                throw new ArgumentOutOfRangeException("blockListType");
            }

            // Starts empty and is replaced by the parsed list after a 200 reply.
            var blocks = new List<ListBlockItem>();
            RetryPolicy.Invoke(() =>
            {
                var uri = MakeRequestUri();
                var request = BlobRequest.GetBlockList(uri, snapshot, blockListType);
                Credentials.SignRequest(request);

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
        /// Downloads any blob URI using the given account's shared key, independent of any Blob
        /// instance. It uses the retry policy from BlobStorage instead of a container's.
        /// </summary>
        public static void Get(IStorageAccount account, Uri absoluteUri, Stream stream, Func<long, bool> progressCallback)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (absoluteUri == null)
            {
                throw new ArgumentNullException("absoluteUri");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // The start position is recorded so each retry rewinds a seekable target and writes
            // from the same place. A stream that cannot seek is not rewound, so a retry writes
            // after whatever a failed attempt already wrote.
            long originalPosition = stream.CanSeek ? stream.Position : 0;
            RetryPolicy retryPolicy = BlobStorage.GetRetryPolicy();
            retryPolicy.Invoke(() =>
            {
                if (stream.CanSeek)
                {
                    stream.Position = originalPosition;
                }

                var request = BlobRequest.Get(absoluteUri, null);
                // Credentials are rebuilt from the account's base64 key on every attempt.
                var credentials = new SharedKeyCredentials(account.AccountInfo.AccountName, Convert.FromBase64String(account.AccountInfo.AccountKey));

                credentials.SignRequest(request);

                RequestHelper.SendRequest(request, response =>
                {
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        string contentMD5 = response.Headers["Content-MD5"];
                        using (Stream responseStream = response.GetResponseStream())
                        {
                            long bytesCopied = responseStream.CopyStream(stream, contentMD5, progressCallback);
                            // A negative copy count is treated as a cancellation and reported with
                            // the Canceled code, unlike UserCanceled in the chunk methods.
                            if (bytesCopied < 0)
                            {
                                throw new AzureClientException(AzureErrorCode.Canceled, null, HttpStatusCode.RequestTimeout);
                            }
                            // A body shorter than the announced length means the connection ended
                            // early. When the length is unknown, ContentLength is -1 and this
                            // check never fires.
                            if (bytesCopied < response.ContentLength)
                            {
                                throw new AzureServerException(AzureErrorCode.ServiceTimeout, TalraRo.CloudXplorer.WindowsAzure.Properties.Error.DataIncomplete, HttpStatusCode.RequestTimeout);
                            }
                        }
                    }
                    else
                    {
                        throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                    }
                });
            });
        }


        /// <summary>
        /// Downloads the blob to a stream.
        /// </summary>
        /// <param name="stream">The target stream to receive the data.</param>
        public void Get(Stream stream, Func<long, bool> progressCallback)
        {
            // A null snapshot selects the base blob.
            Get(stream, null, progressCallback);
        }

        /// <summary>
        /// Downloads the blob to a stream.
        /// </summary>
        /// <param name="stream">The target stream to receive the data.</param>
        /// <param name="snapshot">The snapshot to be download. Passing <c>null</c> downloads the base blob.</param>
        public virtual void Get(Stream stream, DateTime? snapshot, Func<long, bool> progressCallback)
        {
            // Virtual so a subclass can replace the download path; by default it defers to the
            // subclass's GetChunked.
            GetChunked(stream, snapshot, progressCallback);
        }

        /// <summary>
        /// Downloads the blob to a stream.
        /// </summary>
        /// <param name="stream">The target stream to receive the data.</param>
        protected void GetChunked(Stream stream, Func<long, bool> progressCallback)
        {
            // Convenience overload for subclasses that downloads the base blob.
            GetChunked(stream, null, progressCallback);
        }

        /// <summary>
        /// Updates blob's system properties.
        /// </summary>
        /// <param name="properties">New blob properties to set.</param>
        public void SetProperties(BlobProperties properties)
        {
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            RetryPolicy.Invoke(() =>
            {
                // The service receives all the given properties. Locally only ETag, time and the
                // four content header fields are updated; Length and ContentMD5 are left as they
                // were.
                var request = BlobRequest.SetProperties(MakeRequestUri(), properties);
                Credentials.SignRequest(request);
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
                });
            });
        }

        /// <summary>
        /// Writes the three values the serialization constructor reads. Name is rebuilt from
        /// Properties and Tag is not kept.
        /// </summary>
        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Parent", Parent);
            info.AddValue("Container", Container);
            info.AddValue("Properties", Properties);
        }

        /// <summary>
        /// Uploads a local file to the blob.
        /// </summary>
        /// <param name="path">Path to local file for upload.</param>
        public abstract void Put(string path, bool createNew, Func<long, bool> progressCallback);

        /// <summary>
        /// Implemented by each subclass to upload the stream's content to the blob.
        /// </summary>
        public abstract void Put(Stream stream);
    }
}
