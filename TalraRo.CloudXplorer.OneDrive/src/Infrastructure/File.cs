using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Infrastructure.Json;
using Newtonsoft.Json;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// A file in a OneDrive account. Properties.Name is its path from the drive root.
    /// </summary>
    [Serializable]
    public class File : IOneDriveItem, ISerializable, IEquatable<File>
    {
        public const long KB = 1024;
        public const long MB = KB * KB;

        /// <summary>
        /// Files up to this size go up in one request; larger ones through an upload session.
        /// </summary>
        public const long SimpleUploadLimit = 4 * MB;

        /// <summary>
        /// Size of one upload-session fragment (a multiple of 320 KiB, as the service asks).
        /// </summary>
        public const long FragmentSize = 10 * 320 * KB;

        // Upload sessions started in this process, by file address, so that an interrupted
        // upload can be resumed.
        private static readonly Dictionary<string, string> s_uploadSessions = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        internal File(IStorageAccount account, Folder parent, FileProperties properties)
        {
            if (account == null) throw new ArgumentNullException("account");
            if (properties == null) throw new ArgumentNullException("properties");

            Account = account;
            Parent = parent;
            Properties = properties;
        }

        protected File(SerializationInfo info, StreamingContext context)
        {
            Properties = (FileProperties)info.GetValue("Properties", typeof(FileProperties));
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        public object Tag { get; set; }

        public string Id
        {
            get { return Properties.Id; }
        }

        public string Name
        {
            get { return Properties.Name.Split('/').Last(); }
        }

        public string Path
        {
            get { return Properties.Name; }
        }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        public FileProperties Properties { get; private set; }

        public string Uri
        {
            get { return OneDriveStorage.GetEndpoint(Account) + "/" + Properties.Name.TrimStart('/'); }
        }

        internal static File Parse(IStorageAccount account, Folder parent, Item item)
        {
            if (item == null || item.Folder != null) return null;

            var source = item.RemoteItem ?? item;
            var parentPath = parent == null ? string.Empty : parent.Properties.Name;

            return new File(account, parent, new FileProperties(item.Id ?? string.Empty, parentPath + item.Name)
            {
                Length = source.Size,
                ETag = source.ETag,
                LastModifiedUtc = source.LastModifiedDateTime.HasValue ? source.LastModifiedDateTime.Value.ToUniversalTime() : (DateTime?)null,
                CreatedUtc = source.CreatedDateTime.HasValue ? source.CreatedDateTime.Value.ToUniversalTime() : (DateTime?)null,
                MimeType = source.File == null ? null : source.File.MimeType,
                WebUrl = source.WebUrl,
                DownloadUrl = source.DownloadUrl
            });
        }

        /// <summary>
        /// The address of the item: inside a shared folder it is relative to the folder's item on
        /// the other drive, else by id when known, else by path from the root. isPath tells
        /// whether the address ends in a path (its sub-resources then follow a colon).
        /// </summary>
        private string GetItemUri(out bool isPath)
        {
            var endpoint = OneDriveStorage.GetEndpoint(Account);
            var remoteFolder = Parent == null ? null : Parent.GetRemoteParent();

            if (remoteFolder != null)
            {
                isPath = true;
                var relPath = Parent.Equals(remoteFolder) ? Name : new FolderItem(Parent).GetRelativePath(new FolderItem(remoteFolder)) + "/" + Name;
                return endpoint + string.Format("/drives/{0}/items/{1}:/{2}", remoteFolder.Properties.RemoteDriveId, remoteFolder.Properties.RemoteId, relPath);
            }

            if (!string.IsNullOrEmpty(Id))
            {
                isPath = false;
                return endpoint + string.Format("/drive/items/{0}", Id);
            }

            isPath = true;
            return endpoint + string.Format("/drive/root:/{0}", Properties.Name.Trim('/'));
        }

        private string GetItemUri()
        {
            bool isPath;
            return GetItemUri(out isPath);
        }

        private string GetSubResourceUri(string name)
        {
            bool isPath;
            var uri = GetItemUri(out isPath);
            return uri + (isPath ? ":/" : "/") + name;
        }

        /// <summary>
        /// The parent reference that copy and move requests send for this file's folder.
        /// </summary>
        private ItemReference GetParentReference()
        {
            if (Parent == null) return new ItemReference { Path = "/drive/root" };

            var remoteFolder = Parent.GetRemoteParent();
            if (remoteFolder != null && Parent.Equals(remoteFolder))
                return new ItemReference { DriveId = remoteFolder.Properties.RemoteDriveId, Id = remoteFolder.Properties.RemoteId };

            if (!string.IsNullOrEmpty(Parent.Id))
                return new ItemReference { DriveId = Parent.Properties.RemoteDriveId, Id = Parent.Id };

            return new ItemReference { Path = "/drive/root:/" + Parent.Properties.Name.Trim('/') };
        }

        public void GetRange(Stream stream, long offset, long length, bool useEtag)
        {
            var request = Request.Get(new System.Uri(GetSubResourceUri("content")));
            request.AddRange(offset, offset + length - 1);
            if (useEtag && !string.IsNullOrEmpty(Properties.ETag))
                request.Headers[HttpRequestHeader.IfMatch] = Properties.ETag;

            using (var response = request.SendRequestAsync(async () => await OneDriveStorage.SignRequestAsync(Account, request)).GetAwaiter().GetResult())
            using (var responseStream = response.GetResponseStream())
            {
                responseStream.CopyTo(stream);
            }
        }

        /// <summary>
        /// Downloads the content into stream; callback gets the bytes so far and returns true to cancel.
        /// </summary>
        public async Task GetAsync(Stream stream, Func<long, bool> callback)
        {
            var request = Request.Get(new System.Uri(GetSubResourceUri("content")));

            using (var response = await request.SendRequestAsync(async () => await OneDriveStorage.SignRequestAsync(Account, request)))
            using (var responseStream = response.GetResponseStream())
            using (var target = new ProgressAwareStream(stream, callback))
            {
                await responseStream.CopyToAsync(target);
            }
        }

        /// <summary>
        /// Uploads the local file at path. With failIfExists an existing file gives a 409; with
        /// resume an interrupted upload session of this file continues where it stopped.
        /// </summary>
        public async Task<File> PutAsync(string path, long length, bool failIfExists, bool resume, Func<long, bool> callback)
        {
            var conflict = failIfExists && !resume ? "fail" : "replace";

            using (var source = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                if (length <= SimpleUploadLimit && !resume)
                {
                    var request = Request.Put(new System.Uri(GetSubResourceUri("content") + "?@name.conflictBehavior=" + conflict));
                    var item = await request.GetResponseAsync<Item>(new ProgressAwareStream(source, callback), async () => await OneDriveStorage.SignRequestAsync(Account, request));
                    return Parse(Account, Parent, item);
                }

                var key = GetItemUri();
                string uploadUrl = null;
                long offset = 0;

                if (resume)
                {
                    lock (s_uploadSessions) s_uploadSessions.TryGetValue(key, out uploadUrl);

                    if (uploadUrl != null)
                    {
                        try
                        {
                            var statusRequest = Request.Get(new System.Uri(uploadUrl));
                            var session = await statusRequest.GetResponseAsync<UploadSession>(() => Task.FromResult(0));
                            var range = session == null || session.NextExpectedRanges == null ? null : session.NextExpectedRanges.FirstOrDefault();
                            offset = range == null ? 0 : long.Parse(range.Split('-')[0]);
                        }
                        catch (OneDriveStorageException)
                        {
                            uploadUrl = null;
                        }
                    }
                }

                if (uploadUrl == null)
                {
                    var request = Request.Post(new System.Uri(GetSubResourceUri("createUploadSession")));
                    var body = JsonConvert.SerializeObject(new UploadSessionRequest
                    {
                        Item = new Dictionary<string, object> { { "@name.conflictBehavior", conflict } }
                    });
                    var session = await request.GetResponseAsync<UploadSession>(body, async () => await OneDriveStorage.SignRequestAsync(Account, request));
                    uploadUrl = session.UploadUrl;
                    lock (s_uploadSessions) s_uploadSessions[key] = uploadUrl;
                }

                Item result = null;

                while (offset < length || length == 0)
                {
                    var count = Math.Min(FragmentSize, length - offset);
                    var done = offset;
                    var request = Request.Put(new System.Uri(uploadUrl));
                    request.Headers["Content-Range"] = string.Format("bytes {0}-{1}/{2}", offset, offset + count - 1, length);

                    using (var part = new PartialReadStream(source, offset, count))
                    {
                        result = await request.GetResponseAsync<Item>(new ProgressAwareStream(part, bytes => callback(done + bytes)), () => Task.FromResult(0));
                    }

                    offset += count;
                    if (length == 0) break;
                }

                lock (s_uploadSessions) s_uploadSessions.Remove(key);

                return Parse(Account, Parent, result);
            }
        }

        /// <summary>
        /// Starts a server copy of from into this file. Returns the monitor address of the copy.
        /// </summary>
        public async Task<string> CopyFromAsync(File from, bool failIfExists = false)
        {
            if (from == null) throw new ArgumentNullException("from");

            if (!failIfExists)
            {
                await DeleteAsync();
            }
            else if (await ExistsAsync())
            {
                throw new OneDriveStorageException { HttpErrorCode = (int)HttpStatusCode.Conflict };
            }

            var request = Request.Post(new System.Uri(from.GetSubResourceUri("action.copy")));
            request.Headers["Prefer"] = "respond-async";
            var body = JsonConvert.SerializeObject(new CopyMoveRequest { Name = Name, Parent = GetParentReference() });

            using (var response = await request.SendRequestAsync(body, async () => await OneDriveStorage.SignRequestAsync(Account, request)))
            {
                return response.StatusCode == HttpStatusCode.Accepted ? response.Headers["Location"] : null;
            }
        }

        /// <summary>
        /// Asks the service to create this file from the content at url. Returns the monitor address.
        /// </summary>
        public async Task<string> UploadFromAsync(string url, bool failIfExists = false)
        {
            if (string.IsNullOrEmpty(url)) throw new ArgumentNullException("url");

            string parentUri;
            var reference = GetParentReference();
            var endpoint = OneDriveStorage.GetEndpoint(Account);

            if (reference.Id != null)
                parentUri = endpoint + (reference.DriveId == null ? string.Format("/drive/items/{0}", reference.Id) : string.Format("/drives/{0}/items/{1}", reference.DriveId, reference.Id)) + "/children";
            else if (Parent == null)
                parentUri = endpoint + "/drive/root/children";
            else
                parentUri = endpoint + string.Format("/drive/root:/{0}:/children", Parent.Properties.Name.Trim('/'));

            var request = Request.Post(new System.Uri(parentUri));
            request.Headers["Prefer"] = "respond-async";
            var body = JsonConvert.SerializeObject(new UploadFromUrlRequest
            {
                SourceUrl = url,
                Name = Name,
                File = new FileFacet(),
                AdditionalData = new Dictionary<string, object> { { "@name.conflictBehavior", failIfExists ? "fail" : "replace" } }
            });

            using (var response = await request.SendRequestAsync(body, async () => await OneDriveStorage.SignRequestAsync(Account, request)))
            {
                return response.StatusCode == HttpStatusCode.Accepted ? response.Headers["Location"] : null;
            }
        }

        /// <summary>
        /// Reads the file an operation produced (from uri, or by this file's own address when uri
        /// is empty). Null when it cannot be read.
        /// </summary>
        public async Task<File> CompleteOperationAsync(string uri)
        {
            try
            {
                var request = Request.Get(new System.Uri(string.IsNullOrEmpty(uri) ? GetItemUri() : uri));
                var item = await request.GetResponseAsync<Item>(async () => await OneDriveStorage.SignRequestAsync(Account, request));
                return Parse(Account, Parent, item);
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> ExistsAsync()
        {
            var request = Request.Head(new System.Uri(GetItemUri()));
            try
            {
                using (await request.SendRequestAsync(async () => await OneDriveStorage.SignRequestAsync(Account, request)))
                {
                    return true;
                }
            }
            catch (OneDriveStorageException ex)
            {
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone) return false;
                throw;
            }
        }

        /// <summary>
        /// Moves from into this file's folder under this file's name.
        /// </summary>
        public async Task<File> MoveFromAsync(File from, bool failIfExists = false)
        {
            if (from == null) throw new ArgumentNullException("from");

            var request = Request.Patch(new System.Uri(from.GetItemUri()));
            var body = JsonConvert.SerializeObject(new CopyMoveRequest
            {
                Name = Name,
                Parent = GetParentReference(),
                AdditionalData = new Dictionary<string, object> { { "@name.conflictBehavior", failIfExists ? "fail" : "replace" } }
            });
            var moved = await request.GetResponseAsync<Item>(body, async () => await OneDriveStorage.SignRequestAsync(Account, request));
            return Parse(Account, Parent, moved);
        }

        public async Task<File> RenameAsync(string newName)
        {
            if (string.IsNullOrEmpty(newName)) throw new ArgumentNullException("newName");

            var request = Request.Patch(new System.Uri(GetItemUri()));
            var body = JsonConvert.SerializeObject(new RenameRequest { NewName = newName });
            var renamed = await request.GetResponseAsync<Item>(body, async () => await OneDriveStorage.SignRequestAsync(Account, request));
            return Parse(Account, Parent, renamed);
        }

        /// <summary>
        /// Deletes the file; one that is already gone counts as deleted.
        /// </summary>
        public async Task DeleteAsync()
        {
            var request = Request.Delete(new System.Uri(GetItemUri()));
            try
            {
                using (await request.SendRequestAsync(async () => await OneDriveStorage.SignRequestAsync(Account, request)))
                {
                }
            }
            catch (OneDriveStorageException ex)
            {
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone) return;
                throw;
            }
        }

        public bool Equals(File other)
        {
            return other != null && Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            var file = obj as File;
            return file != null ? Equals(file) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            info.AddValue("Parent", Parent);
            info.AddValue("Account", Account);
        }
    }
}
