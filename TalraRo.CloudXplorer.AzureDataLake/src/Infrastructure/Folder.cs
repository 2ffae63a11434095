using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Azure.DataLake.Helpers;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// A folder of a Data Lake store. Its properties' name is the full path with a trailing slash,
    /// e.g. "a/b/"; a folder without a parent lies at the account's root.
    /// </summary>
    [Serializable]
    public class Folder : IDataLakeItem, ISerializable, IEquatable<Folder>
    {
        internal Folder(IStorageAccount account, Folder parent, string path)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            this.Account = account;
            this.Parent = parent;
            this.Properties = new BaseProperties(path.Trim('/') + "/");
        }

        protected Folder(SerializationInfo info, StreamingContext context)
        {
            this.Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
            this.Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            this.Properties = (BaseProperties)info.GetValue("Properties", typeof(BaseProperties));
        }

        public IStorageAccount Account { get; private set; }

        public Folder Parent { get; private set; }

        public BaseProperties Properties { get; private set; }

        public string Name
        {
            get { return this.Properties.Name.TrimEnd('/').Split('/').Last(); }
        }

        public string Uri
        {
            get { return string.Format("{0}{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name); }
        }

        private string RestUrl
        {
            get { return string.Format("{0}webhdfs/v1/{1}", this.Account.AccountInfo.BaseUri, this.Properties.Name.TrimEnd('/')); }
        }

        /// <summary>
        /// A folder below this one; a name with slashes gives the chain of folders between.
        /// </summary>
        public Folder GetFolderReference(string name)
        {
            var folder = this;
            foreach (var part in name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                folder = new Folder(this.Account, folder, folder.Properties.Name + part);
            }

            return folder;
        }

        public File GetFileReference(string name)
        {
            var parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            var folder = parts.Length > 1 ? this.GetFolderReference(string.Join("/", parts.Take(parts.Length - 1))) : this;
            return new File(this.Account, folder, new FileProperties(folder.Properties.Name + parts.Last()));
        }

        private Task<HttpWebResponse> SendAsync(HttpWebRequest request)
        {
            return RequestHelper.SendRequestAsync(request, async () =>
            {
                await DataLakeStorage.SignRequestAsync(this.Account, request);
            });
        }

        public async Task<bool> ExistsAsync()
        {
            try
            {
                var query = new UriQueryBuilder();
                query.Add("op", "GETFILESTATUS");
                (await this.SendAsync(Request.Get(new Uri(this.RestUrl), query))).Dispose();
                return true;
            }
            catch (DataLakeStorageException ex)
            {
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone)
                {
                    return false;
                }

                throw;
            }
        }

        public async Task CreateAsync()
        {
            var query = new UriQueryBuilder();
            query.Add("op", "MKDIRS");
            (await this.SendAsync(Request.Put(new Uri(this.RestUrl), query))).Dispose();
        }

        public async Task DeleteAsync()
        {
            try
            {
                var query = new UriQueryBuilder();
                query.Add("op", "DELETE");
                query.Add("recursive", "true");
                (await this.SendAsync(Request.Delete(new Uri(this.RestUrl), query))).Dispose();
            }
            catch (DataLakeStorageException ex)
            {
                if (ex.HttpErrorCode == (int)HttpStatusCode.NotFound || ex.HttpErrorCode == (int)HttpStatusCode.Gone)
                {
                    return;
                }

                throw;
            }
        }

        /// <summary>
        /// Renames the folder within its parent; an existing target is refused with a 409.
        /// </summary>
        public async Task<Folder> RenameAsync(string newName)
        {
            if (String.IsNullOrEmpty(newName))
            {
                throw new ArgumentNullException("newName");
            }

            var newFolder = this.Parent == null
                ? new DataLakeStorage(this.Account).GetFolderReference(newName)
                : this.Parent.GetFolderReference(newName);

            if (await newFolder.ExistsAsync())
            {
                throw new DataLakeStorageException(Error.FileAlreadyExists)
                {
                    HttpErrorCode = (int)HttpStatusCode.Conflict
                };
            }

            var query = new UriQueryBuilder();
            query.Add("op", "RENAME");
            query.Add("destination", "/" + newFolder.Properties.Name.TrimEnd('/'));
            (await this.SendAsync(Request.Put(new Uri(this.RestUrl), query))).Dispose();

            return newFolder;
        }

        /// <summary>
        /// Every folder and file below this one.
        /// </summary>
        public Task<IEnumerable<IDataLakeItem>> ListFilesHierarchyAsync(HandleRef owner, CancellationToken token)
        {
            return new DataLakeStorage(this.Account).ListFilesAsync(owner, this, true, token);
        }

        public bool Equals(Folder other)
        {
            return other != null && this.Account.Equals(other.Account)
                && string.Equals(this.Properties.Name, other.Properties.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public override bool Equals(object obj)
        {
            var folder = obj as Folder;
            return folder != null ? this.Equals(folder) : base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return this.Account.GetHashCode() ^ this.Properties.Name.ToLowerInvariant().GetHashCode();
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Account", this.Account);
            info.AddValue("Parent", this.Parent);
            info.AddValue("Properties", this.Properties);
        }
    }
}
