/*
 * Represents one Data Lake file and runs its operations as WebHDFS REST calls under the account's
 * base URI. Each request is built with UriQueryBuilder and sent through
 * RequestHelper.SendRequestAsync, with a callback that signs it through
 * DataLakeStorage.SignRequestAsync, and the response is disposed afterwards. Transfers of up to 4
 * MB use a single request. Larger ones are split into 4 MB blocks handled in parallel: downloaded
 * blocks are written at their offsets into the caller's stream, and uploaded blocks are stored as
 * numbered part files and then joined with MSCONCAT. Upload and rename set length and timestamp
 * locally rather than reading them back from the server.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    [Serializable]
    public class File : IDataLakeItem, ISerializable, IEquatable<File>
    {
        /// <summary>
        /// 1024, 1024² and 1024³ bytes.
        /// </summary>
        public const long KB = 1024L;
        public const long MB = 1048576L;
        public const long GB = 1073741824L;

        // 4MB: Max size for single-upload
        public const long LargeBlockSize = 4 * MB;

        public string Name
        {
            // The last segment of the slash-separated path, e.g. "dir/sub/a.txt" gives "a.txt".
            get { return this.Properties.Name.Split('/').LastOrDefault(); }
        }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        public FileProperties Properties { get; private set; }

        public object Tag { get; set; }

        public string Uri
        {
            // Leading slashes are trimmed so the path joins the base URI without a doubled slash.
            get { return string.Format("{0}{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name.TrimStart('/')); }
        }

        public string Path
        {
            get { return this.Properties.Name; }
        }

        internal File(IStorageAccount account, FileProperties properties) : this(account, null, properties)
        {
        }

        internal File(IStorageAccount account, Folder parent, FileProperties properties)
        {
            this.Parent = parent;
            this.Account = account;
            this.Properties = properties;
        }

        protected File(SerializationInfo info, StreamingContext context)
        {
            this.Properties = (FileProperties)info.GetValue("Properties", typeof(FileProperties));
            this.Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            this.Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        #region Gets/Sets

        /// <summary>
        /// Builds the target reference next to this file, in the parent folder or at the account
        /// root when there is none, and refuses to overwrite it. It returns a new File, and this
        /// instance keeps its old path.
        /// </summary>
        public async Task< File> RenameAsync(string newName)
        {
            if (String.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }

            var newFile = this.Parent == null
                ? new DataLakeStorage(this.Account).GetFileReference(newName)
                : this.Parent.GetFileReference(newName);

            if (await newFile.ExistsAsync())
            {
                // An existing destination is reported as HTTP 409 Conflict before any rename
                // request is sent.
                throw new DataLakeStorageException(Error.FileAlreadyExists)
                {
                    HttpErrorCode = (int)HttpStatusCode.Conflict
                };
            }

            var url = String.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

            var query = new UriQueryBuilder();
            query.Add("op", "RENAME");
            query.Add("destination", newFile.Properties.Name);

            HttpWebRequest request = Request.Put(new Uri(url), query);
            (await RequestHelper.SendRequestAsync(request, async () =>
            {
                await DataLakeStorage.SignRequestAsync(this.Account, request);
            })).Dispose();

            // The RENAME response is not read, so size and timestamp are copied over from this
            // file.
            newFile.Properties.Length = this.Properties.Length;
            newFile.Properties.LastModifiedUtc = this.Properties.LastModifiedUtc;

            return newFile;
        }

        #endregion

        #region REST

        /// <summary>
        /// Any successful GETFILESTATUS response counts as existing; the status body is thrown
        /// away.
        /// </summary>
        public async Task<bool> ExistsAsync()
        {
            try
            {
                var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

                var query = new UriQueryBuilder();
                query.Add("op", "GETFILESTATUS");
                
                HttpWebRequest request = Request.Get(new Uri(url), query);
                (await RequestHelper.SendRequestAsync(request, async () =>
                {
                    await DataLakeStorage.SignRequestAsync(this.Account, request);
                })).Dispose();

                return true;
            }
            catch (DataLakeStorageException ex)
            {
                // 404 Not Found and 410 Gone mean the file does not exist; any other failure still
                // propagates.
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone)
                {
                    return false;
                }

                throw;
            }
        }

        public async Task DeleteAsync()
        {
            try
            {
                var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

                var query = new UriQueryBuilder();
                query.Add("op", "DELETE");

                HttpWebRequest request = Request.Delete(new Uri(url), query);
                (await RequestHelper.SendRequestAsync(request, async () =>
                {
                    await DataLakeStorage.SignRequestAsync(this.Account, request);
                })).Dispose();
            }
            catch (DataLakeStorageException ex)
            {
                // A file that is already missing counts as deleted, so deleting twice does not
                // throw.
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// A missing Length is treated as 0, which takes the single-request path.
        /// </summary>
        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            var contentLength = this.Properties.Length ?? 0L;
            if (contentLength <= File.LargeBlockSize)
            {
                var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

                var query = new UriQueryBuilder();
                query.Add("op", "OPEN");
                query.Add("read", "true");

                HttpWebRequest request = Request.Get(new Uri(url), query);
                var response = await RequestHelper.SendRequestAsync(request, async () =>
                {
                    await DataLakeStorage.SignRequestAsync(this.Account, request);
                });

                if (response != null)
                {
                    using (Stream result = response.GetResponseStream())
                    {
                        await result.CopyToAsync(stream);
                    }

                    response.Dispose();
                }
            }
            else
            {
                // Ceiling division, e.g. 10 MB gives 2 full blocks plus 1 for the 2 MB remainder,
                // so 3 blocks.
                var nblocks = (contentLength / File.LargeBlockSize) + ((contentLength % File.LargeBlockSize) == 0 ? 0 : 1);
                // Workers take their block index from this shared queue and ignore the element
                // ForEachAsync hands them; each index is handed out once.
                var queue = new ConcurrentQueue<int>(Enumerable.Range(0, (int)nblocks));
                var state = PartialDownloadState.Create(stream);
                try
                {
                    // Without a callback there is no progress tracking, and so no way to cancel.
                    var context = callback == null ? null : new ParallelState((int)nblocks, callback);
                    await ParallelHelper.ForEachAsync(Enumerable.Range(0, (int)nblocks), TaskHelper.DownloadDop, async x =>
                    {
                        int index;
                        if (!queue.TryDequeue(out index))
                        {
                            return;
                        }

                        // For 10 MB, block 2 gets offset 8 MB and length min(4 MB, 2 MB) = 2 MB.
                        long offset = index * File.LargeBlockSize;
                        long length = Math.Min(File.LargeBlockSize, contentLength - offset);
                        // Blocks already recorded in the download state are not fetched again, but
                        // their length still counts toward progress.
                        if (state.HasIndex(index))
                        {
                            if (context != null)
                            {
                                if (context.SetProgress(index, length))
                                {
                                    // A true result from SetProgress is treated as a cancel
                                    // request and stops the parallel loop.
                                    throw new OperationCanceledException();
                                }
                            }

                            return;
                        }

                        // PartialWriteStream puts the block's bytes at its own offset in the
                        // shared target, so blocks can finish in any order.
                        using (var blockStream = new PartialWriteStream(stream, offset, false))
                        using (var wrapper = new ProgressAwareStream(blockStream, bytesCopied => context != null && context.SetProgress(index, bytesCopied)))
                        {
                            var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

                            var query = new UriQueryBuilder();
                            query.Add("op", "OPEN");
                            query.Add("offset", offset.ToString());
                            query.Add("length", length.ToString());
                            query.Add("read", "true");

                            HttpWebRequest request = Request.Get(new Uri(url), query);
                            var response = await RequestHelper.SendRequestAsync(request, async () =>
                            {
                                await DataLakeStorage.SignRequestAsync(this.Account, request);
                            });

                            using (response)
                            {
                                using (Stream stm = response.GetResponseStream())
                                {
                                    await stm.CopyToAsync(wrapper);
                                }
                            }
                        }

                        // The block is recorded only after its bytes are fully copied, so a failed
                        // block is not marked as done.
                        state.WriteIndex(index);
                    });

                    // Complete is reached only after every block has succeeded.
                    state.Complete();
                }
                catch (Exception ex)
                {
                    // The parallel helper may wrap the real error, so the inner exception is
                    // checked too.
                    var derror = ex as DataLakeStorageException ?? ex.InnerException as DataLakeStorageException;
                    if (derror != null)
                    {
                        // When the file is gone (404/410), the partial state is aborted instead of
                        // kept.
                        if (derror.HttpErrorCode == 404 || derror.HttpErrorCode == 410)
                        {
                            state.Abort();
                        }
                    }
                    state.Dispose();
                    // The Data Lake error is rethrown when there is one, otherwise the unwrapped
                    // inner exception.
                    throw derror ?? ex.InnerException ?? ex;
                }
            }
        }

        public async Task PutAsync(string path, long length, Func<long, bool> callback)
        {
            // Files of up to 4 MB are sent in one CREATE request with overwrite=true; larger ones
            // go through PutLargeAsync.
            if (length <= File.LargeBlockSize)
            {
                var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

                var query = new UriQueryBuilder();
                query.Add("op", "CREATE");
                query.Add("overwrite", "true");
                query.Add("write", "true");

                HttpWebRequest request = Request.Put(new Uri(url), query);
                request.ContentType = "application/octet-stream";

                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The callback sees read progress for the single upload.
                    var wrapper = new ProgressAwareStream(stream, callback);
                    (await RequestHelper.SendRequestAsync(request, wrapper, async () =>
                    {
                        await DataLakeStorage.SignRequestAsync(this.Account, request);
                    })).Dispose();
                }
            }
            else
            {
                await this.PutLargeAsync(path, length, callback);
            }

            // Size and time are set locally after a successful upload, with the local clock as the
            // timestamp.
            this.Properties.Length = length;
            this.Properties.LastModifiedUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Uploads each 4 MB block as a separate part file, then joins them into this file's path
        /// in one MSCONCAT call.
        /// </summary>
        public async Task PutLargeAsync(string path, long length, Func<long, bool> callback)
        {
            //Open callback for each block
            Func<Stream> openCallback = () => new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);

            //Calculate block list
            long blockSize = File.LargeBlockSize;
            // E.g. 9 MB gives Ceiling(2.25) = 3 blocks of 4, 4 and 1 MB.
            int numBlocks = (int)Math.Ceiling(length / (double)blockSize);

            var context = new ParallelState(numBlocks, callback);
            // A fresh GUID directory at the account root keeps these part files apart from any
            // other upload.
            var uploadDir = Guid.NewGuid().ToString();

            await ParallelHelper.ForEachAsync(Enumerable.Range(0, numBlocks), TaskHelper.UploadDop, async idx =>
            {
                var offset = idx * blockSize;
                // The last block is shorter: for 9 MB, block 2 starts at 8 MB and has length 1 MB.
                var length2 = Math.Min(blockSize, length - offset);

                using (var stream = openCallback.Invoke())
                {
                    // PartialReadStream limits the read to this block's range, and progress is
                    // reported per block index.
                    var wrapper = new ProgressAwareStream(new PartialReadStream(stream, offset, length2, false),
                        bytesRead => context.SetProgress(idx, bytesRead));

                    // Part files are named "<guid>/<Name>.<index>", e.g. "<guid>/big.bin.0".
                    var url = string.Format("{0}webhdfs/v1/{1}/{2}.{3}", 
                        this.Account.AccountInfo.BaseUri, 
                        uploadDir, this.Name, idx.ToString());

                    var query = new UriQueryBuilder();
                    query.Add("op", "CREATE");
                    query.Add("write", "true");

                    HttpWebRequest request = Request.Put(new Uri(url), query);
                    request.ContentType = "application/octet-stream";
                    (await RequestHelper.SendRequestAsync(request, wrapper, async () =>
                    {
                        await DataLakeStorage.SignRequestAsync(this.Account, request);
                    })).Dispose();
                }
            });
            
            // The join targets this file's real path.
            var concatUrl = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

            var concatQuery = new UriQueryBuilder();
            concatQuery.Add("op", "MSCONCAT");
            // deletesourcedirectory=true tells the service to remove the staging directory once it
            // has joined the parts.
            concatQuery.Add("deletesourcedirectory", "true");

            // Sources are listed by index from 0 up, so the parts are joined in file order
            // whatever order they finished uploading in.
            var content = "sources=" + String.Join(",", Enumerable.Range(0, numBlocks).Select(x => uploadDir + "/" + this.Name + "." + x.ToString()));

            HttpWebRequest concatRequest = Request.Post(new Uri(concatUrl), concatQuery);
            concatRequest.ContentType = "application/octet-stream";
            (await RequestHelper.SendRequestAsync(concatRequest, content, async () =>
            {
                await DataLakeStorage.SignRequestAsync(this.Account, concatRequest);
            })).Dispose();
        }

        /// <summary>
        /// Synchronous read of a byte range: it checks its arguments, sends one OPEN request with
        /// offset and length, blocks on the send, and copies the response into the stream.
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

            var url = string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name);

            var query = new UriQueryBuilder();
            query.Add("op", "OPEN");
            query.Add("read", "true");
            query.Add("offset", offset.ToString());
            query.Add("length", length.ToString());

            HttpWebRequest request = Request.Get(new Uri(url), query);
            var response = RequestHelper.SendRequestAsync(request, async () =>
            {
                await DataLakeStorage.SignRequestAsync(this.Account, request);
            }).Result;

            if (response != null)
            {
                using (Stream result = response.GetResponseStream())
                {
                    result.CopyTo(stream);
                }

                response.Dispose();
            }
        }

        #endregion

        #region IEquatable / ISerializable

        /// <summary>
        /// Two Files are equal when their accounts are equal and their properties match;
        /// FileProperties compares only the path, ignoring case.
        /// </summary>
        public bool Equals(File other)
        {
            return this.Account.Equals(other.Account) && this.Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var blob = obj as File;
            // A non-File argument falls back to reference equality.
            return blob != null ? this.Equals(blob) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares, so equal files get equal hashes.
            return this.Account.GetHashCode() ^ this.Properties.GetHashCode();
        }

        /// <summary>
        /// These keys must match the ones read by the protected deserialization constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", this.Properties);
            info.AddValue("Parent", this.Parent);
            info.AddValue("Account", this.Account);
        }

        #endregion IEquatable / ISerializable
    }
}
