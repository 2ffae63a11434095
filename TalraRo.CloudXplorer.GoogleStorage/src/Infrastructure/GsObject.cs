/*
 * Represents one stored object, or one generation of it, in a Google Cloud Storage bucket, and
 * performs its HTTP operations: signed URLs, ranged and parallel block downloads, uploads,
 * server-side copies, metadata rewrites, ACL access and deletion. Each operation builds a request
 * through Request and has RequestHelper send it, with GsStorage.SignRequestAsync signing it just
 * before sending. What the response headers or XML body report is written back into the shared
 * Properties instance. The object's address comes from Uri, which adds a generation query only for
 * noncurrent versions. Properties is both the local cache and the input for requests: PutAsync and
 * CopyFromAsync read it, and GetPropertiesAsync refreshes it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    /// <summary>
    /// Equality and hashing combine the bucket with the ObjectProperties value. Serialization
    /// stores only Properties, Parent and Bucket; Name is recomputed from Properties by both
    /// constructors.
    /// </summary>
    [Serializable]
    public class GsObject : IGsItem, ISerializable, IEquatable<GsObject>
    {
        private const long MB = 1024 * 1024;

        /// <summary>
        /// Block size for the ranged GETs in GetAsync: 5 × 1,048,576 = 5,242,880 bytes per block,
        /// with the last block carrying the remainder.
        /// </summary>
        public const long LargeBlockSize = 5 * MB;

        internal GsObject(GsBucket bucket, ObjectProperties properties)
            : this(bucket, null, properties)
        {
        }

        internal GsObject(GsBucket bucket, GsFolder parent, ObjectProperties properties)
        {
            Parent = parent;
            Bucket = bucket;
            Properties = properties;
            // Name is the segment after the last '/': "photos/a.png" gives "a.png". A key ending
            // in '/', such as "photos/", gives an empty Name, which IsPlaceholder reports.
            Name = Properties.Name.Split('/').LastOrDefault();
        }

        /// <summary>
        /// Deserialization constructor; the keys must match those written by GetObjectData.
        /// </summary>
        protected GsObject(SerializationInfo info, StreamingContext context)
        {
            Properties = (ObjectProperties)info.GetValue("Properties", typeof(ObjectProperties));
            Parent = (GsFolder)info.GetValue("Parent", typeof(GsFolder));
            Bucket = (GsBucket)info.GetValue("Bucket", typeof(GsBucket));
            Name = Properties.Name.Split('/').LastOrDefault();
        }

        public string Name { get; private set; }

        public GsBucket Bucket { get; private set; }

        public GsFolder Parent { get; private set; }

        public ObjectProperties Properties { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// True when the key is empty or ends in '/', since Name is then empty.
        /// </summary>
        public bool IsPlaceholder
        {
            get { return string.IsNullOrEmpty(Name); }
        }

        public string Uri
        {
            get
            {
                // Trimming both sides guarantees exactly one slash between the bucket URI and the
                // key, even when the bucket URI ends in '/' and the key starts with '/'.
                var uri = string.Format("{0}/{1}",
                    Bucket.Uri.TrimEnd('/'),
                    Properties.Name.TrimStart('/'));

                // Only an explicitly noncurrent version gets ?generation=; when IsLive is null or
                // true, the plain URI addresses the current object.
                if (Properties.IsLive.HasValue)
                {
                    if (!Properties.IsLive.Value)
                    {
                        uri += "?generation=" + Properties.VersionId;
                    }
                }

                return uri;
            }
        }

        public string Path
        {
            get { return Properties.Name; }
        }

        /// <summary>
        /// Builds a query-string signed URL. The string to sign is the method, an empty
        /// Content-MD5, an empty Content-Type, the expiry in Unix seconds and /bucket/key,
        /// separated by newlines; it is HMAC-SHA1 signed with the account key and Base64-encoded.
        /// state carries the HTTP method as a string, where null or empty means GET. A null
        /// expiration means one day from now.
        /// </summary>
        public string GetPresignedUrl(DateTime? expiration, object state)
        {
            if (expiration == null)
            {
                expiration = DateTime.UtcNow.AddDays(1);
            }

            var method = (string)state;

            if (string.IsNullOrEmpty(method))
            {
                method = "GET"; 
            }

            // Expiry in whole Unix seconds after conversion to UTC; the cast truncates any
            // fraction. For example, an expiration one day after the epoch gives 86400.
            var unixTime = (long)(expiration.Value.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalSeconds;

            var builder = new StringBuilder();
            builder.Append(method).Append('\n');
            builder.Append('\n'); // content md5
            builder.Append('\n'); // content type
            builder.Append(unixTime).Append('\n'); // expires

            builder.Append('/').Append(Bucket.Name);
            builder.Append('/').Append(Properties.Name); // CanonicalizedResource

            var account = Bucket.Account.AccountInfo;

            using (var hmacsha1 = new HMACSHA1(Encoding.UTF8.GetBytes(account.AccountKey)))
            {
                // '+' and '/' in the Base64 signature are percent-encoded because they would
                // otherwise change meaning inside the query string.
                var base64String = Convert.ToBase64String(hmacsha1.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString())));
                
                var result = Uri;
                // A noncurrent version's Uri already carries ?generation=, so the signing
                // parameters are then joined with '&' instead of '?'.
                if (!result.Contains('?'))
                {
                    result += "?";
                }
                else
                {
                    result += "&";
                }

                return result + string.Format(
                    "GoogleAccessId={0}&Expires={1}&Signature={2}",
                    account.AccountName,
                    unixTime,
                    base64String.Replace("+", "%2B").Replace("/", "%2F"));
            }
        }

        /// <summary>
        /// Synchronously copies bytes offset to offset+length-1 into stream; offset 100 with length
        /// 50 requests bytes 100–149. useEtag adds If-Match with the cached ETag, so the read fails
        /// if the object has changed. Because the call blocks on Wait(), failures surface wrapped
        /// in an AggregateException.
        /// </summary>
        public void GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (length <= 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            var uri = new Uri(Uri);

            var request = Request.Get(uri);

            if (useEtag)
            {
                request.Headers["If-Match"] = Properties.ETag;
            }

            request.AddRange(offset, offset + length - 1);

            RequestHelper.SendRequestAsync(request, async () =>
            {
                await GsStorage.SignRequestAsync(Bucket.Account, request);
            }, response =>
            {
                using (var responseStream = response.GetResponseStream())
                {
                    responseStream.CopyTo(stream);
                }
            }).Wait();
        }

        /// <summary>
        /// ACL calls are delegated to the bucket with this object's key.
        /// </summary>
        public Task<GsAccessControlPolicy> GetAclAsync()
        {
            return Bucket.GetAclAsync(Properties.Name);
        }

        public Task SetAclAsync(GsAccessControlPolicy acl)
        {
            return Bucket.SetAclAsync(acl, Properties.Name);
        }

        /// <summary>
        /// Rewrites headers and metadata by copying the object onto itself with the REPLACE
        /// directive. REPLACE discards anything not resent, so each field falls back to the current
        /// Properties value when props leaves it empty. Content-Type falls back further to
        /// binary/octet-stream.
        /// </summary>
        public Task SetPropertiesAsync(ObjectProperties props)
        {
            if (props == null)
            {
                throw new ArgumentNullException("props");
            }

            var uri = new Uri(Uri);
            var request = Request.Put(uri);
            request.Headers.Add("x-goog-copy-source", Bucket.Name + "/" + Properties.Name);
            request.Headers.Add("x-goog-metadata-directive", "REPLACE");

            // A non-null props.Metadata replaces the whole custom metadata set; it is not merged
            // with the existing entries.
            var metadata = props.Metadata ?? Properties.Metadata;
            if (metadata != null)
            {
                foreach (var key in metadata.AllKeys)
                {
                    request.Headers["x-goog-meta-" + key] = metadata[key];
                }
            }

            request.ContentType = string.IsNullOrEmpty(props.ContentType) ? Properties.ContentType : props.ContentType;
            request.ContentType = string.IsNullOrEmpty(request.ContentType) ? "binary/octet-stream" : request.ContentType;

            request.Headers["Cache-Control"] = string.IsNullOrEmpty(props.CacheControl) ? Properties.CacheControl : props.CacheControl;
            request.Headers["Content-Disposition"] = string.IsNullOrEmpty(props.ContentDisposition) ? Properties.ContentDisposition : props.ContentDisposition;
            request.Headers["Content-Encoding"] = string.IsNullOrEmpty(props.ContentEncoding) ? Properties.ContentEncoding : props.ContentEncoding;
            request.Headers["Content-Language"] = string.IsNullOrEmpty(props.ContentLanguage) ? Properties.ContentLanguage : props.ContentLanguage;

            return RequestHelper.SendRequestAsync(request, async () =>
            {
                await GsStorage.SignRequestAsync(Bucket.Account, request);
            }, response =>
            {
                using (var responseStream = response.GetResponseStream())
                {
                    XmlDocument xml = Response.GetXmlFromResponseStream(responseStream);

                    // A body that lacks ETag or LastModified, or cannot be parsed, is tolerated;
                    // the ETag header is then used below.
                    try
                    {
                        Properties.ETag = xml.GetNodeStringValue("//ETag");
                        Properties.LastModified = xml.GetNodeDateTimeValue("//LastModified", true);
                    }
                    catch (Exception)
                    {}

                    if (string.IsNullOrEmpty(Properties.ETag))
                    {
                        Properties.ETag = response.Headers["ETag"];
                    }
                }

                // Local Properties are updated only after the request has succeeded, and only for
                // the fields that props actually set.
                if (!string.IsNullOrEmpty(props.CacheControl))
                {
                    Properties.CacheControl = props.CacheControl;
                }
                if (!string.IsNullOrEmpty(props.ContentDisposition))
                {
                    Properties.ContentDisposition = props.ContentDisposition;
                }
                if (!string.IsNullOrEmpty(props.ContentEncoding))
                {
                    Properties.ContentEncoding = props.ContentEncoding;
                }
                if (!string.IsNullOrEmpty(props.ContentType))
                {
                    Properties.ContentType = props.ContentType;
                }
                if (props.Metadata != null)
                {
                    Properties.Metadata = props.Metadata;
                }
            });
        }

        /// <summary>
        /// HEAD request that overwrites the cached header-based fields; a string header missing
        /// from the response leaves its field null. Custom metadata is replaced only when at least
        /// one x-goog-meta- header comes back, with the prefix stripped: x-goog-meta-owner becomes
        /// key owner.
        /// </summary>
        public Task GetPropertiesAsync()
        {
            var uri = new Uri(Uri);
            var request = Request.Head(uri);

            return RequestHelper.SendRequestAsync(request, async () =>
            {
                await GsStorage.SignRequestAsync(Bucket.Account, request);
            }, response =>
            {
                Properties.ETag = response.Headers["ETag"];
                Properties.LastModified = DateTimeHelper.GetDateTimeFromHttpString(response.Headers["Last-Modified"]);
                Properties.Length = response.ContentLength;
                Properties.ContentType = response.Headers["Content-Type"];
                Properties.ContentEncoding = response.Headers["Content-Encoding"];
                Properties.ContentDisposition = response.Headers["Content-Disposition"];
                Properties.ContentLanguage = response.Headers["Content-Language"];
                Properties.CacheControl = response.Headers["Cache-Control"];
                Properties.VersionId = response.Headers["x-goog-generation"];

                if (response.Headers.AllKeys.Any(x => x.StartsWith("x-goog-meta-", StringComparison.OrdinalIgnoreCase)))
                {
                    Properties.Metadata = new NameValueCollection();
                    foreach (var key in response.Headers.AllKeys.Where(x => x.StartsWith("x-goog-meta-", StringComparison.OrdinalIgnoreCase)))
                    {
                        var name = key.Substring("x-goog-meta-".Length);
                        Properties.Metadata[name] = response.Headers[key];
                    }
                }
            });
        }

        /// <summary>
        /// Lists versions under this key and keeps only the GsObject entries that Equals reports as
        /// equal to this one. The result therefore depends on how GsBucket and ObjectProperties
        /// define equality.
        /// </summary>
        public async Task<IEnumerable<ObjectProperties>> GetVersionsAsync(bool includeLatest = false)
        {
            var items = await Bucket.ListVersionsAsync(Properties.Name, includeLatest);

            return from item in items.OfType<GsObject>()
                   where Equals(item)
                   select item.Properties;
        }

        /// <summary>
        /// Probes with GetPropertiesAsync, so a true result also refreshes Properties. 404 and 410
        /// mean the object is absent; other storage errors propagate.
        /// </summary>
        public async Task<bool> ExistsAsync()
        {
            try
            {
                await GetPropertiesAsync();
                return true;
            }
            catch (GoogleStorageException ex)
            {
                if (ex.HttpErrorCode == 410 || ex.HttpErrorCode == 404)
                {
                    return false;
                }

                throw;
            }
        }

        /// <summary>
        /// Deletes the object, or one specific version when a generation query is added. 404 and
        /// 410 count as success, so repeating a delete does not throw.
        /// </summary>
        public async Task DeleteAsync(bool useVersionId = false)
        {
            try
            {
                // A null IsLive is treated as the live version.
                var isLiveVersion = !Properties.IsLive.HasValue || Properties.IsLive.Value;

                UriQueryBuilder builder = null;

                // A noncurrent generation is only reachable by its number; the live one only when
                // asked for (otherwise a versioned bucket keeps it as noncurrent).
                if (!isLiveVersion || useVersionId)
                {
                    builder = new UriQueryBuilder();
                    builder.Add("generation", Properties.VersionId);
                }

                var uri = new Uri(Uri);
                var request = Request.Delete(uri, builder);

                await RequestHelper.SendRequestAsync(request, async () =>
                {
                    await GsStorage.SignRequestAsync(Bucket.Account, request);
                });
            }
            catch (GoogleStorageException ex)
            {
                if (ex.HttpErrorCode == 404 || ex.HttpErrorCode == 410)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Downloads the whole object into stream as LargeBlockSize ranges, run in parallel up to
        /// TaskHelper.DownloadDop and each written at its own offset through PartialWriteStream.
        /// The size comes from the cached Properties.Length, so it must be current; a missing
        /// length counts as 0, giving zero blocks and no requests. When callback is given, progress
        /// goes through ParallelState, and a true result from SetProgress on an already-written
        /// block is turned into OperationCanceledException.
        /// </summary>
        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            long contentLength = Properties.Length ?? 0;

            long currentStreamPosition = stream.CanSeek ? stream.Position : 0;

            // Ceiling division: 12 MB gives 12/5 = 2 full blocks, plus 1 for the 2 MB remainder,
            // so 3 blocks at offsets 0, 5 MB and 10 MB.
            var indexNumber = contentLength / LargeBlockSize + (contentLength % LargeBlockSize == 0 ? 0 : 1);

            // Workers take their block index from this queue rather than from their own loop
            // value, so each index is dequeued once regardless of the order in which workers run.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)indexNumber));

            // The ETag is captured once and sent as If-Match on every block, so all ranges must
            // come from the same object version. A change midway makes the remaining requests fail
            // instead of mixing contents.
            var etag = Properties.ETag;

            // The state records finished block indices for this stream and ETag, which lets a
            // repeated download skip blocks already written.
            var state = PartialDownloadState.Create(stream, etag);
            try
            {
                var context = (callback == null) ? null : new ParallelState((int)indexNumber, callback);

                await ParallelHelper.ForEachAsync(Enumerable.Range(0, (int)indexNumber), TaskHelper.DownloadDop, async x =>
                {
                    int index;
                    if (!queue.TryDequeue(out index))
                    {
                        return;
                    }

                    var offset = index * LargeBlockSize;

                    // The last block is shorter: with 12 MB in total, index 2 starts at 10 MB and
                    // gets Math.Min(5 MB, 2 MB) = 2 MB.
                    var totalBytes = Math.Min(LargeBlockSize, contentLength - offset);

                    // An already-written block is counted as fully transferred for progress and is
                    // not fetched again.
                    if (state.HasIndex(index))
                    {
                        if (context != null && context.SetProgress(index, totalBytes))
                        {
                            throw new OperationCanceledException();
                        }

                        return;
                    }

                    using (var blockStream = new PartialWriteStream(stream, offset, false))
                    using (var wrapper = new ProgressAwareStream(blockStream, bytesCopied => context != null && context.SetProgress(index, bytesCopied)))
                    {
                        var uri = new Uri(Uri);
                        var request = Request.Get(uri);

                        if (!string.IsNullOrEmpty(etag))
                        {
                            request.Headers.Add("If-Match", etag);
                        }

                        request.AddRange(offset, offset + totalBytes - 1);

                        await RequestHelper.SendRequestAsync(request, async () =>
                        {
                            await GsStorage.SignRequestAsync(Bucket.Account, request);
                        }, response =>
                        {
                            using (var responseStream = response.GetResponseStream())
                            {
                                responseStream.CopyTo(wrapper);
                            }
                        });
                    }

                    // The block is marked only after its bytes were copied, so a failed block is
                    // not recorded as done.
                    state.WriteIndex(index);
                }, CancellationToken.None);

                // Reached only when every block has succeeded.
                state.Complete();
            }
            catch (Exception exception)
            {
                // Errors may arrive wrapped, so the storage error is also looked for one level
                // down. A 404 or 410 calls Abort on the state before it is disposed; other
                // failures only dispose it. The most specific exception found is rethrown.
                var wex = exception as GoogleStorageException ?? exception.InnerException as GoogleStorageException;
                if (wex != null)
                {
                    if (wex.HttpErrorCode == 404 || wex.HttpErrorCode == 410)
                    {
                        state.Abort();
                    }
                }

                state.Dispose();
                throw wex ?? exception.InnerException ?? exception;
            }
        }

        public Task PutAsync(Stream stream)
        {
            return PutAsync(stream, null);
        }

        /// <summary>
        /// Uploads stream in a single PUT, sending only the non-empty cached Properties fields as
        /// headers. The content is buffered through BufferStream to obtain its MD5, which is sent
        /// as Content-MD5 and in x-goog-hash.
        /// </summary>
        public async Task PutAsync(Stream stream, Func<long, bool> callback)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            var uri = new Uri(Uri);
            var request = Request.Put(uri);

            if (!string.IsNullOrEmpty(Properties.CacheControl))
            {
                request.Headers["Cache-Control"] = Properties.CacheControl;
            }
            if (!string.IsNullOrEmpty(Properties.ContentDisposition))
            {
                request.Headers["Content-Disposition"] = Properties.ContentDisposition;
            }
            if (!string.IsNullOrEmpty(Properties.ContentEncoding))
            {
                request.Headers["Content-Encoding"] = Properties.ContentEncoding;
            }
            if (!string.IsNullOrEmpty(Properties.ContentLanguage))
            {
                request.Headers["Content-Language"] = Properties.ContentLanguage;
            }

            if (Properties.Metadata != null)
            {
                foreach (var key in Properties.Metadata.AllKeys)
                {
                    request.Headers["x-goog-meta-" + key] = Properties.Metadata[key];
                }
            }

            var pos = stream.Position;
            BufferStream buffer;

            try
            {
                buffer = BufferStream.Get(stream);

                var hash = Convert.ToBase64String(buffer.ContentHash);

                request.Headers["Content-MD5"] = hash;
                request.Headers["x-goog-hash"] = "md5=" + hash;

            }
            finally
            {
                // The caller's stream position is restored even if buffering throws.
                stream.Position = pos;
            }

            var contentType = string.IsNullOrEmpty(Properties.ContentType) ? "binary/octet-stream" : Properties.ContentType;

            // callback receives the running byte count of the upload.
            using (var wrapper = new ProgressAwareStream(buffer ?? stream, bytesSoFar => callback != null && callback(bytesSoFar)))
            {
                await RequestHelper.SendRequestAsync(request, wrapper, contentType, async () =>
                {
                    await GsStorage.SignRequestAsync(Bucket.Account, request);
                }, response =>
                {
                    Properties.ETag = response.Headers["ETag"];
                    // LastModified is taken from the response Date header, not from Last-Modified.
                    Properties.LastModified = DateTimeHelper.GetDateTimeFromHttpString(response.Headers["Date"]);
                    Properties.VersionId = response.Headers["x-goog-generation"];

                    long length;
                    // Length is updated only when x-goog-stored-content-length parses as a number.
                    if (long.TryParse(response.Headers["x-goog-stored-content-length"], out length))
                    {
                        Properties.Length = length;
                    }
                });
            }
        }

        /// <summary>
        /// Server-side copy of source, optionally of a specific generation, onto this object's key.
        /// With failIfExists, an extra HEAD runs first, and a 409 GoogleStorageException is thrown
        /// if the target exists. The request is signed with the source bucket's account.
        /// </summary>
        public async Task CopyFromAsync(GsObject source, bool failIfExists = false)
        {
            if (failIfExists && await ExistsAsync())
            {
                throw new GoogleStorageException(global::TalraRo.CloudXplorer.GoogleStorage.Properties.Error.ObjectAlreadyExists)
                {
                    HttpErrorCode = 409,
                    HttpErrorMessage = global::TalraRo.CloudXplorer.GoogleStorage.Properties.Error.ObjectAlreadyExists
                };
            }

            var uri = new Uri(Uri);
            var request = Request.Put(uri);

            if (!string.IsNullOrEmpty(source.Properties.CacheControl))
            {
                request.Headers["Cache-Control"] = source.Properties.CacheControl;
            }
            if (!string.IsNullOrEmpty(source.Properties.ContentDisposition))
            {
                request.Headers["Content-Disposition"] = source.Properties.ContentDisposition;
            }
            if (!string.IsNullOrEmpty(source.Properties.ContentEncoding))
            {
                request.Headers["Content-Encoding"] = source.Properties.ContentEncoding;
            }
            if (!string.IsNullOrEmpty(source.Properties.ContentLanguage))
            {
                request.Headers["Content-Language"] = source.Properties.ContentLanguage;
            }

            // COPY keeps the source's custom metadata on the new object, while the standard
            // headers set above come from the source's cached Properties.
            request.Headers["x-goog-metadata-directive"] = "COPY";
            request.Headers["x-goog-copy-source"] = source.Bucket.Name + "/" + source.Properties.Name;

            if (!string.IsNullOrEmpty(source.Properties.VersionId))
            {
                request.Headers["x-goog-copy-source-generation"] = source.Properties.VersionId;
            }

            await RequestHelper.SendRequestAsync(request, async () =>
            {
                await GsStorage.SignRequestAsync(source.Bucket.Account, request);
            }, response =>
            {
                if (Properties.Length == null || Properties.Length < 0)
                {
                    var contentLengthHeader = response.Headers["x-goog-stored-content-length"];

                    long length;
                    if (!string.IsNullOrEmpty(contentLengthHeader) && long.TryParse(contentLengthHeader, out length))
                    {
                        Properties.Length = length;
                    }
                }
                Properties.VersionId = response.Headers["x-goog-generation"];

                using (var responseStream = response.GetResponseStream())
                {
                    // ETag and LastModified come from the XML body; if that cannot be read or
                    // parsed, the ETag and Date headers are used instead.
                    try
                    {
                        var xml = Response.GetXmlFromResponseStream(responseStream);
                        Properties.ETag = xml.GetNodeStringValue("//ETag");
                        Properties.LastModified = xml.GetNodeDateTimeValue("//LastModified", true);
                    }
                    catch (Exception)
                    {
                        Properties.ETag = response.Headers["ETag"];
                        Properties.LastModified = DateTimeHelper.GetDateTimeFromHttpString(response.Headers["Date"]);
                    }
                }
            });

            // After a successful copy, the cached standard fields mirror the source's cached
            // values. This includes Length, which replaces any value taken from the header above.
            Properties.Length = source.Properties.Length;
            Properties.ContentType = source.Properties.ContentType;
            Properties.ContentEncoding = source.Properties.ContentEncoding;
            Properties.CacheControl = source.Properties.CacheControl;
            Properties.ContentDisposition = source.Properties.ContentDisposition;
            Properties.ContentLanguage = source.Properties.ContentLanguage;
            Properties.Owner = source.Properties.Owner;
        }

        /// <summary>
        /// Two objects are equal when both bucket and properties are equal. GetHashCode XORs the
        /// same two hashes, so equal objects hash alike.
        /// </summary>
        public bool Equals(GsObject other)
        {
            return Bucket.Equals(other.Bucket) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var gsObject = obj as GsObject;

            if (gsObject != null)
            {
                return Equals(gsObject);
            }

            // Falls back to reference equality, so any argument that is not a GsObject, including
            // null, compares unequal.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Bucket.GetHashCode() ^ Properties.GetHashCode();
        }

        /// <summary>
        /// Writes the three values that the serialization constructor reads back under the same
        /// keys.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            info.AddValue("Parent", Parent);
            info.AddValue("Bucket", Bucket);
        }
    }
}
