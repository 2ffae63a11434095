/*
 * Represents one Drive file and carries out every remote operation on it by building HTTP requests
 * against the Drive REST endpoints, signing each through GoogleDriveStorage.SignRequestAsync with
 * the stored account, and sending it through RequestHelper. An instance holds the account, an
 * optional parent folder and a FileProperties record. Parse turns an API Item into a File, and
 * copy, move, rename and upload return new File objects built from the server's reply rather than
 * changing this one. Downloads split content into 4 MB blocks fetched in parallel with range
 * requests and tracked in a partial-download state, while uploads above that size go through a
 * resumable session kept in an UploadSessionManager keyed by the file's path. Metadata and
 * permission changes go out as one multipart batch body produced by BuildBatchRequest.
 */
namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.Serialization;
    using System.Text;
    using System.Threading;
    using Common;
    using Common.Storage;
    using GoogleDrive.Helpers;
    using GoogleDrive.Infrastructure.Json;
    using GoogleDrive.Properties;
    using Newtonsoft.Json;
    using System.Threading.Tasks;

    /// <summary>
    /// Serializable both through the attribute and through ISerializable: GetObjectData and the
    /// protected constructor exchange exactly three named values, Properties, Parent and Account,
    /// so the names in both places must stay identical. Equality uses only Account and Properties.
    /// </summary>
    [Serializable]
    public class File : IGoogleDriveItem, ISerializable, IEquatable<File>
    {
        /// <summary>
        /// Binary multiples: KB is 1,024 bytes, MB is 1,048,576 and GB is 1,073,741,824, all as
        /// long so products of block indexes and sizes stay in 64-bit arithmetic.
        /// </summary>
        public const long KB = 1024;

        public const long MB = KB * KB;

        public const long GB = KB * KB * KB;

        /// <summary>
        /// 4 × 1,048,576 = 4,194,304 bytes. The same value is the block size for parallel downloads
        /// in GetAsync, the chunk size in PutLargeAsync and the threshold in PutAsync: only a file
        /// strictly larger goes resumable, so a file of exactly 4,194,304 bytes is still sent as
        /// one multipart request.
        /// </summary>
        public const long LargeBlockSize = 4 * MB;

        /// <summary>
        /// Builds a file with no parent; upload, copy and move then address the parent as "root",
        /// and Parse gives results an empty path prefix.
        /// </summary>
        internal File(IStorageAccount account, FileProperties properties)
            : 
            this(account, null, properties)
        {
        }

        /// <summary>
        /// Stores the references as given without checks; Properties must not be null, since Id,
        /// Name, Uri, Path and every request read it.
        /// </summary>
        internal File(
            IStorageAccount account, 
            Folder parent, 
            FileProperties properties)
        {
            Parent = parent;
            Account = account;
            Properties = properties;
        }

        /// <summary>
        /// Deserialization constructor paired with GetObjectData; Account comes back as an
        /// IStorageAccount, so the concrete account object must itself be serializable.
        /// </summary>
        protected File(SerializationInfo info, StreamingContext context)
        {
            Properties = (FileProperties)info.GetValue("Properties", typeof(FileProperties));
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        public string Id
        {
            get { return Properties.Id; }
        }

        /// <summary>
        /// Returns the last '/'-separated segment of the stored name: "docs/reports/q.pdf" gives
        /// "q.pdf", a name ending in '/' gives an empty string, and a name without '/' is returned
        /// whole.
        /// </summary>
        public string Name
        {
            get { return Properties.Name.Split('/').LastOrDefault(); }
        }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        public FileProperties Properties { get; private set; }

        public object Tag { get; set; }

        /// <summary>
        /// Leading slashes are trimmed so the path joins "/files/" without a double slash: name
        /// "/a/b.txt" with Id "x1" yields BaseUri + "/files/a/b.txt?id=x1". The id query is omitted
        /// when Id is null or empty.
        /// </summary>
        public string Uri
        {
            get
            {
                string uri = GoogleDriveStorage.BaseUri + "/files/" + Properties.Name.TrimStart('/');

                if (!string.IsNullOrEmpty(Properties.Id))
                {
                    uri += "?" + string.Format("id={0}", Properties.Id);
                }

                return uri;
            }
        }

        /// <summary>
        /// The full stored name, unlike Name, which keeps only the last segment; Parse builds it as
        /// the parent's name plus the item name.
        /// </summary>
        public string Path
        {
            get { return Properties.Name; }
        }

        /// <summary>
        /// Maps each native Google Docs MIME type to the extension of the format GetExportLink
        /// prefers for it, so an exported file gets a matching suffix. Comparison is
        /// case-insensitive; null, empty and any other type, including ordinary uploaded files,
        /// give an empty string.
        /// </summary>
        internal static string GetExtension(string mimeType)
        {
            if (string.IsNullOrEmpty(mimeType))
            {
                return string.Empty;
            }

            switch (mimeType.ToLowerInvariant())
            {
                case "application/vnd.google-apps.document":
                    return ".docx";

                case "application/vnd.google-apps.drawing":
                    return ".png";

                case "application/vnd.google-apps.presentation":
                    return ".pptx";

                case "application/vnd.google-apps.spreadsheet":
                    return ".xlsx";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Chooses the URL ExportAsync downloads from. Returns null when there are no export links,
        /// which makes ExportAsync write nothing.
        /// </summary>
        internal static string GetExportLink(File file)
        {
            var mimeType = file.Properties.MimeType;

            if (file.Properties.ExportLinks == null || file.Properties.ExportLinks.Count == 0)
            {
                return null;
            }

            // Stays empty for MIME types outside the switch, which forces the fallback below.
            string googleMimeType = string.Empty;
            if (!string.IsNullOrEmpty(mimeType))
            {
                switch (mimeType.ToLowerInvariant())
                {
                    case "application/vnd.google-apps.document":
                        googleMimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                        break;

                    case "application/vnd.google-apps.drawing":
                        googleMimeType = "image/png";
                        break;

                    case "application/vnd.google-apps.presentation":
                        googleMimeType = "application/vnd.openxmlformats-officedocument.presentationml.presentation";
                        break;

                    case "application/vnd.google-apps.spreadsheet":
                        googleMimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                        break;
                }
            }

            string value;
            // When no preferred format applies or the links lack it, the first entry the
            // collection enumerates is used: a spreadsheet offering only PDF and CSV links gets
            // whichever of those comes first.
            if (string.IsNullOrEmpty(googleMimeType) || 
                !file.Properties.ExportLinks.TryGetValue(googleMimeType, out value))
            {
                return file.Properties.ExportLinks.First().Value;
            }
            
            return value;
        }

        /// <summary>
        /// Converts an API Item into a File under the given parent; a null item yields null, so
        /// callers that pass a reply straight through return null when no item came back.
        /// </summary>
        internal static File Parse(IStorageAccount account, Folder parent, Item item)
        {
            if (item == null)
            {
                return null;
            }

            // No separator is inserted between the parent's name and the item name: parent "docs/"
            // and item "a.txt" give "docs/a.txt", and with no parent the path is the bare item
            // name.
            string path = parent == null ? string.Empty : parent.Properties.Name;
            var file = new File(
                account, 
                parent, 
                new FileProperties(path + item.Name)
                {
                    Id = item.Id,
                    Length = item.Size,
                    ETag = item.Etag,
                    WebUrl = item.WebViewLink,
                    DownloadUrl = item.DownloadUrl,
                    Description = item.Description,
                    MimeType = item.MimeType,
                    RevisionId = item.HeadRevisionId,
                });

            // Only the first listed owner is kept; further owners are dropped.
            if (item.Owners != null && item.Owners.Count > 0)
            {
                var owner = item.Owners[0];
                file.Properties.Owner = new Identity(owner.EmailAddress) { DisplayName = owner.DisplayName };
            }

            // Timestamps arrive as DateTimeOffset values and are stored as UTC DateTime.
            if (item.CreatedDateTime != null)
            {
                file.Properties.CreatedUtc = item.CreatedDateTime.Value.UtcDateTime;
            }

            if (item.LastModifiedDateTime != null)
            {
                file.Properties.LastModifiedUtc = item.LastModifiedDateTime.Value.UtcDateTime;
            }

            // A modifier without an email address is skipped, since Identity is constructed from
            // the address.
            if (item.LastModifiedBy != null && 
                item.LastModifiedBy.EmailAddress != null)
            {
                file.Properties.LastModifiedBy =
                    new Identity(item.LastModifiedBy.EmailAddress) { DisplayName = item.LastModifiedBy.DisplayName };
            }

            // A missing original file name is taken as the mark of a native Google document, which
            // is exported through these links rather than downloaded as raw bytes.
            if (string.IsNullOrEmpty(item.OriginalFileName))
            {
                file.Properties.ExportLinks = item.ExportLinks;
                file.Properties.IsGoogleDoc = true;
            }
                
            return file;
        }

        /// <summary>
        /// Builds a multipart/mixed body in which each part is an embedded HTTP request. Parts are
        /// written in a fixed order: all deletes, then adds as POST, then updates as PUT, followed
        /// by the closing delimiter. A null collection is skipped, so with all three null the body
        /// is just "--boundary--". The callbacks give the relative URL and JSON body for each
        /// entity.
        /// </summary>
        internal static string BuildBatchRequest<T>(
            string boundary, 
            IEnumerable<T> addedEntities, 
            IEnumerable<T> updatedEntities, 
            IEnumerable<T> deletedEntities, 
            Func<T, string> urlCallback, 
            Func<T, string> serializationCallback)
        {
            var builder = new StringBuilder();
            if (deletedEntities != null)
            {
                foreach (T entity in deletedEntities)
                {
                    // Each part opens with the delimiter, declares itself as an application/http
                    // message in binary transfer encoding, and ends its part headers with a blank
                    // line.
                    builder.Append("--").Append(boundary).Append("\r\n");
                    builder.Append("Content-Type").Append(":").Append(" ").Append("application/http").Append("\r\n");
                    builder.Append("Content-Transfer-Encoding").Append(":").Append(" ").Append("binary").Append("\r\n");
                    builder.Append("\r\n");

                    // A DELETE carries no body, so only its request line and a blank line are
                    // written and the serialization callback is not called.
                    builder.Append("DELETE").Append(" ").Append(urlCallback(entity)).Append("\r\n");
                    builder.Append("\r\n");
                }
            }

            if (addedEntities != null)
            {
                foreach (T entity in addedEntities)
                {
                    builder.Append("--").Append(boundary).Append("\r\n");
                    builder.Append("Content-Type").Append(":").Append(" ").Append("application/http").Append("\r\n");
                    builder.Append("Content-Transfer-Encoding").Append(":").Append(" ").Append("binary").Append("\r\n");
                    builder.Append("\r\n");

                    builder.Append("POST").Append(" ").Append(urlCallback(entity)).Append("\r\n");
                    builder.Append("Content-Type").Append(":").Append(" ").Append("application/json").Append("\r\n");

                    var content = serializationCallback(entity);

                    // Content-Length counts UTF-8 bytes, not characters: a body containing "é" is
                    // one character longer in bytes, and a character count would understate the
                    // length.
                    builder.Append("Content-Length").Append(":").Append(" ").Append(Encoding.UTF8.GetByteCount(content)).Append("\r\n");
                    builder.Append("\r\n");
                    builder.Append(content).Append("\r\n");
                }
            }

            if (updatedEntities != null)
            {
                foreach (T entity in updatedEntities)
                {
                    builder.Append("--").Append(boundary).Append("\r\n");
                    builder.Append("Content-Type").Append(":").Append(" ").Append("application/http").Append("\r\n");
                    builder.Append("Content-Transfer-Encoding").Append(":").Append(" ").Append("binary").Append("\r\n");
                    builder.Append("\r\n");

                    builder.Append("PUT").Append(" ").Append(urlCallback(entity)).Append("\r\n");
                    builder.Append("Content-Type").Append(":").Append(" ").Append("application/json").Append("\r\n");

                    var content = serializationCallback(entity);

                    builder.Append("Content-Length").Append(":").Append(" ").Append(Encoding.UTF8.GetByteCount(content)).Append("\r\n");
                    builder.Append("\r\n");
                    builder.Append(content).Append("\r\n");
                }
            }

            // The trailing "--" marks the final delimiter; the server stops parsing parts here.
            builder.Append("--").Append(boundary).Append("--").Append("\r\n");

            return builder.ToString();
        }

        /// <summary>
        /// Reads the file's custom properties and copies key, value and visibility into Property
        /// objects; a null reply or null list yields an empty list.
        /// </summary>
        public async Task<IEnumerable<Property>> GetMetadataAsync()
        {
            List<Property> properties = new List<Property>();

            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/properties", Properties.Id);
            var request = Request.Get(new Uri(uri), null);

            var result = await RequestHelper.GetResponseAsync<ListPropertiesResponse>(request,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            if (result != null && result.Value != null)
            {
                foreach (var pr in result.Value)
                {
                    Property prop = new Property(pr.Key);
                    prop.Value = pr.Value;
                    prop.Visibility = pr.Visibility;
                    properties.Add(prop);
                }
            }
            return properties;
        }

        /// <summary>
        /// Sends all property additions, updates and deletions as one POST to the batch endpoint.
        /// Each property is addressed by its key under this file's Id. The batch reply is disposed
        /// without being read, so results of the individual parts are not inspected here.
        /// </summary>
        public async System.Threading.Tasks.Task SetMetadataAsync(IEnumerable<Property> addedProperties, IEnumerable<Property> updatedProperties, IEnumerable<Property> deletedProperties)
        {
            string uri = GoogleDriveStorage.ApiUri + "/batch";

            // A fresh GUID string serves as the multipart boundary, a value unlikely to occur
            // inside the JSON parts.
            string boundary = Guid.NewGuid().ToString();

            var request = Request.Post(new Uri(uri), null);
            // The header must carry the same boundary passed to BuildBatchRequest, or the server
            // cannot split the body into parts.
            request.ContentType = string.Format("multipart/mixed; boundary={0}", boundary);

            string data = BuildBatchRequest(boundary, addedProperties, updatedProperties, deletedProperties,
                x =>
                {
                    return string.Format("/drive/v2/files/{0}/properties/{1}", Properties.Id, x.Key);
                },
                x =>
                {
                    return JsonConvert.SerializeObject(new Json.Property
                    { 
                        Key = x.Key,
                        Value = x.Value,
                        Visibility = x.Visibility,
                    });
                });

            (await RequestHelper.SendRequestAsync(request, data,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                })).Dispose(); // the answer is not read: its connection is freed
        }

        /// <summary>
        /// Lists the file's permissions, mapping display name, email, role and type onto Permission
        /// objects; a null reply gives an empty list.
        /// </summary>
        public async Task<IEnumerable<Permission>> GetPermissionsAsync()
        {
            List<Permission> permissions = new List<Permission>();

            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/permissions", Properties.Id);
            var request = Request.Get(new Uri(uri), null);

            var response = await RequestHelper.GetResponseAsync<ListPermissionsResponse>(request,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            if (response != null && response.Value != null)
            {
                foreach (var permissionResponse in response.Value)
                {
                    var permission = new Permission(permissionResponse.Id)
                    {
                        Name = permissionResponse.DisplayName,
                        EmailAddress = permissionResponse.EmailAddress,
                        Role = permissionResponse.Role,
                        Type = permissionResponse.Type,
                    };
                    permissions.Add(permission);
                }
            }

            return permissions;
        }

        /// <summary>
        /// Batches permission changes the same way SetMetadataAsync batches properties, with its
        /// own choice of URL per entry.
        /// </summary>
        public async Task SetPermissionsAsync(IEnumerable<Permission> addedPermissions, IEnumerable<Permission> updatedPermissions, IEnumerable<Permission> deletedPermissions)
        {
            string uri = GoogleDriveStorage.ApiUri + "/batch";

            string boundary = Guid.NewGuid().ToString();

            var request = Request.Post(new Uri(uri), null);
            request.ContentType = string.Format("multipart/mixed; boundary={0}", boundary);

            string data = BuildBatchRequest(boundary, addedPermissions, updatedPermissions, deletedPermissions,
                x =>
                {
                    // An entry with an Id is addressed directly; one without an Id, as for a newly
                    // added permission, goes to the collection URL with notification emails turned
                    // off, e.g. "/drive/v2/files/x1/permissions?sendNotificationEmails=false".
                    return !string.IsNullOrEmpty(x.Id)
                        ? string.Format("/drive/v2/files/{0}/permissions/{1}", Properties.Id, x.Id)
                        : string.Format("/drive/v2/files/{0}/permissions?sendNotificationEmails=false", Properties.Id);
                },
                x =>
                {
                    // The email address is sent in the Value field and the name as DisplayName.
                    return JsonConvert.SerializeObject(new Json.Permission
                    {
                        Id = x.Id,
                        Type = x.Type,
                        Value = x.EmailAddress,
                        Role = x.Role,
                        DisplayName = x.Name
                    });
                });

            (await RequestHelper.SendRequestAsync(request, data,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                })).Dispose(); // the answer is not read: its connection is freed
        }

        /// <summary>
        /// Synchronously copies one byte range of the content into the stream. Offset must be at
        /// least 0 and length at least 1; the range is inclusive, so offset 100 and length 50
        /// request bytes 100–149. With useEtag the If-Match header makes the server refuse the read
        /// if the file changed since the ETag was recorded.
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

            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}", Properties.Id);
            var queryBuilder = new UriQueryBuilder();
            // "alt=media" asks for the file's content instead of its metadata.
            queryBuilder.Add("alt", "media");

            var request = Request.Get(new Uri(uri), queryBuilder);
            if (useEtag)
            {
                request.Headers["If-Match"] = Properties.ETag;
            }

            request.AddRange(offset, offset + length - 1);

            // .Result blocks the calling thread until the request finishes, and a failure surfaces
            // wrapped in an AggregateException rather than as the original exception.
            var response = RequestHelper.SendRequestAsync(request,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                }).Result;
            if (response != null)
            {
                using (var webStream = response.GetResponseStream())
                {
                    webStream.CopyTo(stream);
                }

                response.Close();
            }
        }

        /// <summary>
        /// Copies the source file to this file's name and parent and returns a new File parsed from
        /// the server's reply under this file's Parent. This instance itself is not updated.
        /// </summary>
        public async Task<File> CopyFromAsync(File @from, bool failIfExists = false)
        {
			if (from == null)
			{
				throw new ArgumentNullException("from");
			}

            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/copy", from.Properties.Id);
            var request = Request.Post(new Uri(uri), null);

            var payload = JsonConvert.SerializeObject(
                new Item()
                {
                    Name = Name,
                    Parents = new List<ParentReference>() { new ParentReference() { Id = Parent == null ? "root" : Parent.Id } },
                });

            var result = await RequestHelper.GetResponseAsync<Item>(request, payload,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            return Parse(Account, Parent, result);
        }

        /// <summary>
        /// Moves the source by patching only its parent list, so the server keeps its name; the
        /// reply is parsed under this file's Parent.
        /// </summary>
        public async Task<File> MoveFromAsync(File @from, bool failIfExists = false)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}", from.Properties.Id);
            var request = Request.Patch(new Uri(uri), null);

            var payload = JsonConvert.SerializeObject(
                new Item()
                {
                    Parents = new List<ParentReference>() { new ParentReference() { Id = Parent == null ? "root" : Parent.Id } },
                });

            var result = await RequestHelper.GetResponseAsync<Item>(request, payload,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            return Parse(Account, Parent, result);
        }

        /// <summary>
        /// Patches only the name; the renamed file comes back as a new File, and this instance
        /// keeps the old name.
        /// </summary>
        public async Task<File> RenameAsync(string newName)
        {
            var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}", Properties.Id);
            var request = Request.Patch(new Uri(uri), null);
            
            var payload = JsonConvert.SerializeObject(new Item() { Name = newName });

            var result = await RequestHelper.GetResponseAsync<Item>(request, payload, 
                async () => 
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            return Parse(Account, Parent, result);
        }

        /// <summary>
        /// Downloads a native document in the format chosen by GetExportLink and writes it from
        /// position 0 of the stream, reporting cumulative bytes to the callback. Without an export
        /// link the method returns and writes nothing.
        /// </summary>
        public async System.Threading.Tasks.Task ExportAsync(Stream stream, Func<long, bool> callback)
        {
            string link = GetExportLink(this);
            if (!string.IsNullOrEmpty(link))
            {
                try
                {
                    using (var blockStream = new PartialWriteStream(stream, 0, false))
                    using (var wrapper = new ProgressAwareStream(
                        blockStream,
                        bytesCopied =>
                        {
                            // Without a callback the lambda answers false for every progress
                            // report.
                            return callback != null && callback(bytesCopied);
                        }))
                    {
                        var request = Request.Get(new Uri(link), null);
                        using (var response = await RequestHelper.SendRequestAsync(request,
                            async () =>
                            {
                                await GoogleDriveStorage.SignRequestAsync(Account, request);
                            }))
                        using (Stream stm = response.GetResponseStream())
                        {
                            await stm.CopyToAsync(wrapper);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Rethrows a GoogleDriveStorageException found directly or one level down,
                    // otherwise the inner exception, otherwise the original; an AggregateException
                    // wrapping a storage exception therefore surfaces as the storage exception.
                    var gs = e as GoogleDriveStorageException ?? e.InnerException as GoogleDriveStorageException;
                    throw gs ?? e.InnerException ?? e;
                }
            }
        }

        /// <summary>
        /// Downloads the whole content in 4 MB blocks fetched in parallel, each written at its own
        /// offset in the stream. Finished blocks are recorded in a PartialDownloadState created
        /// from the stream and the current ETag, and blocks it already holds are skipped and only
        /// reported as progress.
        /// </summary>
        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            // A null length counts as 0, giving zero blocks: nothing is requested, but the state
            // is still completed.
            var contentLength = Properties.Length.GetValueOrDefault();
            if (stream.CanSeek)
            {
                var startPosition = stream.Position;
            }

            // Ceiling division: 10,485,760 bytes is 2 full blocks of 4,194,304 plus a remainder of
            // 2,097,152, so 3 blocks.
            var blocks = contentLength / LargeBlockSize + (contentLength % LargeBlockSize == 0 ? 0 : 1);
            // The loop body ignores its own argument and dequeues the next index instead; since
            // there are as many iterations as indexes, each block index is taken exactly once.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)blocks));

            var state = PartialDownloadState.Create(stream, Properties.ETag);
            try
            {
                // Progress tracking exists only when a callback was given, and it tracks per-block
                // byte counts for the given number of blocks.
                var context = callback == null ? null : new ParallelState((int)blocks, callback);
                await ParallelHelper.ForEachAsync(Enumerable.Range(0, (int)blocks), TaskHelper.DownloadDop, async (x) =>
                {
                    int index;
                    if (queue.TryDequeue(out index))
                    {
                        // Index 2 starts at 8,388,608; for the 10,485,760-byte example its length
                        // is min(4,194,304, 2,097,152) = 2,097,152.
                        var offset = index * LargeBlockSize;
                        var blockLength = Math.Min(LargeBlockSize, contentLength - offset);

                        // A block already recorded is reported as fully done, and if the progress
                        // tracker answers true the whole download is cancelled.
                        if (state.HasIndex(index))
                        {
                            if (context != null && context.SetProgress(index, blockLength))
                            {
                                throw new OperationCanceledException();
                            }
                        }
                        else
                        {
                            // Each block writes through its own view of the shared stream starting
                            // at the block's offset, so blocks can arrive in any order.
                            using (var blockStream = new PartialWriteStream(stream, offset, false))
                            using (var wrapper = new ProgressAwareStream(
                                blockStream,
                                bytesCopied =>
                                {
                                    return context != null && context.SetProgress(index, bytesCopied);
                                }))
                            {
                                var uri = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}", Properties.Id);
                                var queryBuilder = new UriQueryBuilder();
                                queryBuilder.Add("alt", "media");

                                // Pins the content to the recorded revision: the head revision for
                                // files from Parse, or a specific one for files from
                                // ListRevisionsAsync.
                                if (!string.IsNullOrEmpty(Properties.RevisionId))
                                {
                                    queryBuilder.Add("revisionId", Properties.RevisionId);
                                }

                                var request = Request.Get(new Uri(uri), queryBuilder);
                                
                                // Inclusive end: block 2 in the example asks for bytes
                                // 8,388,608–10,485,759.
                                request.AddRange(offset, offset + blockLength - 1);
                                using (var response = await RequestHelper.SendRequestAsync(request,
                                    async () =>
                                    {
                                        await GoogleDriveStorage.SignRequestAsync(Account, request);
                                    }))
                                using (Stream stm = response.GetResponseStream())
                                {
                                    await stm.CopyToAsync(wrapper);
                                }
                            }

                            // A block is recorded only after its whole range was copied, so a
                            // block interrupted midway is fetched again on a later attempt.
                            state.WriteIndex(index);
                        }
                    }
                }, CancellationToken.None);

                state.Complete();
            }
            catch (Exception e)
            {
                // A 404 or 410 means the file is gone, and only then is the state aborted before
                // disposal; other failures just dispose it. The exception is then unwrapped as in
                // ExportAsync.
                var ex = e as GoogleDriveStorageException ?? e.InnerException as GoogleDriveStorageException;
                if (ex != null)
                {
                    if (ex.HttpErrorCode == 404 || 
                        ex.HttpErrorCode == 410)
                    {
                        state.Abort();
                    }
                }

                state.Dispose();
                throw ex ?? e.InnerException ?? e;
            }
        }

        /// <summary>
        /// Moves the file out of the trash; the reply body is not read.
        /// </summary>
        public async Task UndeleteAsync()
        {
            string path = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/untrash", Id);
            var request = Request.Post(new Uri(path), null);

            try
            {
                (await RequestHelper.SendRequestAsync(request,
                    async () =>
                    {
                        await GoogleDriveStorage.SignRequestAsync(Account, request);
                    })).Dispose(); // the answer is not read: its connection is freed
            }
            catch (GoogleDriveStorageException e)
            {
                // Ignore any errors where the item we're trying to restore doesn't exist.
                if (e.HttpErrorCode == 404 ||
                    e.HttpErrorCode == 410)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// With allowUndo the file is moved to the trash, from which UndeleteAsync can restore it;
        /// otherwise a DELETE removes it outright. A file already gone is treated as success.
        /// </summary>
        public async Task DeleteAsync(bool allowUndo)
        {
            string path = GoogleDriveStorage.BaseUri + (allowUndo ? string.Format(@"/files/{0}/trash", Id) : string.Format(@"/files/{0}", Id));
            var request = allowUndo ? Request.Post(new Uri(path), null) : Request.Delete(new Uri(path), null);

            try
            {
                (await RequestHelper.SendRequestAsync(request,
                    async () =>
                    {
                        await GoogleDriveStorage.SignRequestAsync(Account, request);
                    })).Dispose(); // the answer is not read: its connection is freed
            }
            catch (GoogleDriveStorageException e)
            {
                // Ignore any errors where the item we're trying to delete doesn't exist.
                if (e.HttpErrorCode == 404 ||
                    e.HttpErrorCode == 410)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Uploads the local file at path as this file's content. Length is stored in Properties
        /// first because CreateUploadSession and PutLargeAsync read it from there. Up to 4,194,304
        /// bytes goes out as a single multipart request carrying metadata and content; anything
        /// larger goes through the resumable path.
        /// </summary>
        public async Task<File> PutAsync(string path, long length, bool failIfExists, bool resume, Func<long, bool> callback)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("size");
            }

            Properties.Length = length;
            if (length > File.LargeBlockSize)
            {
                return await PutLargeAsync(path, length, failIfExists, resume, callback);
            }
            else
            {
                // Uploads use UploadBaseUri, a different base from the one used for metadata
                // requests.
                var uri = GoogleDriveStorage.UploadBaseUri + "/files";
                var queryBuilder = new UriQueryBuilder();
                queryBuilder.Add("uploadType", "multipart");

                var request = Request.Post(new Uri(uri), queryBuilder);

                var metadata = JsonConvert.SerializeObject(
                    new Json.CreateFileRequest()
                    {
                        Name = Name,
                        MimeType = Properties.MimeType,
                        Parents = new List<ParentReference>() { new ParentReference() { Id = Parent == null ? "root" : Parent.Id } },
                    });

                // FileShare.Read lets other readers open the file while the upload holds it.
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The wrapper joins the JSON metadata and the file content into one multipart
                    // body, and the request's content type must carry its boundary.
                    var wrappedStream = new MultipartStream(stream, Name, metadata, Properties.MimeType, callback);
                    request.ContentType = string.Format("multipart/related; boundary={0}", wrappedStream.Boundary);

                    var result = await RequestHelper.GetResponseAsync<Item>(request, wrappedStream,
                        async () =>
                        {
                            await GoogleDriveStorage.SignRequestAsync(Account, request);
                        });

                    return Parse(Account, Parent, result);
                }
            }
        }

        /// <summary>
        /// Starts a resumable upload session by sending the file metadata and announcing the
        /// content type and total length in the X-Upload headers. On 200 the Location header holds
        /// the session URI, saved as UploadId and registered with the session manager under the
        /// file's name so a later PutLargeAsync for the same name can find it. Any other status
        /// yields null.
        /// </summary>
        private async Task<UploadSession> CreateUploadSession()
        {
            var uri = GoogleDriveStorage.UploadBaseUri + "/files";
            var queryBuilder = new UriQueryBuilder();
            queryBuilder.Add("uploadType", "resumable");

            var request = Request.Post(new Uri(uri), queryBuilder);
            var metadata = JsonConvert.SerializeObject(
                new Json.CreateFileRequest()
                {
                    Name = Name,
                    MimeType = Properties.MimeType,
                    Parents = new List<ParentReference>() { new ParentReference() { Id = Parent == null ? "root" : Parent.Id } },
                });

            request.Headers["X-Upload-Content-Type"] = Properties.MimeType;
            request.Headers["X-Upload-Content-Length"] = Properties.Length.ToString();

            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(metadata)))
            using (var response = await RequestHelper.SendRequestAsync(request, stream,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                }))
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    var result = new UploadSession()
                    {
                        TargetPath = Properties.Name,
                        UploadId = response.Headers["Location"],
                        Length = Properties.Length.GetValueOrDefault(),
                    };

                    IoC.Resolve<UploadSessionManager>(StorageAccountType.GoogleDrive).Set(result);
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Uploads in 4 MB chunks through a resumable session, reusing a stored session for the
        /// same name when the server confirms how much it already holds. Returns the parsed file
        /// when the final reply carries JSON; it returns null when an existing session turns out
        /// complete or when no item can be read.
        /// </summary>
        public async Task<File> PutLargeAsync(string path, long length, bool failIfExists, bool resume, Func<long, bool> callback)
        {
            long offset = 0;
            
            // Check for existing upload session.
            var session = IoC.Resolve<UploadSessionManager>(StorageAccountType.GoogleDrive).Get(this.Properties.Name);
            if (session != null)
            {
                bool resumable = false;
                // A stored session is reused only if its recorded length equals the current
                // length; otherwise it is discarded and a new one is created.
                if (session.Length == Properties.Length)
                {
                    try
                    {
                        var request = Request.Put(new Uri(session.UploadId), null);
                        request.Headers["Content-Range"] = string.Format("bytes */{0}", session.Length.ToString());
                        // Redirects are not followed because the 308 status must reach this code
                        // as a reply, not be treated as a redirect.
                        request.AllowAutoRedirect = false;

                        using (var response = await RequestHelper.SendRequestAsync(request,
                            async () =>
                            {
                                await GoogleDriveStorage.SignRequestAsync(Account, request);
                            }))
                        {
                            // Unfortunately, if upload is already complete, we don't get the upload results back,
                            // so the caller will see this an an error.
                            if (response.StatusCode == HttpStatusCode.OK ||
                                response.StatusCode == HttpStatusCode.Created)
                            {
                                return null;
                            }
                            else
                            {
                                if (response.StatusCode == (HttpStatusCode)308)
                                {
                                    long receivedLength;

                                    // Parse the range header, expecting something like: 0-2097151
                                    var parts = (response.Headers["Range"] ?? string.Empty).Split('-');
                                    // A Range of "0-2097151" means bytes up to 2,097,151 arrived,
                                    // so the upload resumes at 2,097,152. A missing or unparsable
                                    // Range leaves the session non-resumable.
                                    if (parts.Length > 1 && long.TryParse(parts[1], out receivedLength))
                                    {
                                        receivedLength += 1;
                                        offset = receivedLength;
                                        resumable = true;
                                    }
                                }
                            }
                        }
                    }
                    catch (GoogleDriveStorageException)
                    {
                        // Ignore any status exceptions. They mean nothing uploaded. :(
                    }
                }

                if (!resumable)
                {
                    // A session that cannot be resumed is removed so it is not tried again.
                    IoC.Resolve<UploadSessionManager>(StorageAccountType.GoogleDrive).Remove(session);
                    session = null;
                }
            }
            
            // Create new upload session.
            if (session == null)
            {
                session = await CreateUploadSession();
                if (session == null)
                {
                    // Without a session URI no chunk can be sent, so the upload fails here.
                    throw new GoogleDriveStorageException(GoogleDrive.Properties.Error.CannotCreateUploadSession);
                }
            }

            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                while (true)
                {
                    // data chunk.
                    long rangeLength = Math.Min(length - offset, LargeBlockSize);
                    if (rangeLength <= 0)
                    {
                        break;
                    }

                    // Reads only this chunk's range from the open file.
                    var blockStream = new PartialReadStream(stream, offset, rangeLength, false);
                    var wrappedStream = new ProgressAwareStream(blockStream,
                        bytes =>
                        {
                            // The callback receives absolute progress, the chunk's bytes plus
                            // offset, which still holds the chunk start while this chunk is being
                            // sent.
                            return callback != null && callback(bytes + offset);
                        });

                    var request = Request.Put(new Uri(session.UploadId), null);
                    // Example: "bytes 0-4194303/10485760" for the first chunk of that file.
                    request.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", offset.ToString(), (offset + rangeLength - 1).ToString(), Properties.Length.ToString());
                    request.AllowAutoRedirect = false;

                    // Issue put.
                    using (var response = await RequestHelper.SendRequestAsync(request,
                        wrappedStream,
                        async () =>
                        {
                            await GoogleDriveStorage.SignRequestAsync(Account, request);
                        }))
                    {
                        // 200 or 201 means the upload is complete, so the session is removed and
                        // the JSON reply, if any, becomes the returned file. Without a JSON body
                        // the loop ends and null is returned.
                        if (response.StatusCode == HttpStatusCode.OK ||
                            response.StatusCode == HttpStatusCode.Created)
                        {
                            IoC.Resolve<UploadSessionManager>(StorageAccountType.GoogleDrive).Remove(session);
                            if (response.ContentType != null &&
                                response.ContentType.StartsWith(
                                    "application/json",
                                    StringComparison.OrdinalIgnoreCase))
                            {
                                using (var stm = response.GetResponseStream())
                                {
                                    string data = await new StreamReader(stm).ReadToEndAsync();
                                    if (!string.IsNullOrEmpty(data))
                                    {
                                        var result = JsonConvert.DeserializeObject<Item>(data, new JsonSerializerSettings() { MissingMemberHandling = MissingMemberHandling.Ignore });
                                        return Parse(Account, Parent, result);
                                    }
                                }
                            }

                            break;
                        }
                        else
                        {
                            // On 308 the server's Range gives the next offset, which may be short
                            // of the chunk end if it kept only part; the loop continues from there
                            // instead of advancing by the full chunk.
                            if (response.StatusCode == (HttpStatusCode)308)
                            {
                                long receivedLength;

                                // Parse the range header, expecting something like: 0-2097151
                                var parts = response.Headers["Range"].Split('-');
                                if (parts.Length > 1 && long.TryParse(parts[1], out receivedLength))
                                {
                                    receivedLength += 1;
                                    offset = receivedLength;
                                    continue;
                                }
                            }
                        }
                    }

                    // Any other reply that raised no exception advances by the full chunk length.
                    offset += rangeLength;
                }
            }

            return null;
        }

        /// <summary>
        /// Deletes the revision named by Properties.RevisionId, as set on files returned by
        /// ListRevisionsAsync; a revision already gone is treated as success.
        /// </summary>
        public async Task DeleteRevisionAsync()
        {
            var path = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/revisions/{1}", Id, Properties.RevisionId);
            var request = Request.Delete(new Uri(path), null);

            try
            {
                (await RequestHelper.SendRequestAsync(request,
                    async () =>
                    {
                        await GoogleDriveStorage.SignRequestAsync(Account, request);
                    })).Dispose(); // the answer is not read: its connection is freed
            }
            catch (GoogleDriveStorageException e)
            {
                // Ignore any errors where the item we're trying to delete doesn't exist.
                if (e.HttpErrorCode == 404 ||
                    e.HttpErrorCode == 410)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Returns one File per revision. Each starts as a fresh reference by Name, from the parent
        /// or a new storage object, and is then filled with this file's Id and the revision's own
        /// ETag, size, MIME type and RevisionId, so GetAsync on it downloads that specific
        /// revision.
        /// </summary>
        public async Task<IEnumerable<File>> ListRevisionsAsync()
        {
            var revisions = new List<File>();

            var path = GoogleDriveStorage.BaseUri + string.Format(@"/files/{0}/revisions", Id);
            var request = Request.Get(new Uri(path), null);

            var response = await RequestHelper.GetResponseAsync<ListRevisionsResponse>(request,
                async () =>
                {
                    await GoogleDriveStorage.SignRequestAsync(Account, request);
                });

            if (response != null && response.Value != null)
            {
                foreach (var revisionResponse in response.Value)
                {
                    var revision = Parent == null ?
                        new GoogleDriveStorage(Account).GetFileReference(Name) :
                        Parent.GetFileReference(Name);

                    revision.Properties.Id = Id;
                    revision.Properties.ETag = revisionResponse.Etag;
                    revision.Properties.DownloadUrl = revisionResponse.DownloadUrl;
                    revision.Properties.MimeType = revisionResponse.MimeType;
                    revision.Properties.RevisionId = revisionResponse.Id;
                    revision.Properties.Length = revisionResponse.Size;

                    if (revisionResponse.LastModifiedBy != null &&
                        revisionResponse.LastModifiedBy.EmailAddress != null)
                    {
                        revision.Properties.LastModifiedBy =
                            new Identity(revisionResponse.LastModifiedBy.EmailAddress)
                            { DisplayName = revisionResponse.LastModifiedBy.DisplayName };
                    }

                    if (revisionResponse.LastModifiedDateTime != null)
                    {
                        revision.Properties.LastModifiedUtc = revisionResponse.LastModifiedDateTime.Value.UtcDateTime;
                    }

                    // Same native-document rule as in Parse: no original file name means content
                    // is exported through links.
                    if (string.IsNullOrEmpty(revisionResponse.OriginalFileName))
                    {
                        revision.Properties.ExportLinks = revisionResponse.ExportLinks;
                        revision.Properties.IsGoogleDoc = true;
                    }

                    revisions.Add(revision);
                }
            }

            return revisions;
        }

        /// <summary>
        /// Compares only Account and Properties; Parent and Tag do not take part.
        /// </summary>
        public bool Equals(File other)
        {
            return Account.Equals(other.Account) &&
                   Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var file = obj as File;
            if (file != null)
            {
                return Equals(file);
            }

            // A non-File argument, including null, falls to object's reference equality, which is
            // false for it.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Built from the same two members as Equals, so equal files produce equal hash codes.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        /// <summary>
        /// The three names written here must match the keys read by the deserialization
        /// constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            info.AddValue("Parent", Parent);
            info.AddValue("Account", Account);
        }
    }
}
