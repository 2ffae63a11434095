/*
 * Represents one remote file node and runs its transfers and changes over HTTP against an endpoint
 * from CloudDriveStorage.GetEndpoint. Each request is signed through
 * CloudDriveStorage.SignRequestAsync and sent by RequestHelper. Server replies are turned back
 * into File objects by Parse, which copies id, ETag, modified date and size onto a reference from
 * GetFileReference. Downloads above 4 MB are split into ranged block requests run in parallel, and
 * a PartialDownloadState keeps track of which blocks are done. Uploads and moves delete a
 * same-named file first unless told to fail, and delete sends the node to the trash.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    [Serializable]
    public class File : ICloudDriveItem, ISerializable, IEquatable<File>
    {
        /// <summary>
        /// Creates a file with no parent folder, which the other members treat as a file in the
        /// root (for example, MoveFromAsync and PutAsync look up or omit the root id).
        /// </summary>
        internal File(IStorageAccount account, FileProperties properties)
            : this(account, null, properties)
        {
        }

        internal File(IStorageAccount account, Folder parent, FileProperties properties)
        {
            Parent = parent;
            Account = account;
            Properties = properties;
        }

        /// <summary>
        /// Reads back the three values that GetObjectData writes, using the same keys; Tag is not
        /// restored.
        /// </summary>
        protected File(SerializationInfo info, StreamingContext context)
        {
            Properties = (FileProperties)info.GetValue("Properties", typeof(FileProperties));
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        public string Name
        {
            // Takes the last '/'-separated segment of the stored name, so "docs/a/report.txt"
            // gives "report.txt"; a name ending in '/' gives an empty string.
            get { return Properties.Name.Split('/').LastOrDefault(); }
        }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        public FileProperties Properties { get; private set; }

        public object Tag { get; set; }

        public string Uri
        {
            // Builds a browser address from the stored path with any leading slashes removed, so
            // "/a/b.txt" becomes ".../drive/a/b.txt".
            get { return "https://drive.amazonaws.com/drive/" + Properties.Name.TrimStart('/'); }
        }

        public string Path
        {
            get { return Properties.Name; }
        }

        public const long KB = 1024;
        public const long MB = 1024 * KB;
        public const long GB = 1024 * MB;

        /// <summary>
        /// Files up to this size (4,194,304 bytes) are downloaded in one request; larger ones are
        /// split into blocks of this size.
        /// </summary>
        public const long LargeBlockSize = 4 * MB;

        /// <summary>
        /// Returns null when the server item lacks an id or a name, so callers must handle a null
        /// result.
        /// </summary>
        internal static File Parse(IStorageAccount account, Folder parent, TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json.File item)
        {
            if (string.IsNullOrEmpty(item.Id) || string.IsNullOrEmpty(item.Name))
            {
                return null;
            }
            
            var result = (parent == null ?
                new CloudDriveStorage(account).GetFileReference(item.Name) :
                parent.GetFileReference(item.Name));
            result.Properties.Id = item.Id;
            result.Properties.ETag = item.ETag;
            result.Properties.LastModifiedUtc = item.ModifiedDate;
            // Size is copied only when content properties came back; otherwise Length is left as
            // GetFileReference set it.
            if (item.ContentProperties != null)
            {
                result.Properties.Length = item.ContentProperties.Size;
            }

            return result;
        }

        /// <summary>
        /// Blocks on the async endpoint and send calls, and copies the requested byte range into
        /// the caller's stream.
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

            var endPoint = CloudDriveStorage.GetEndpoint(Account, true).Result;
            var request = Request.Get(
                new Uri(endPoint.TrimEnd('/') + string.Format("/nodes/{0}/content", Properties.Id)),
                null);

            // The HTTP range end is inclusive, so offset 100 with length 50 asks for bytes 100
            // through 149.
            request.AddRange(offset, offset + length - 1);
            using (var response = RequestHelper.SendRequestAsync(
                request,
                () => CloudDriveStorage.SignRequestAsync(Account, request)).Result)
            {
                // A null response leaves the target stream unchanged, with no error raised.
                if (response != null)
                {
                    using (var responseStream = response.GetResponseStream())
                    {
                        responseStream.CopyTo(stream);
                    }
                }
            }
        }

        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            // An unknown length counts as 0, which sends the download down the single-request
            // path.
            var contentLength = Properties.Length ?? 0;
            var uri = await CloudDriveStorage.GetEndpoint(Account, true);
            if (contentLength <= LargeBlockSize)
            {
                var request = Request.Get(
                    new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}/content", Properties.Id)),
                    null);

                using (var response = await RequestHelper.SendRequestAsync(request, () => CloudDriveStorage.SignRequestAsync(Account, request)))
                {
                    using (var responseStream = response.GetResponseStream())
                    using (var progressStream = new ProgressAwareStream(stream, p => callback != null && callback(p)))
                    {
                        await responseStream.CopyToAsync(progressStream);
                    }
                }

                return;
            }

            // Rounds up, so 10 MB (10,485,760 bytes) gives 2 full blocks plus a 2 MB remainder, 3
            // blocks in all.
            var blockCount = contentLength / LargeBlockSize + (contentLength % LargeBlockSize == 0 ? 0 : 1);

            // Each parallel body dequeues one index, so every block is handled exactly once
            // whatever order the bodies run in.
            var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)blockCount));
            // The state is tied to the target stream and the file's ETag, and it tells which
            // blocks are already in place.
            var state = PartialDownloadState.Create(stream, Properties.ETag);
            
            try
            {

                var context = callback == null ? (ParallelState)null : new ParallelState((int)blockCount, callback);
                await ParallelHelper.ForEachAsync(
                    Enumerable.Range(0, (int)blockCount),
                    TaskHelper.DownloadDop,
                    async i =>
                    {
                        // The loop value i is unused; the block to fetch comes from the shared
                        // queue, and an empty queue just ends the body.
                        int index;
                        if (!queue.TryDequeue(out index))
                        {
                            return;
                        }

                        var startOffset = index * LargeBlockSize;
                        // The last block may be short: in the 10 MB example block 2 starts at
                        // 8,388,608 and is 2,097,152 bytes long, so its range ends at 10,485,759.
                        var blockSize = Math.Min(LargeBlockSize, contentLength - startOffset);
                        
                        if (state.HasIndex(index))
                        {
                            // We've already got this block, report progress and move on.
                            if (context != null)
                            {
                                // A true result from SetProgress stops the whole download by
                                // throwing, which ends the parallel loop.
                                if (context.SetProgress(index, blockSize))
                                {
                                    throw new OperationCanceledException();
                                }
                            }
                        }
                        else
                        {
                            // Writes land at this block's own offset in the shared stream, so
                            // blocks can finish in any order.
                            using (var partialWriteStream = new PartialWriteStream(stream, startOffset, false))
                            using (var progressAwareStream = new ProgressAwareStream(partialWriteStream, bytesCopied => context != null && context.SetProgress(index, bytesCopied)))
                            {
                                var request = Request.Get(
                                    new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}/content", Properties.Id)),
                                    null);
                                
                                request.AddRange(startOffset, startOffset + blockSize - 1);

                                using (var response = await RequestHelper.SendRequestAsync(request, () => CloudDriveStorage.SignRequestAsync(Account, request)))
                                using (var responseStream = response.GetResponseStream())
                                {
                                    await responseStream.CopyToAsync(progressAwareStream);
                                }
                            }

                            // Recorded only after the block is fully copied, so a block that
                            // failed partway is not marked as done.
                            state.WriteIndex(index);
                        }
                    },
                    CancellationToken.None);

                // Reached only when every block succeeded; the error path below never calls
                // Complete.
                state.Complete();
            }
            catch (Exception ex)
            {
                // Failures may come wrapped by the parallel helper, so the inner exception is
                // checked for a storage error too.
                var cloudDriveEx = ex as CloudDriveStorageException ?? ex.InnerException as CloudDriveStorageException;
                if (cloudDriveEx != null)
                {
                    if (cloudDriveEx.HttpErrorCode == 404 || // Not found
                        cloudDriveEx.HttpErrorCode == 410) // Status.SC_GONE
                    {
                        // All of the requests are probably shot, 
                        // so getting out is the responsible thing to do.
                        state.Abort();
                    }
                }
                // The state is disposed on every failure; Abort before it is used only for 404 and
                // 410.
                state.Dispose();

                // Rethrows the unwrapped storage error when there is one, otherwise the inner
                // exception, otherwise the original.
                throw cloudDriveEx ?? ex.InnerException ?? ex;
            }
        }

        public Task<File> CopyFromAsync(File from, bool failIfExists = false)
        {
            return Task.FromResult<File>(null);
        }

        public async Task<File> MoveFromAsync(File from, bool failIfExists = false)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }
            
            // The target is this File's Parent and Name; the source node is re-parented there by
            // id, so the source name is kept by the server.
            var uri = await CloudDriveStorage.GetEndpoint(Account);

            // Find a file with conflicting name in this folder.
            // If we aren't in fail mode, then the to-be-discarded conflict file must be deleted first.
            if (!failIfExists)
            {
                var conflict = await new CloudDriveStorage(Account).FindFile(uri, Parent, Name);
                if (conflict != null)
                {
                    await conflict.DeleteAsync();
                }
            }

            // A null Parent means the root, whose id has to be fetched from the server; the same
            // applies to the source's parent below.
            var parentId = Parent == null 
                ? await new CloudDriveStorage(Account).GetRootFolderIdAsync(uri) 
                : Parent.Properties.Id;

            var request = Request.Post(
                new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}/children", parentId)),
                null);
            
            var requestData = JsonConvert.SerializeObject(new MoveFileRequest
            {
                ItemId = from.Properties.Id,
                FromParentId = from.Parent == null ? await new CloudDriveStorage(Account).GetRootFolderIdAsync(uri) : from.Parent.Properties.Id,
            });

            var result = await RequestHelper.GetResponseAsync<TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json.File>(request,
                requestData,
                () => CloudDriveStorage.SignRequestAsync(Account, request));
            // The returned node is parsed under this file's Parent, not the source's.
            return result == null ? null : Parse(Account, Parent, result);
        }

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

            var cloudDriveStorage = new CloudDriveStorage(Account);
            
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            
            // Check for existing file.
            var existingFile = await cloudDriveStorage.FindFile(uri, Parent, Name);

            // An existing file with the same name in the target folder is either a 409 error or
            // deleted before the upload.
            if (existingFile != null)
            {
                if (failIfExists)
                {
                    throw new CloudDriveStorageException
                    {
                        HttpErrorCode = 409
                    };
                }

                await existingFile.DeleteAsync();
            }

            // The local length is recorded before the upload, so Properties reflects it even if
            // the request then fails.
            Properties.Length = length;

            // Uses the same endpoint variant as content downloads (second argument true), unlike
            // the metadata calls above.
            uri = await CloudDriveStorage.GetEndpoint(Account, true);
            var request = Request.Post(
                new Uri(uri.TrimEnd('/') + "/nodes"),
                new UriQueryBuilder {
                    { "suppress", "deduplication" }
                });

            var createFileRequest = new CreateFileRequest
            {
                Name = Name,
                Kind = "FILE",     
                Parents = Parent == null
                    ? null
                    : new[]
                    {
                        Parent.Properties.Id,
                    },
            };

            var json = JsonConvert.SerializeObject(createFileRequest);

            // The local file is opened read-only and may still be read by others while it is
            // uploaded.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                // Wraps the JSON metadata and the file bytes into one multipart body, and passes
                // the progress callback through.
                var multipartStream = new MultipartStream(
                    stream, 
                    Name,
                    json, 
                    ContentTypeManager.GetContentType(Name),
                    callback);

                // The header boundary must match the one the multipart stream writes, or the
                // server cannot split the parts.
                request.ContentType = string.Format("multipart/form-data; boundary={0}", multipartStream.Boundary);

                var resourceList = await RequestHelper.GetResponseAsync<TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json.File>(request,
                    multipartStream,
                    () => CloudDriveStorage.SignRequestAsync(Account, request));

                return resourceList == null ? null : Parse(Account, Parent, resourceList);
            }
        }

        public async Task DeleteAsync()
        {
            try
            {
                var uri = await CloudDriveStorage.GetEndpoint(Account);
                // A PUT into the trash, not a permanent removal; the response body is not used, so
                // it is disposed at once.
                var request = Request.Put(
                    new Uri(uri.TrimEnd('/') + string.Format("/trash/{0}", Properties.Id)), 
                    null);

                using (var response = await RequestHelper.SendRequestAsync(
                    request,
                    () => CloudDriveStorage.SignRequestAsync(Account, request)))
                {
                }
            }
            catch (CloudDriveStorageException ex)
            {
                // Treating missing or gone as success means deleting an already deleted file
                // causes no error.
                if (ex.HttpErrorCode == 404 || // Not found
                    ex.HttpErrorCode == 410) // Status.SC_GONE
                {
                    // File doesn't exist, so no need to delete it.
                    return;
                }

                // Something else happened, so rethrow.
                throw;
            }
        }

        public async Task<File> RenameAsync(string newName)
        {
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            // A PATCH on the node sends only the new name, so the file keeps its id and parent.
            var request = Request.Patch(
                new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}", Properties.Id)), 
                null);
            
            var json = JsonConvert.SerializeObject(new RenameRequest
            {
                Name = newName,
            });

            var result = await RequestHelper.GetResponseAsync<TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json.File>(request,
                json,
                () => CloudDriveStorage.SignRequestAsync(Account, request));
            // Parsed with the current Parent, since a rename does not move the file.
            return result == null ? null : Parse(Account, Parent, result);
        }

        public bool Equals(File other)
        {
            // Identity depends on Account and Properties only; Parent and Tag are ignored.
            return !ReferenceEquals(other, null) && Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var other = obj as File;
            if (other != null)
            {
                return Equals(other);
            }

            // For anything that is not a File this falls back to reference equality, which is
            // false.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares, so equal files get equal hashes.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            // Parent and Account are written as objects, so their runtime types must be
            // serializable as well.
            info.AddValue("Parent", Parent);
            info.AddValue("Account", Account);
        }
    }
}
