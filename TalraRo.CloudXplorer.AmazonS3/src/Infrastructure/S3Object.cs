/*
 * Wraps one S3 object key, optionally pinned to a version, inside an S3Bucket, and sends most
 * server calls through S3RequestExecutor.Execute with a lambda that builds an AWS SDK request from
 * the cached ObjectProperties. Almost every operation reads that shared ObjectProperties instance
 * and writes the server's answer back into it, so ETag, VersionId, Length and headers left by one
 * call drive the next, for example the If-Match in GetAsync or the storage class sent by
 * CopyFromAsync. Small uploads go through PutAsync in a single request. Large ones go through
 * PutLargeAsync, which reuses or starts a multipart upload, sends parts in parallel through
 * PutPartAsync, and must end with CompleteMultipartUploadAsync. GetAsync downloads in parallel
 * ranged blocks, while header and storage class changes are made by copying the object onto
 * itself.
 */
namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Threading;
    using System.Threading.Tasks;
    using Amazon;
    using Amazon.S3;
    using Amazon.S3.Model;
    using TalraRo.CloudXplorer.AmazonS3.Properties;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Storage;

    /// <summary>
    /// A wrapper class around Amazon S3 Object.
    /// </summary>
    [Serializable]
    public class S3Object : IS3Item, ISerializable, IEquatable<S3Object>
    {
        /// <summary>
        /// MB block size.
        /// </summary>
        private const long MB = 1024 * 1024;

        /// <summary>
        /// Size of large blocks.
        /// </summary>
        public const long LargeBlockSize = MB * 5;

        /// <summary>
        /// Initializes a new instance of the <see cref="S3Object" /> class.
        /// </summary>
        /// <param name="bucket">The bucket.</param>
        /// <param name="properties">The properties.</param>
        internal S3Object(S3Bucket bucket, ObjectProperties properties)
            : this(bucket, null, properties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S3Object" /> class.
        /// </summary>
        /// <param name="bucket">The bucket.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="properties">The properties.</param>
        internal S3Object(S3Bucket bucket, S3Folder parent, ObjectProperties properties)
        {
            // Parent stays null when the shorter constructor is used, which is how objects at the
            // bucket root are built.
            this.Parent = parent;
            this.Bucket = bucket;
            this.Properties = properties;
            // Name is the last '/'-separated segment of the key, e.g. "photos/cats/a.jpg" gives
            // "a.jpg"; a key ending in '/', such as "photos/", gives an empty Name, which
            // IsPlaceholder reports.
            this.Name = this.Properties.Name.Split(new[] { '/' }).LastOrDefault();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="S3Object" /> class.
        /// </summary>
        /// <param name="info">Serialization information</param>
        /// <param name="context">Serialization context</param>
        protected S3Object(SerializationInfo info, StreamingContext context)
        {
            // Reads back the three values GetObjectData writes, under the same keys; a change to
            // either method's key names must be mirrored in the other.
            this.Properties = (ObjectProperties)info.GetValue("Properties", typeof(ObjectProperties));
            this.Parent = (S3Folder)info.GetValue("Parent", typeof(S3Folder));
            this.Bucket = (S3Bucket)info.GetValue("Bucket", typeof(S3Bucket));
            // Name is not serialized but recomputed from the key exactly as the main constructor
            // does, so both paths stay consistent.
            this.Name = this.Properties.Name.Split(new[] { '/' }).LastOrDefault();
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the bucket.
        /// </summary>
        public S3Bucket Bucket { get; private set; }

        /// <summary>
        /// Gets the parent, or <c>null</c> if this is not nested.
        /// </summary>
        public S3Folder Parent { get; private set; }

        /// <summary>
        /// Gets the properties.
        /// </summary>
        public ObjectProperties Properties { get; private set; }

        /// <summary>
        /// Gets or sets the tag.
        /// </summary>
        /// <value>The tag.</value>
        public object Tag { get; set; }

        /// <summary>
        /// Throws a <see cref="OperationCanceledException" />.
        /// </summary>
        protected void ThrowCancelled()
        {
            throw new OperationCanceledException();
        }

        /// <summary>
        /// Gets a value indicating whether this is a placeholder for the folder.
        /// </summary>
        /// <value>
        /// <c>true</c> if this is a placeholder; otherwise, <c>false</c>.
        /// </value>
        public bool IsPlaceholder
        {
            get
            {
                // True for folder marker keys ending in '/' (and for an empty key), since
                // splitting them leaves an empty last segment.
                return string.IsNullOrEmpty(this.Name);
            }
        }

        /// <summary>
        /// Gets the URI to this object.
        /// </summary>
        public string Uri
        {
            get
            {
                string uri = string.Format(
                    "{0}/{1}",
                    this.Bucket.Uri.TrimEnd('/'),
                    this.Properties.Name.TrimStart('/'));
                // The versionId query is appended only when IsLive is known and false, i.e. this
                // instance stands for a non-current version; a null or true IsLive yields the
                // plain URI.
                if (this.Properties.IsLive.HasValue)
                {
                    if (!this.Properties.IsLive.Value)
                    {
                        uri += "?versionId=" + this.Properties.VersionId;
                    }
                }

                return uri;
            }
        }

        /// <summary>
        /// Gets the path.
        /// </summary>
        public string Path
        {
            get
            {
                return this.Properties.Name;
            }
        }

        /// <summary>
        /// Gets the presigned URL.
        /// </summary>
        /// <param name="expiration">The expiration.</param>
        /// <returns>A presigned URL.</returns>
        public string GetPresignedUrl(DateTime? expiration)
        {
            // An expiration more than seven days ahead is clamped to exactly seven days from now;
            // shorter or past values pass through unchanged.
            if (expiration.HasValue && expiration.Value - DateTime.UtcNow > TimeSpan.FromDays(7))
            {
                expiration = DateTime.UtcNow.AddDays(7);
            }

            // HTTP is chosen when the bucket uses dot notation or a configured service URL uses
            // plain http, otherwise HTTPS; without an expiration the URL is valid for one day, and
            // VersionId is signed in so a specific version can be linked.
            return
                S3Storage.CreateClient(this.Bucket.Account, this.Bucket.Location)
                .GetPreSignedURL(
                    new GetPreSignedUrlRequest()
                    {
                        Key = this.Properties.Name,
                        BucketName = this.Bucket.Name,
                        VersionId = this.Properties.VersionId,
                        Protocol = this.Bucket.IsInDotNotation || (S3Region.ServiceUrl != null && S3Region.ServiceUrl.Scheme == "http") ? Protocol.HTTP : Protocol.HTTPS,
                        Expires = expiration.HasValue ? expiration.Value.ToUniversalTime() : DateTime.UtcNow.AddDays(1)
                    });
        }

        /// <summary>
        /// Initiates the multipart upload.
        /// </summary>
        /// <returns>The upload ID.</returns>
        public async Task<string> InitiateMultipartUploadAsync()
        {
            // The request carries the headers, storage class, encryption and metadata the finished
            // object should have, because the parts sent later carry only data.
            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                // A null ContentType falls back to application/octet-stream here; an empty string
                // passes through as empty and the header below is then not set.
                var request =
                    new InitiateMultipartUploadRequest()
                    {
                        Key = this.Properties.Name,
                        BucketName = this.Bucket.Name,
                        ContentType = this.Properties.ContentType ?? "application/octet-stream"
                    };

                if (!string.IsNullOrEmpty(this.Properties.ContentType))
                {
                    request.Headers.ContentType = this.Properties.ContentType;
                }
                if (!string.IsNullOrEmpty(this.Properties.CacheControl))
                {
                    request.Headers.CacheControl = this.Properties.CacheControl;
                }
                if (!string.IsNullOrEmpty(this.Properties.ContentDisposition))
                {
                    request.Headers.ContentDisposition = this.Properties.ContentDisposition;
                }
                if (!string.IsNullOrEmpty(this.Properties.ContentEncoding))
                {
                    request.Headers.ContentEncoding = this.Properties.ContentEncoding;
                }
                else
                {
                    // An unset ContentEncoding is sent as "identity"; CompleteMultipartUploadAsync
                    // later calls SetPropertiesAsync for exactly this case.
                    request.Headers.ContentEncoding = "identity";
                }

                // Reduced and StandardInfrequentAccess map to their SDK classes and every other
                // value, Default and Glacier included, becomes Standard; CopyFromAsync, PutAsync
                // and SetPropertiesAsync repeat this mapping, so change them together.
                switch (this.Properties.StorageClass)
                {
                    case S3StorageClass.Reduced:
                        request.StorageClass = Amazon.S3.S3StorageClass.ReducedRedundancy;
                        break;
                    case S3StorageClass.StandardInfrequentAccess:
                        request.StorageClass = Amazon.S3.S3StorageClass.StandardInfrequentAccess;
                        break;
                    default:
                        request.StorageClass = Amazon.S3.S3StorageClass.Standard;
                        break;
                }

                // Only KMS sends a key id, taken from EncryptionKeyId; any value other than AES256
                // or KMS requests no server-side encryption.
                switch (this.Properties.Encryption)
                {
                    case S3EncryptionMethod.AES256:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AES256;
                        break;
                    case S3EncryptionMethod.KMS:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AWSKMS;
                        request.ServerSideEncryptionKeyManagementServiceKeyId = this.Properties.EncryptionKeyId;
                        break;
                    default:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.None;
                        break;
                }

                // Each key is copied through the NameValueCollection indexer, which joins multiple
                // values of one key into a single comma-separated string.
                if (this.Properties.Metadata != null)
                {
                    foreach (var key in this.Properties.Metadata.AllKeys)
                    {
                        request.Metadata.Add(key, this.Properties.Metadata[key]);
                    }
                }

                return client.InitiateMultipartUploadAsync(request);
            });

            // This id must be passed unchanged to PutPartAsync, GetPartsAsync,
            // CompleteMultipartUploadAsync or AbortMultipartUploadAsync.
            return response.UploadId;
        }

        /// <summary>
        /// Aborts the multipart upload.
        /// </summary>
        /// <param name="uploadId">The upload ID.</param>
        public Task AbortMultipartUploadAsync(string uploadId)
        {
            // An empty id is rejected the same way as null, with ArgumentNullException; the other
            // multipart methods use the same guard.
            if (string.IsNullOrEmpty(uploadId))
            {
                throw new ArgumentNullException("uploadId");
            }

            return S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new AbortMultipartUploadRequest()
                {
                    UploadId = uploadId,
                    Key = this.Properties.Name,
                    BucketName = this.Bucket.Name,
                };

                // Aborting discards the parts already stored under this upload id.
                return client.AbortMultipartUploadAsync(request);
            });
        }

        /// <summary>
        /// Merges the previously uploaded parts.
        /// </summary>
        /// <param name="uploadId">The upload ID.</param>
        /// <param name="parts">The parts.</param>
        public async Task CompleteMultipartUploadAsync(string uploadId, IEnumerable<S3Part> parts)
        {
            if (string.IsNullOrEmpty(uploadId))
            {
                throw new ArgumentNullException("uploadId");
            }

            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new CompleteMultipartUploadRequest()
                {
                    UploadId = uploadId,
                    Key = this.Properties.Name,
                    BucketName = this.Bucket.Name
                };
                // Parts are sorted by number so the list goes out in ascending order even when
                // they were collected out of order, as PutLargeAsync's parallel workers add them.
                request.PartETags.AddRange(
                    parts.OrderBy(x => x.Number)
                    .Select(x => new PartETag() { PartNumber = x.Number, ETag = x.ETag }));

                return client.CompleteMultipartUploadAsync(request);
            });

            // Update properties
            if (!string.IsNullOrEmpty(response.ETag))
            {
                this.Properties.ETag = response.ETag;
            }
            // A Default storage class is recorded as Standard, matching what
            // InitiateMultipartUploadAsync sent for that case.
            if (this.Properties.StorageClass == S3StorageClass.Default)
            {
                this.Properties.StorageClass = S3StorageClass.Standard;
            }
            // Only AES256 and KMS replies change Encryption; a null or other value leaves the
            // cached setting as it was.
            if (response.ServerSideEncryptionMethod != null)
            {
                if (ServerSideEncryptionMethod.AES256.Equals(response.ServerSideEncryptionMethod))
                {
                    this.Properties.Encryption = S3EncryptionMethod.AES256;
                }
                else if (ServerSideEncryptionMethod.AWSKMS.Equals(response.ServerSideEncryptionMethod))
                {
                    this.Properties.Encryption = S3EncryptionMethod.KMS;
                }
            }
            // LastModified is taken from the response's Date header, not from a field of the
            // result.
            this.Properties.LastModified =
                DateTimeHelper.GetDateTimeFromHttpString(response.HttpHeaders["Date"]);

            // Retrieve remaining properties
            if (string.IsNullOrEmpty(this.Properties.ContentEncoding))
            {
                // When no ContentEncoding was chosen, the object is rewritten from Properties,
                // where ContentEncoding is empty, instead of keeping the "identity" value sent at
                // initiation; this also refreshes ETag and VersionId.
                await this.SetPropertiesAsync(this.Properties);
            }
        }

        /// <summary>
        /// Gets a list of uploaded parts.
        /// </summary>
        /// <param name="uploadId">The upload ID.</param>
        /// <returns>A list of uploaded parts.</returns>
        public async Task<IEnumerable<S3Part>> GetPartsAsync(string uploadId)
        {
            if (string.IsNullOrEmpty(uploadId))
            {
                throw new ArgumentNullException("uploadId");
            }

            // Parts from every page are gathered into one list before returning.
            var result = new List<S3Part>();

            // A null marker asks for the first page.
            string marker = null;

            do
            {
                var response = await S3RequestExecutor.Execute(this.Bucket, client =>
                {
                    var request = new ListPartsRequest()
                    {
                        UploadId = uploadId,
                        Key = this.Properties.Name,
                        BucketName = this.Bucket.Name,
                        PartNumberMarker = marker
                    };

                    return client.ListPartsAsync(request);
                });

                if (response.Parts != null)
                {
                    foreach (var part in response.Parts)
                    {
                        // LastModified is converted to UTC so it can be compared with the other
                        // UTC times kept here.
                        var itm = new S3Part(part.PartNumber)
                        {
                            ETag = part.ETag,
                            LastModified = part.LastModified.ToUniversalTime(),
                            Size = part.Size
                        };
                        result.Add(itm);
                    }
                }

                // While the service reports a truncated page, its NextPartNumberMarker becomes the
                // next request's PartNumberMarker, so a page ending at part 1000 makes the next
                // one start after part 1000; an untruncated page ends the loop.
                marker = response.IsTruncated ? response.NextPartNumberMarker.ToString() : null;
            }
            while (marker != null);

            return result;
        }

        /// <summary>
        /// Uploads a part of the file.
        /// </summary>
        /// <param name="uploadId">The upload ID.</param>
        /// <param name="stream">The part stream.</param>
        /// <param name="partNumber">The part number.</param>
        /// <param name="isLastPart">Whether this is the final upload part.</param>
        /// <returns>The eTag.</returns>
        public async Task<S3Part> PutPartAsync(
            string uploadId, Stream stream, int partNumber, bool isLastPart = false)
        {
            if (string.IsNullOrEmpty(uploadId))
            {
                throw new ArgumentNullException("uploadId");
            }
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // Part numbers start at 1; PutLargeAsync passes its zero-based index plus one.
            if (partNumber <= 0)
            {
                throw new ArgumentOutOfRangeException("partNumber");
            }

            // Length is read once up front, so the stream must report it; it becomes both the
            // PartSize sent and the Size of the returned part.
            var size = stream.Length;

            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new UploadPartRequest()
                {
                    UploadId = uploadId,
                    PartNumber = partNumber,
                    PartSize = size,
                    InputStream = stream,
                    IsLastPart = isLastPart,
                    Key = this.Properties.Name,
                    BucketName = this.Bucket.Name,
                    ReadWriteTimeout = TimeSpan.FromHours(1)
                };

                return client.UploadPartAsync(request);
            });

            // Size is the local stream length rather than a server value, and PutLargeAsync's
            // resume checks rely on it; an unparsable Date header gives default(DateTime).
            return new S3Part(response.PartNumber)
            {
                Size = size,
                ETag = response.ETag,
                LastModified = DateTimeHelper.GetDateTimeFromHttpString(response.HttpHeaders["Date"]) ?? default(DateTime),
            };
        }

        /// <summary>
        /// Gets a list of pending multipart uploads.
        /// </summary>
        /// <returns>A list of pending multipart uploads.</returns>
        public async Task<IEnumerable<S3MultipartUpload>> GetMultipartUploadsAsync()
        {
            // The Prefix filter also returns uploads for longer keys, e.g. "a.txt.bak" for
            // "a.txt", which is why the result is filtered again below.
            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new ListMultipartUploadsRequest()
                {
                    BucketName = this.Bucket.Name,
                    Prefix = this.Properties.Name
                };

                return client.ListMultipartUploadsAsync(request);
            });

            // Only uploads whose key equals this object's key exactly are kept; the Select runs
            // lazily, so each enumeration builds new S3MultipartUpload objects.
            return response.MultipartUploads.Where(x => x.Key == this.Properties.Name).Select(x =>
            {
                var upload = new S3MultipartUpload(x.UploadId)
                {
                    CreatedAt = x.Initiated.ToUniversalTime()
                };

                // Storage classes outside these four leave the upload's StorageClass at its
                // default value.
                if (Amazon.S3.S3StorageClass.Standard.Equals(x.StorageClass))
                {
                    upload.StorageClass = S3StorageClass.Standard;
                }
                else if (Amazon.S3.S3StorageClass.ReducedRedundancy.Equals(x.StorageClass))
                {
                    upload.StorageClass = S3StorageClass.Reduced;
                }
                else if (Amazon.S3.S3StorageClass.Glacier.Equals(x.StorageClass))
                {
                    upload.StorageClass = S3StorageClass.Glacier;
                }
                else if (Amazon.S3.S3StorageClass.StandardInfrequentAccess.Equals(x.StorageClass))
                {
                    upload.StorageClass = S3StorageClass.StandardInfrequentAccess;
                }

                // The initiator is optional in the listing, so InitiatedBy stays null when it is
                // absent.
                if (x.Initiator != null)
                {
                    upload.InitiatedBy =
                        new S3Owner(x.Initiator.Id)
                        {
                            DisplayName = x.Initiator.DisplayName
                        };
                }

                return upload;
            });
        }

        /// <summary>
        /// Gets a list of versions for this object.
        /// </summary>
        /// <param name="includeLatest">Whether live version is included.</param>
        /// <returns>A list of versions for this object.</returns>
        public async Task<IEnumerable<ObjectProperties>> GetVersionsAsync(bool includeLatest = false)
        {
            // The bucket lists versions of every key sharing this key as prefix, optionally
            // including the live one.
            var versions = await this.Bucket.ListVersionsAsync(this.Properties.Name, includeLatest);

            // Only S3Object entries that this.Equals accepts are kept, i.e. same Bucket and
            // Properties equal under ObjectProperties.Equals, so the filtering is exactly as
            // strict as that comparison.
            return versions.OfType<S3Object>().Where(x => Equals(x)).Select(x => x.Properties);
        }

        /// <summary>
        /// Gets the object properties.
        /// </summary>
        /// <returns>The properties.</returns>
        public async Task GetPropertiesAsync()
        {
            // Asks for metadata of the version in Properties.VersionId, or of the current version
            // when it is null, without downloading content.
            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new GetObjectMetadataRequest()
                {
                    BucketName = this.Bucket.Name,
                    Key = this.Properties.Name,
                    VersionId = this.Properties.VersionId
                };

                return client.GetObjectMetadataAsync(request);
            });

            // Parse response
            if (!string.IsNullOrEmpty(response.ETag))
            {
                this.Properties.ETag = response.ETag;
            }
            // Unlike ETag, these fields are overwritten unconditionally, so VersionId and Expires
            // take whatever the response reports, null included.
            this.Properties.LastModified = response.LastModified.ToUniversalTime();
            this.Properties.Length = response.ContentLength;
            this.Properties.Expires = response.Expires;
            this.Properties.VersionId = response.VersionId;

            // Unlike the upload paths, a None reply is recorded here, while an unrecognized value
            // leaves Encryption unchanged.
            if (response.ServerSideEncryptionMethod != null)
            {
                if (response.ServerSideEncryptionMethod.Equals(ServerSideEncryptionMethod.None))
                {
                    this.Properties.Encryption = S3EncryptionMethod.None;
                }
                else if (response.ServerSideEncryptionMethod.Equals(ServerSideEncryptionMethod.AES256))
                {
                    this.Properties.Encryption = S3EncryptionMethod.AES256;
                }
                else if (response.ServerSideEncryptionMethod.Equals(ServerSideEncryptionMethod.AWSKMS))
                {
                    this.Properties.Encryption = S3EncryptionMethod.KMS;
                }
            }

            // Metadata is replaced by a fresh collection only when the response has entries; with
            // none, the previous collection is kept.
            if (response.Metadata.Count > 0)
            {
                this.Properties.Metadata = new NameValueCollection();
                foreach (string key in response.Metadata.Keys)
                {
                    var name = key;

                    // Stored names drop the "x-amz-meta-" prefix, so "x-amz-meta-color" is kept as
                    // "color", the form the upload paths add back as request metadata.
                    if (name.StartsWith("x-amz-meta-", StringComparison.OrdinalIgnoreCase))
                    {
                        name = name.Substring("x-amz-meta-".Length);
                    }

                    this.Properties.Metadata[name] = response.Metadata[name];
                }
            }

            if (response.Headers != null)
            {
                // These headers are copied as returned, so a header missing on the server clears
                // the cached value.
                this.Properties.ContentType = response.Headers.ContentType;
                this.Properties.ContentEncoding = response.Headers.ContentEncoding;
                this.Properties.ContentDisposition = response.Headers.ContentDisposition;
                this.Properties.CacheControl = response.Headers.CacheControl;
            }
        }

        /// <summary>
        /// Determines whether this object exists.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if it exists; otherwise, <c>false</c>.
        /// </returns>
        public async Task<bool> ExistsAsync()
        {
            // Existence is probed with the same metadata request as GetPropertiesAsync, but the
            // response is discarded and Properties stay untouched.
            try
            {
                await S3RequestExecutor.Execute(this.Bucket, client =>
                {
                    var request = new GetObjectMetadataRequest()
                    {
                        BucketName = this.Bucket.Name,
                        Key = this.Properties.Name,
                        VersionId = this.Properties.VersionId
                    };

                    return client.GetObjectMetadataAsync(request);
                });

                return true;
            }
            catch (AmazonS3Exception e)
            {
                // NotFound and Gone both mean no such object or version; any other S3 error, and
                // every non-S3 exception, propagates to the caller.
                if (e.StatusCode == HttpStatusCode.Gone ||
                    e.StatusCode == HttpStatusCode.NotFound)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Restored the object from the archived state.
        /// </summary>
        /// <returns>An awaitable task.</returns>
        public Task RestoreArchivedAsync()
        {
            // A one-day restore copy is requested for the key; no VersionId is set on the request.
            return S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new RestoreObjectRequest()
                {
                    Days = 1,
                    Key = this.Properties.Name,
                    BucketName = this.Bucket.Name
                };

                return client.RestoreObjectAsync(request);
            });
        }

        /// <summary>
        /// Changes the storage class.
        /// </summary>
        /// <param name="class">The storage class.</param>
        /// <returns>An awaitable task.</returns>
        public async Task ChangeStorageClassAsync(S3StorageClass @class)
        {
            // Only the three classes the upload and copy mappings can send are accepted; Default,
            // Glacier and others throw.
            if (@class != S3StorageClass.Standard &&
                @class != S3StorageClass.Reduced &&
                @class != S3StorageClass.StandardInfrequentAccess)
            {
                throw new ArgumentOutOfRangeException("class");
            }

            // No request is made when the cached class already matches.
            if (this.Properties.StorageClass != @class)
            {
                var current = this.Properties.StorageClass;

                // The new class is set before copying because CopyFromAsync reads the
                // destination's StorageClass, and here source and destination are this same
                // object.
                this.Properties.StorageClass = @class;

                try
                {
                    await this.CopyFromAsync(this);
                }
                catch (Exception)
                {
                    // On any failure the cached class is reset, so Properties keeps describing
                    // what the server still holds.
                    this.Properties.StorageClass = current;

                    throw;
                }
            }
        }

        /// <summary>
        /// Copies properties of the specified object.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="failIfExists">if set to <c>true</c> fail if destination exists.</param>
        /// <returns>An awaitable task.</returns>
        public async Task CopyFromAsync(S3Object source, bool failIfExists = false)
        {
            // The existence check is a separate request made before the copy; when it finds the
            // destination, a Conflict (409) is thrown with the ObjectAlreadyExists text.
            if (failIfExists && await this.ExistsAsync())
            {
                var exception = new AmazonS3Exception(Error.ObjectAlreadyExists)
                {
                    StatusCode = HttpStatusCode.Conflict
                };

                throw exception;
            }

            var result = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                // COPY keeps the source's metadata and headers on the server, while storage class
                // and encryption come from this destination's Properties, not from the source.
                var request = new CopyObjectRequest()
                {
                    SourceBucket = source.Bucket.Name,
                    SourceKey = source.Properties.Name,
                    DestinationBucket = this.Bucket.Name,
                    DestinationKey = this.Properties.Name,
                    MetadataDirective = S3MetadataDirective.COPY,
                    SourceVersionId = source.Properties.VersionId,
                };

                switch (this.Properties.StorageClass)
                {
                    case S3StorageClass.Reduced:
                        request.StorageClass = Amazon.S3.S3StorageClass.ReducedRedundancy;
                        break;
                    case S3StorageClass.StandardInfrequentAccess:
                        request.StorageClass = Amazon.S3.S3StorageClass.StandardInfrequentAccess;
                        break;
                    default:
                        request.StorageClass = Amazon.S3.S3StorageClass.Standard;
                        break;
                }

                switch (this.Properties.Encryption)
                {
                    case S3EncryptionMethod.AES256:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AES256;
                        break;
                    case S3EncryptionMethod.KMS:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AWSKMS;
                        request.ServerSideEncryptionKeyManagementServiceKeyId = this.Properties.EncryptionKeyId;
                        break;
                    default:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.None;
                        break;
                }

                return client.CopyObjectAsync(request);
            });

            // Each returned value is applied only when present; LastModified arrives here as an
            // ISO string, unlike the Date header the upload paths parse.
            if (!string.IsNullOrEmpty(result.ETag))
            {
                this.Properties.ETag = result.ETag;
            }
            if (!string.IsNullOrEmpty(result.LastModified))
            {
                this.Properties.LastModified = DateTimeHelper.GetDateTimeFromIsoString(result.LastModified);
            }
            if (!string.IsNullOrEmpty(result.VersionId))
            {
                this.Properties.VersionId = result.VersionId;
            }

            // Local headers are taken from the source's cached Properties, not re-read, so they
            // are only as current as that cache; Metadata is not copied locally.
            this.Properties.Length = source.Properties.Length;
            this.Properties.ContentType = source.Properties.ContentType;
            this.Properties.ContentEncoding = source.Properties.ContentEncoding;
            this.Properties.CacheControl = source.Properties.CacheControl;
            this.Properties.ContentDisposition = source.Properties.ContentDisposition;
            this.Properties.ContentLanguage = source.Properties.ContentLanguage;
            this.Properties.Expires = source.Properties.Expires;
            this.Properties.Owner = source.Properties.Owner;
        }

        /// <summary>
        /// Downloads the object content.
        /// </summary>
        /// <param name="stream">The destination stream.</param>
        /// <param name="callback">The callback to report operation progress.</param>
        /// <returns>An awaitable task.</returns>
        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            // A null Length counts as 0, which gives zero blocks, no requests, and a direct call
            // to state.Complete.
            var contentLength = Properties.Length ?? 0;

            var offset = stream.CanSeek ? stream.Position : 0;

            // The block count is a ceiling division by 5 MB: a 12 MB object gives 2 full blocks
            // plus 1 for the 2 MB remainder, so 3.
            var blocks =
                (contentLength / LargeBlockSize) +
                ((contentLength % LargeBlockSize) == 0 ? 0 : 1);

            // Workers take indices from this shared queue rather than using their own loop item,
            // and each index can be dequeued only once.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)blocks));

            // The ETag is captured once so every range request carries the same If-Match; if the
            // object changes mid-download, later blocks are rejected instead of mixing two
            // versions.
            var eTagIfMatch = Properties.ETag;

            // Tracks block indices already written to this stream for this ETag; blocks it reports
            // through HasIndex are skipped and only counted as progress.
            var state = PartialDownloadState.Create(stream, eTagIfMatch);

            // Progress is tracked per block; a true result from SetProgress is treated as a
            // request to cancel.
            var context = callback == null ? null : new ParallelState((int)blocks, callback);

            try
            {
                await ParallelHelper.ForEachAsync(
                    Enumerable.Range(0, (int)blocks),
                    TaskHelper.DownloadDop,
                    async x =>
                    {
                        int idx;
                        if (queue.TryDequeue(out idx))
                        {
                            // For index 2 of the 12 MB example the offset is 10 MB and the length
                            // min(5 MB, 12 MB − 10 MB) = 2 MB, so only the last block is short.
                            var partOffset = idx * LargeBlockSize;
                            var partLength = Math.Min(
                                LargeBlockSize, contentLength - partOffset);

                            if (state.HasIndex(idx))
                            {
                                if (context != null && context.SetProgress(idx, partLength))
                                {
                                    throw new OperationCanceledException();
                                }
                            }
                            else
                            {
                                // Each block writes at its own offset in the destination, so
                                // blocks can finish in any order.
                                using (var blockStream = new PartialWriteStream(stream, partOffset, false))
                                using (var wrapper = new ProgressAwareStream(blockStream, bytesCopied =>
                                    context != null && context.SetProgress(idx, bytesCopied)))
                                {
                                    // ByteRange is inclusive at both ends, hence the minus one:
                                    // block 0 requests bytes 0 to 5,242,879.
                                    var response = await S3RequestExecutor.Execute(
                                        Bucket, client =>
                                        {
                                            var request = new GetObjectRequest()
                                            {
                                                BucketName = Bucket.Name,
                                                Key = Properties.Name,
                                                VersionId = Properties.VersionId,
                                                ByteRange = new ByteRange(
                                                    partOffset, partOffset + partLength - 1),
                                                EtagToMatch =
                                                    !string.IsNullOrEmpty(eTagIfMatch) ?
                                                    eTagIfMatch : null
                                            };

                                            return client.GetObjectAsync(request);
                                        });

                                    if (response.ResponseStream != null)
                                    {
                                        response.ResponseStream.CopyTo(wrapper);
                                    }
                                }

                                // The index is recorded only after the whole block was copied, so
                                // a block interrupted midway is fetched again next time.
                                state.WriteIndex(idx);
                            }
                        }
                    }, CancellationToken.None);

                // Complete is reached only after every block succeeded; on failure the catch
                // disposes the state instead.
                state.Complete();
            }
            catch (Exception e)
            {
                // The S3 error may arrive wrapped by the parallel helper, so the direct exception
                // and its inner exception are both checked.
                var s3e = (e as AmazonS3Exception) ?? e.InnerException as AmazonS3Exception;
                if (s3e != null)
                {
                    if (s3e.StatusCode == HttpStatusCode.NotFound ||
                        s3e.StatusCode == HttpStatusCode.Gone)
                    {
                        // NotFound or Gone abort the tracking state because the object itself is
                        // no longer there; other errors only dispose it.
                        state.Abort();
                    }
                }

                state.Dispose();

                // The most specific error found is thrown: the S3 exception, then the inner
                // exception, then the original.
                throw s3e ?? e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Uploads the content of the stream.
        /// </summary>
        /// <param name="stream">The source stream.</param>
        /// <returns>An awaitable task.</returns>
        public Task PutAsync(Stream stream)
        {
            // Uploads without progress reporting.
            return PutAsync(stream, null);
        }

        /// <summary>
        /// Uploads the content of the stream.
        /// </summary>
        /// <param name="stream">The source stream.</param>
        /// <param name="callback">The callback to report operation progress.</param>
        /// <returns>An awaitable task.</returns>
        public async Task PutAsync(Stream stream, Func<long, bool> callback)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            var result = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                // The position is reset inside the request lambda, so every invocation of it reads
                // the source from the start.
                stream.Position = 0;
                // The buffered stream's ContentHash is sent base64-encoded as the MD5 digest,
                // letting the service check the body it received.
                var binaryStream = BufferStream.Get(stream);

                var request = new PutObjectRequest()
                {
                    Key = this.Properties.Name,
                    BucketName = this.Bucket.Name,
                    AutoResetStreamPosition = true,
                    ReadWriteTimeout = TimeSpan.FromMinutes(10),
                    ContentType = this.Properties.ContentType ?? "application/octet-stream",
                    MD5Digest = Convert.ToBase64String(binaryStream.ContentHash),
                    InputStream = new ProgressAwareStream(
                        binaryStream, bytesSoFar => callback != null && callback(bytesSoFar)),
                    AutoCloseStream = true
                };

                // Headers, storage class, encryption and metadata below follow the same rules as
                // in InitiateMultipartUploadAsync.
                if (!string.IsNullOrEmpty(this.Properties.ContentType))
                {
                    request.Headers.ContentType = this.Properties.ContentType;
                }
                if (!string.IsNullOrEmpty(this.Properties.CacheControl))
                {
                    request.Headers.CacheControl = this.Properties.CacheControl;
                }
                if (!string.IsNullOrEmpty(this.Properties.ContentDisposition))
                {
                    request.Headers.ContentDisposition = this.Properties.ContentDisposition;
                }
                if (!string.IsNullOrEmpty(this.Properties.ContentEncoding))
                {
                    request.Headers.ContentEncoding = this.Properties.ContentEncoding;
                }
                else
                {
                    request.Headers.ContentEncoding = "identity";
                }

                switch (this.Properties.StorageClass)
                {
                    case S3StorageClass.Reduced:
                        request.StorageClass = Amazon.S3.S3StorageClass.ReducedRedundancy;
                        break;
                    case S3StorageClass.StandardInfrequentAccess:
                        request.StorageClass = Amazon.S3.S3StorageClass.StandardInfrequentAccess;
                        break;
                    default:
                        request.StorageClass = Amazon.S3.S3StorageClass.Standard;
                        break;
                }

                switch (this.Properties.Encryption)
                {
                    case S3EncryptionMethod.AES256:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AES256;
                        break;
                    case S3EncryptionMethod.KMS:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AWSKMS;
                        request.ServerSideEncryptionKeyManagementServiceKeyId = this.Properties.EncryptionKeyId;
                        break;
                    default:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.None;
                        break;
                }

                if (this.Properties.Metadata != null)
                {
                    foreach (var key in this.Properties.Metadata.AllKeys)
                    {
                        request.Metadata.Add(key, this.Properties.Metadata[key]);
                    }
                }

                return client.PutObjectAsync(request);
            });

            // The ETag is stored even when empty, unlike the multipart path, which keeps the old
            // value in that case.
            this.Properties.ETag = result.ETag;
            if (this.Properties.StorageClass == S3StorageClass.Default)
            {
                this.Properties.StorageClass = S3StorageClass.Standard;
            }
            // LastModified comes from the response's Date header, as after a multipart completion.
            this.Properties.LastModified = DateTimeHelper.GetDateTimeFromHttpString(result.HttpHeaders["Date"]);

            if (string.IsNullOrEmpty(this.Properties.ContentEncoding))
            {
                // As after a multipart upload, an unset ContentEncoding leads to a rewrite from
                // Properties that replaces the "identity" header sent above.
                await this.SetPropertiesAsync(this.Properties);
            }
        }

        /// <summary>
        /// Uploads the content of the stream via multi-part upload.
        /// </summary>
        /// <param name="openCallback">The open callback.</param>
        /// <param name="closeCallback">The close callback.</param>
        /// <param name="failIfExists">Whether to fail if already exists.</param>
        /// <param name="resume">Try resuming failed uploads.</param>
        /// <param name="callback">The callback to report operation progress.</param>
        public async Task PutLargeAsync(
            Func<Stream> openCallback,
            Action<Stream> closeCallback,
            bool failIfExists,
            bool resume,
            Func<long, bool> callback)
        {
            // Both callbacks are required: every part upload opens its own stream and hands it
            // back when done.
            if (openCallback == null)
            {
                throw new ArgumentNullException("openCallback");
            }
            if (closeCallback == null)
            {
                throw new ArgumentNullException("closeCallback");
            }

            var partSize = 0L;
            // Properties.Length must hold the source length before calling; a null Length gives
            // zero parts and a completion request with an empty part list.
            var length = Properties.Length ?? 0;
            var uploadId = default(string);
            var parts = new List<S3Part>();

            // check for pending uploads
            var pendingForThisKey =
                (await GetMultipartUploadsAsync()).OrderByDescending(x => x.CreatedAt);
            // Only the most recently created pending upload whose key is this object's name is
            // considered.
            var pending = pendingForThisKey.FirstOrDefault();
            // Without a pending upload, a new one is always started below.
            if (pending != null)
            {
                // Reuse is tried only when failIfExists or resume is set; otherwise the pending
                // upload is aborted.
                if (failIfExists || resume)
                {
                    // fetch list of already uploaded parts
                    try
                    {
                        // If listing fails, parts stays empty and canResume stays true, so the
                        // pending id is reused and every part is sent again.
                        parts.AddRange(await GetPartsAsync(pending.Id));
                    }
                    catch (AmazonS3Exception)
                    {
                        // ignore errors for the above operation
                    }

                    var canResume = true;

                    if (parts.Count > 0)
                    {
                        // check partSize
                        var sizes = parts.Select(x => x.Size).Distinct().ToList();
                        // The largest part size is taken as the part size of the earlier run.
                        partSize = sizes.Max();
                        // Resume is refused with more than two distinct sizes, or with two when
                        // the smaller occurs more than once: 10, 10, 3 MB passes, 10, 3, 3 MB
                        // fails, so only one short final part is allowed.
                        if (sizes.Count > 2 || (sizes.Count > 1 && parts.Count(x => x.Size == sizes.Min()) > 1))
                        {
                            canResume = false;
                        }
                        else
                        {
                            var last = parts.OrderByDescending(x => x.Number).FirstOrDefault();
                            if (last != null)
                            {
                                // The bytes covered assume parts numbered from 1 with equal size:
                                // parts 1 to 3 at 10 MB give 30 MB, and parts 1, 2 at 10 MB plus
                                // part 3 at 4 MB give 24 MB.
                                var dataUploaded = ((last.Number - 1) * partSize) + last.Size;
                                // The source must be at least as long as the data already
                                // uploaded, and exactly as long once the short final part exists.
                                if (length < dataUploaded || (sizes.Count > 1 && length != dataUploaded))
                                {
                                    canResume = false;
                                }
                            }
                        }
                    }

                    if (canResume)
                    {
                        // The pending upload's id is kept, so parts already present are skipped in
                        // the loop below.
                        uploadId = pending.Id;
                        // With failIfExists, a resumable pending upload raises Conflict carrying
                        // that upload under Data["upload"]; the object's own existence is not
                        // checked here.
                        if (failIfExists)
                        {
                            var exception = new AmazonS3Exception(string.Empty)
                            {
                                StatusCode = HttpStatusCode.Conflict
                            };
                            exception.Data.Add("upload", pending);

                            throw exception;
                        }
                    }
                    else
                    {
                        // The unusable parts and size are dropped, but the pending upload is not
                        // aborted; uploadId stays empty, so a new upload is started below.
                        parts.Clear();
                        partSize = 0L;
                    }
                }
                else
                {
                    try
                    {
                        // Abort failures are ignored, and a new upload is started either way.
                        await AbortMultipartUploadAsync(pending.Id);
                    }
                    catch (AmazonS3Exception)
                    {
                        // Ignore errors
                    }
                }
            }

            if (string.IsNullOrEmpty(uploadId))
            {
                uploadId = await this.InitiateMultipartUploadAsync();
            }

            // A fresh upload, with partSize 0, and any smaller size are raised to max(5 MB, length
            // / 9999); a resumed size of at least 5 MB is kept so new parts line up with the old
            // ones.
            if (partSize < LargeBlockSize)
            {
                partSize = Math.Max(LargeBlockSize, length / 9999);
            }

            // For 100 GiB (107,374,182,400 bytes), partSize is 10,738,492 bytes and the ceiling
            // gives 10,000 parts, the last holding 892 bytes; 12 MB at 5 MB gives 3.
            var numParts = (int)Math.Ceiling(length / (double)partSize);
            var context = callback == null ? null : new ParallelState(numParts, callback);

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, numParts), TaskHelper.UploadDop, async idx =>
            {
                var offset = idx * partSize;
                // Only the final part can be shorter than partSize: in the 12 MB example it is 2
                // MB.
                var blockSize = Math.Min(partSize, length - offset);

                bool exists;
                // The list is shared with the other parallel workers, which add to it further
                // down.
                lock (parts)
                {
                    // Part numbers are one-based, so index idx is part idx + 1.
                    exists = parts.Any(x => x.Number == idx + 1);
                }

                if (!exists)
                {
                    // Each part uploaded opens its own stream, so workers never share a read
                    // position; the finally block hands it back even when the upload fails.
                    var inputStream = openCallback();
                    try
                    {
                        using (var blockStream = new PartialReadStream(inputStream, offset, blockSize, false))
                        using (var wrapper = new ProgressAwareStream(blockStream, bytesSoFar =>
                            context != null && context.SetProgress(idx, bytesSoFar)))
                        {
                            // Only the highest index is flagged as the last part.
                            var part = await this.PutPartAsync(
                                uploadId, wrapper, idx + 1, idx + 1 == numParts);
                            lock (parts)
                            {
                                parts.Add(part);
                            }
                        }
                    }
                    finally
                    {
                        if (closeCallback != null)
                        {
                            closeCallback(inputStream);
                        }
                    }
                }
                else if (context != null && context.SetProgress(idx, blockSize))
                {
                    // Skipped parts count their full size as progress, and a true result from
                    // SetProgress aborts the loop.
                    throw new OperationCanceledException();
                }
            }, CancellationToken.None);

            // Runs after every worker has finished; the parts are ordered by number inside
            // CompleteMultipartUploadAsync.
            await this.CompleteMultipartUploadAsync(uploadId, parts);
        }

        /// <summary>
        /// Gets the bytes in given range.
        /// </summary>
        /// <param name="stream">The stream to store bytes in.</param>
        /// <param name="offset">The offset.</param>
        /// <param name="length">The length.</param>
        /// <param name="useEtag">Use E-tag as etag condition.</param>
        public void GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            // The offset must not be negative and the length must be positive, so the inclusive
            // range below is never empty.
            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }
            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            // The call blocks on Result, so a failed request surfaces wrapped in an
            // AggregateException.
            var response = S3RequestExecutor.Execute(this.Bucket, client =>
            {
                // No VersionId is sent, so the range is read from the current version; offset 100
                // and length 50 request bytes 100 to 149.
                var request = new GetObjectRequest()
                {
                    BucketName = this.Bucket.Name,
                    Key = this.Properties.Name,
                    EtagToMatch = useEtag ? this.Properties.ETag : null,
                    ByteRange = new ByteRange(offset, offset + length - 1)
                };

                return client.GetObjectAsync(request);
            }).Result;

            if (response.ResponseStream != null)
            {
                // Bytes are written at the target stream's current position.
                response.ResponseStream.CopyTo(stream);
            }
        }

        /// <summary>
        /// Deletes the specified versions of the object.
        /// </summary>
        /// <param name="versions">The versions to delete.</param>
        public async Task DeleteAsync(IEnumerable<string> versions)
        {
            if (versions == null)
            {
                throw new ArgumentNullException("versions");
            }

            try
            {
                await S3RequestExecutor.Execute(this.Bucket, client =>
                {
                    // One batch request carries a KeyVersion per id, all for this key; Quiet asks
                    // the service to report only failures.
                    var request = new DeleteObjectsRequest()
                    {
                        Quiet = true,
                        Objects =
                            versions
                            .Select(x =>
                                new KeyVersion()
                                {
                                    VersionId = x,
                                    Key = this.Properties.Name
                                })
                            .ToList(),
                        BucketName = this.Bucket.Name
                    };

                    // Any AmazonS3Exception from the batch is swallowed, so callers are not told
                    // when a version could not be deleted.
                    return client.DeleteObjectsAsync(request);
                });
            }
            catch (AmazonS3Exception)
            {
                // Ignore exceptions
            }
        }

        /// <summary>
        /// Deletes the current version or the whole object (all versions) from a bucket.
        /// </summary>
        /// <param name="useVersionId">Whether to use version ID in the request or not.</param>
        /// <returns>A task.</returns>
        public async Task DeleteAsync(bool useVersionId = false)
        {
            try
            {
                await S3RequestExecutor.Execute(this.Bucket, client =>
                {
                    // Without useVersionId no version id is sent and the request targets the key
                    // itself; with it, Properties.VersionId is deleted.
                    var request = new DeleteObjectRequest()
                    {
                        Key = this.Properties.Name,
                        BucketName = this.Bucket.Name,
                        VersionId = useVersionId ? this.Properties.VersionId : null
                    };

                    return client.DeleteObjectAsync(request);
                });
            }
            catch (AmazonS3Exception e)
            {
                // NotFound and Gone count as already deleted; other S3 errors are rethrown.
                if (e.StatusCode == HttpStatusCode.NotFound ||
                    e.StatusCode == HttpStatusCode.Gone)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Sets some properties on the source object.
        /// </summary>
        /// <param name="props">The properties.</param>
        /// <returns>A task.</returns>
        public async Task SetPropertiesAsync(ObjectProperties props)
        {
            if (props == null)
            {
                throw new ArgumentNullException("props");
            }

            // The object is copied onto itself with REPLACE, because S3 changes an object's
            // headers and metadata only by rewriting it.
            var response = await S3RequestExecutor.Execute(this.Bucket, client =>
            {
                var request = new CopyObjectRequest()
                {
                    SourceBucket = this.Bucket.Name,
                    SourceKey = this.Properties.Name,
                    DestinationBucket = this.Bucket.Name,
                    DestinationKey = this.Properties.Name,
                    MetadataDirective = S3MetadataDirective.REPLACE
                };

                // Restore storage class and server-side encryption flags
                switch (this.Properties.StorageClass)
                {
                    case S3StorageClass.Reduced:
                        request.StorageClass = Amazon.S3.S3StorageClass.ReducedRedundancy;
                        break;
                    case S3StorageClass.StandardInfrequentAccess:
                        request.StorageClass = Amazon.S3.S3StorageClass.StandardInfrequentAccess;
                        break;
                    default:
                        request.StorageClass = Amazon.S3.S3StorageClass.Standard;
                        break;
                }

                switch (this.Properties.Encryption)
                {
                    case S3EncryptionMethod.AES256:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AES256;
                        break;
                    case S3EncryptionMethod.KMS:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.AWSKMS;
                        request.ServerSideEncryptionKeyManagementServiceKeyId = this.Properties.EncryptionKeyId;
                        break;
                    default:
                        request.ServerSideEncryptionMethod = Amazon.S3.ServerSideEncryptionMethod.None;
                        break;
                }

                // Metadata comes from props, else the current collection; with REPLACE, sending
                // none would leave the object without metadata.
                var metadata = props.Metadata ?? this.Properties.Metadata;
                if (metadata != null)
                {
                    foreach (var key in metadata.AllKeys)
                    {
                        request.Metadata[key] = metadata[key];
                    }
                }

                // Set new properties
                request.Headers.ContentType = string.IsNullOrEmpty(props.ContentType) ?
                    this.Properties.ContentType : props.ContentType;
                // ContentType falls back from props to the cached value and finally to
                // application/octet-stream, so it is never sent empty.
                request.Headers.ContentType = string.IsNullOrEmpty(request.Headers.ContentType) ?
                    "application/octet-stream" : request.Headers.ContentType;
                request.Headers.CacheControl = string.IsNullOrEmpty(props.CacheControl) ?
                    this.Properties.CacheControl : props.CacheControl;
                request.Headers.ContentDisposition = string.IsNullOrEmpty(props.ContentDisposition) ?
                    this.Properties.ContentDisposition : props.ContentDisposition;
                // ContentEncoding has no final default, so it is sent empty when neither props nor
                // the cache has one.
                request.Headers.ContentEncoding = string.IsNullOrEmpty(props.ContentEncoding) ?
                    this.Properties.ContentEncoding : props.ContentEncoding;

                return client.CopyObjectAsync(request);
            });

            // Update values
            if (!string.IsNullOrEmpty(response.ETag))
            {
                // The cache is updated only when the copy returned an ETag; empty values in props
                // never overwrite cached ones.
                this.Properties.ETag = response.ETag;

                if (!string.IsNullOrEmpty(response.LastModified))
                {
                    this.Properties.LastModified = DateTimeHelper.GetDateTimeFromIsoString(response.LastModified);
                }
                if (!string.IsNullOrEmpty(response.VersionId))
                {
                    this.Properties.VersionId = response.VersionId;
                }

                if (!string.IsNullOrEmpty(props.CacheControl))
                {
                    this.Properties.CacheControl = props.CacheControl;
                }
                if (!string.IsNullOrEmpty(props.ContentDisposition))
                {
                    this.Properties.ContentDisposition = props.ContentDisposition;
                }
                if (!string.IsNullOrEmpty(props.ContentEncoding))
                {
                    this.Properties.ContentEncoding = props.ContentEncoding;
                }
                if (!string.IsNullOrEmpty(props.ContentType))
                {
                    this.Properties.ContentType = props.ContentType;
                }
                if (props.Metadata != null)
                {
                    // The caller's collection is stored by reference, so later changes to it show
                    // up in Properties.
                    this.Properties.Metadata = props.Metadata;
                }
            }
        }

        /// <summary>
        /// Gets Access Control Policy settings for this object.
        /// </summary>
        /// <returns>The object ACL.</returns>
        public Task<S3AccessControlPolicy> GetAclAsync()
        {
            // ACLs are read through the bucket, with this object's key as target.
            return this.Bucket.GetAclAsync(this.Properties.Name);
        }

        /// <summary>
        /// Sets Access Control Policy settings for this object.
        /// </summary>
        /// <param name="policy">The object ACL.</param>
        /// <returns>An awaitable task.</returns>
        public Task SetAclAsync(S3AccessControlPolicy policy)
        {
            // The policy is written through the bucket, with this object's key as target.
            return this.Bucket.SetAclAsync(policy, this.Properties.Name);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">S3 object to be compared.</param>
        /// <returns>
        /// <c>true</c> if this instance is the same object; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(S3Object other)
        {
            // Two wrappers are equal when their buckets are equal and their ObjectProperties
            // compare equal; a null other is not checked here.
            return
                this.Bucket.Equals(other.Bucket) &&
                this.Properties.Equals(other.Properties);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to be compared.</param>
        /// <returns>
        /// <c>true</c> if this instance is the same object; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            var other = obj as S3Object;
            if (other != null)
            {
                return Equals(other);
            }

            // For any other type this is reference equality, which is false since such an object
            // can never be this instance.
            return base.Equals(obj);
        }

        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // XOR of the same two hash codes keeps equal objects hashing alike, as Equals
            // requires.
            return
                this.Bucket.GetHashCode() ^
                this.Properties.GetHashCode();
        }

        /// <summary>
        /// Copies this object to the target on the server and reports the bytes copied.
        /// </summary>
        /// <param name="target">The target object.</param>
        /// <param name="token">The cancellation token, checked before the copy starts.</param>
        /// <param name="progress">Receives the length of the object once it is copied.</param>
        /// <returns>An awaitable task.</returns>
        public async Task CopyAsync(S3Object target, CancellationToken token, IProgress<long> progress = null)
        {
            // The token is checked only before the copy starts; the server-side copy itself cannot
            // be cancelled.
            token.ThrowIfCancellationRequested();
            // The copy runs from the target's side, so the target's storage class and encryption
            // settings apply.
            await target.CopyFromAsync(this);
            if (progress != null)
            {
                // Progress is reported once, after the copy, as the full length, or 0 when Length
                // is unknown.
                progress.Report(this.Properties.Length.GetValueOrDefault());
            }
        }

        /// <summary>
        /// Points this instance at another object, e.g. the new key after a rename.
        /// </summary>
        /// <param name="other">The object to take the bucket, parent and properties from.</param>
        public void Assign(S3Object other)
        {
            // The other object's Properties instance is shared, not duplicated, so later updates
            // through either wrapper show in both.
            this.Bucket = other.Bucket;
            this.Parent = other.Parent;
            this.Properties = other.Properties;
            this.Name = other.Name;
        }

        /// <summary>
        /// Populates the serialization data for this object.
        /// </summary>
        /// <param name="info"><see cref="T:System.Runtime.Serialization.SerializationInfo"/> object.</param>
        /// <param name="context"><see cref="T:System.Runtime.Serialization.StreamingContext"/> object.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Tag and Name are not stored; the serialization constructor recomputes Name from the
            // key, and Tag starts as null.
            info.AddValue("Properties", this.Properties);
            info.AddValue("Parent", this.Parent);
            info.AddValue("Bucket", this.Bucket);
        }
    }
}
