// A folder node of the drive; Properties.Name is its full path with a trailing slash.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalraRo.CloudXplorer.CloudDrive.Helpers;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure.Json;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    [Serializable]
    public class Folder : ICloudDriveItem, IEquatable<Folder>
    {
        internal Folder(IStorageAccount account, Folder parent, BaseProperties properties)
        {
            Account = account;
            Parent = parent;
            Properties = properties;
        }

        public BaseProperties Properties { get; private set; }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        [field: NonSerialized]
        public object Tag { get; set; }

        public string Name
        {
            get { return Properties.Name.TrimEnd('/').Split('/').Last(); }
        }

        public string Uri
        {
            get { return "https://drive.amazonaws.com/drive/" + Properties.Name; }
        }

        public Folder GetFolderReference(string name)
        {
            return new Folder(Account, this, new BaseProperties(Properties.Name + name.Trim('/') + "/"));
        }

        public File GetFileReference(string name)
        {
            return new File(Account, this, new FileProperties(Properties.Name + name));
        }

        internal static Folder Parse(IStorageAccount account, Folder parent, Json.File item)
        {
            var result = parent == null
                ? new CloudDriveStorage(account).GetFolderReference(item.Name)
                : parent.GetFolderReference(item.Name);
            result.Properties.Id = item.Id;
            return result;
        }

        public async Task<Folder> CreateAsync(bool failIfExists)
        {
            var storage = new CloudDriveStorage(Account);
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            var parentId = await storage.GetIdAsync(uri, Parent);
            var request = Request.Post(new Uri(uri.TrimEnd('/') + "/nodes"), null);
            var json = JsonConvert.SerializeObject(new CreateFileRequest { Name = Name, Kind = "FOLDER", Parents = new[] { parentId } });

            try
            {
                var result = await RequestHelper.GetResponseAsync<Json.File>(request, json, () => CloudDriveStorage.SignRequestAsync(Account, request));
                return result == null ? null : Parse(Account, Parent, result);
            }
            catch (CloudDriveStorageException ex)
            {
                if (ex.HttpErrorCode != 409)
                {
                    throw;
                }

                if (failIfExists)
                {
                    throw new CloudDriveStorageException(CloudDrive.Properties.Error.FolderAlreadyExists, ex) { HttpErrorCode = 409 };
                }

                // The folder is there already: its id lets the caller go on inside it.
                Properties.Id = null;
                await storage.GetIdAsync(uri, this);
                return this;
            }
        }

        public async Task DeleteAsync()
        {
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            var id = await new CloudDriveStorage(Account).GetIdAsync(uri, this);
            var request = Request.Put(new Uri(uri.TrimEnd('/') + string.Format("/trash/{0}", id)), null);
            using (await RequestHelper.SendRequestAsync(request, () => CloudDriveStorage.SignRequestAsync(Account, request)))
            {
            }
        }

        public async Task<Folder> RenameAsync(string newName)
        {
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            var id = await new CloudDriveStorage(Account).GetIdAsync(uri, this);
            var request = Request.Patch(new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}", id)), null);
            var json = JsonConvert.SerializeObject(new RenameRequest { Name = newName });
            var result = await RequestHelper.GetResponseAsync<Json.File>(request, json, () => CloudDriveStorage.SignRequestAsync(Account, request));
            return result == null ? null : Parse(Account, Parent, result);
        }

        public Task<Folder> CopyFromAsync(Folder from, bool failIfExists = false)
        {
            return Task.FromResult<Folder>(null);
        }

        /// <summary>
        /// Moves the folder from into this folder's parent (this reference names the target).
        /// </summary>
        public async Task<Folder> MoveFromAsync(Folder from, bool failIfExists = false)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            var storage = new CloudDriveStorage(Account);
            var uri = await CloudDriveStorage.GetEndpoint(Account);
            var parentId = await storage.GetIdAsync(uri, Parent);
            var request = Request.Post(new Uri(uri.TrimEnd('/') + string.Format("/nodes/{0}/children", parentId)), null);
            var json = JsonConvert.SerializeObject(new MoveFileRequest
            {
                ItemId = await storage.GetIdAsync(uri, from),
                FromParentId = await storage.GetIdAsync(uri, from.Parent),
            });

            var result = await RequestHelper.GetResponseAsync<Json.File>(request, json, () => CloudDriveStorage.SignRequestAsync(Account, request));
            return result == null ? null : Parse(Account, Parent, result);
        }

        public Task<IEnumerable<ICloudDriveItem>> ListFilesHierarchyAsync(HandleRef owner, CancellationToken token)
        {
            return new CloudDriveStorage(Account).ListFilesAsync(owner, this, true, token);
        }

        public bool Equals(Folder other)
        {
            return !ReferenceEquals(other, null) && Account.Equals(other.Account) && string.Equals(Properties.Name, other.Properties.Name, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Folder);
        }

        public override int GetHashCode()
        {
            return Account.GetHashCode() ^ Properties.Name.GetHashCode();
        }
    }
}
