/*
 * Represents a directory in a file share, named by its full path from the share root with a
 * trailing slash, as in "a/b/". Every service call rebuilds a CloudFileDirectory reference from
 * that path through GetFolder and logs through FileStorage's operation context. Calls that change
 * or read attributes copy the ETag and last-modified time back into Properties. Listing is handed
 * to the owning Share, and child files and folders are made by appending names to this path.
 * Instances serialize their properties, parent chain and share, and compare by share and
 * properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.File;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    [Serializable]
    public class Folder: IFileItem, ISerializable, IEquatable<Folder>
    {
        internal Folder(Share share, FolderProperties properties)
            : this(share, null, properties)
        {
        }
        
        /// <summary>
        /// Share and properties are required; a null parent marks a folder directly under the share
        /// root.
        /// </summary>
        internal Folder(Share share, Folder parent, FolderProperties properties)
        {
            if (share == null)
            {
                throw new ArgumentNullException("share");
            }

            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }

            Properties = properties;
            Parent = parent;
            Share = share;
        }

    
        public object Tag { get; set; }

        /// <summary>
        /// Takes the last non-empty path segment: "a/b/" gives "b". A name of "" or "/" gives null.
        /// </summary>
        public string Name => Properties.Name.Split( new[] { '/' }, StringSplitOptions.RemoveEmptyEntries ).LastOrDefault();

        public Share Share { get; private set; }

        public FolderProperties Properties { get; private set; }

        public Folder Parent { get; private set; }

        public string Uri
        {
            get
            {
                Uri shareUri = new Uri(Share.Uri);
                string uri = string.Format("{0}/{1}", shareUri.GetLeftPart(UriPartial.Path).TrimEnd('/'), Properties.Name.Trim('/'));

                if (!string.IsNullOrEmpty(shareUri.Query))
                {
                    uri += shareUri.Query;
                }

                return uri;
            }
        }

        /// <summary>
        /// These keys mirror GetObjectData. Tag is not serialized and comes back null.
        /// </summary>
        protected Folder(SerializationInfo info, StreamingContext context)
        {
            Properties = (FolderProperties)info.GetValue("Properties", typeof(FolderProperties));
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Share = (Share)info.GetValue("Share", typeof(Share));
        }

        protected CloudFileDirectory GetFolder() 
        {
            CloudFileShare share = TalraRo.CloudXplorer.AzureFiles.Infrastructure.Share.GetShare(Share.Account, Share.Name);
            // Empty segments are dropped, so "a//b/" walks root → a → b. At least one segment is
            // required, because the single-segment branch indexes hierarchy[0].
            string[] hierarchy = Properties.Name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

            if (hierarchy.Length > 1)
            {
                CloudFileDirectory dir = share.GetRootDirectoryReference();

                for (int i = 0; i < hierarchy.Length; i++)
                {
                    dir = dir.GetDirectoryReference(hierarchy[i]);
                }

                return dir;
            }
            else
            {
                return share.GetRootDirectoryReference().GetDirectoryReference(hierarchy[0]);
            }
        }

        /// <summary>
        /// Attributes are fetched first, because a new reference carries no metadata. A directory
        /// without metadata yields an empty collection.
        /// </summary>
        public async Task<NameValueCollection> GetMetadataAsync()
        {
            CloudFileDirectory folder = GetFolder();

            await folder.FetchAttributesAsync(accessCondition: null, options: null, operationContext: FileStorage.GetOperationContext());

            NameValueCollection collection = new NameValueCollection();

            if (folder.Metadata != null)
            {
                foreach (var item in folder.Metadata)
                {
                    collection.Add(item.Key, item.Value);
                }
            }

            return collection;
        }

        public async Task SetMetadataAsync(NameValueCollection metadata)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException("metadata");
            }

            CloudFileDirectory folder = GetFolder();

            // The reference is fresh and unfetched, so its Metadata starts empty and the request
            // carries exactly the passed keys. For a key with several values, the indexer returns
            // them comma-joined.
            foreach (var key in metadata.AllKeys)
            {
                folder.Metadata[key] = metadata[key];
            }

            await folder.SetMetadataAsync(accessCondition: null, options: null, operationContext: FileStorage.GetOperationContext());

            // Local properties are refreshed only after the service call succeeds.
            Properties.ETag = folder.Properties.ETag;
            Properties.LastModifiedUtc = folder.Properties.LastModified.Value.UtcDateTime;
        }

        /// <summary>
        /// Returns false when the folder is missing (404) or gone (410), so callers can test for
        /// existence. Any other storage error is rethrown.
        /// </summary>
        public async Task<bool> GetPropertiesAsync()
        {
            try
            {
                CloudFileDirectory folder = GetFolder();

                await folder.FetchAttributesAsync(accessCondition: null, options: null, operationContext: FileStorage.GetOperationContext());

                Properties.ETag = folder.Properties.ETag;
                Properties.LastModifiedUtc = folder.Properties.LastModified.Value.UtcDateTime;

                return true;
            }
            catch (StorageException ex)
            {
                RequestResult result = ex.RequestInformation;

                if (result.HttpStatusCode == 410 || // Gone
                    result.HttpStatusCode == 404) // NotFound
                {
                    return false;
                }

                throw;
            }
        }

        public Task<IEnumerable<IFileItem>> ListFilesHierarchyAsync()
        {
            // The hierarchy listing is the flattened listing of Share.ListFilesAsync.
            return Share.ListFilesAsync(this, flattenHierarchy: true);
        }

        public Task<IEnumerable<IFileItem>> ListFilesAsync(bool flattenHierarchy)
        {
            return Share.ListFilesAsync(this, flattenHierarchy);
        }

        public File GetFileReference(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // The name is appended directly, which relies on Properties.Name ending in "/": "a/" +
            // "f.txt" gives "a/f.txt".
            return new File(Share, this, new FileProperties(Properties.Name + name) { Length = -1 });
        }

        public Folder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            // The trailing "/" lets further children be appended: "a/" + "b" gives "a/b/".
            return new Folder(Share, this, new FolderProperties(Properties.Name + name + "/"));
        }

        public async Task<bool> CreateAsync(bool failIfExists = false)
        {
            CloudFileDirectory folder = GetFolder();

            try
            {
                await folder.CreateAsync(options: null, operationContext: FileStorage.GetOperationContext());

                return true;
            }
            catch (StorageException ex)
            {
                // A conflict (409) means the folder already exists. It returns false unless
                // failIfExists asks for the exception.
                if (ex.RequestInformation.HttpStatusCode == 409 && // Conflict
                    !failIfExists)
                {
                    return false;
                }

                throw;
            }
        }

        public async Task DeleteAsync()
        {
            CloudFileDirectory folder = GetFolder();

            try
            {
                await folder.DeleteAsync(accessCondition: null, options: null, operationContext: FileStorage.GetOperationContext());
            }
            catch (StorageException ex)
            {
                RequestResult result = ex.RequestInformation;

                // Deleting a folder that is already absent counts as success.
                if (result.HttpStatusCode == 404 || // NotFound
                    result.HttpStatusCode == 410) // Gone
                {
                    return;
                }

                throw;
            }
        }

        public bool Equals(Folder other)
        {
            return Share.Equals(other.Share) && Properties.Equals(other.Properties);
        }

        public override bool Equals(object obj)
        {
            Folder item = obj as Folder;

            if (item != null) { return Equals(item); }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash XORs both parts that Equals compares, so equal folders hash alike.
            return Share.GetHashCode() ^ Properties.GetHashCode();
        }

        public override string ToString()
        {
            return Name;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            // Parent is serialized recursively, so the whole ancestor chain travels with the
            // folder.
            info.AddValue("Parent", Parent);
            info.AddValue("Share", Share);
        }
    }
}
