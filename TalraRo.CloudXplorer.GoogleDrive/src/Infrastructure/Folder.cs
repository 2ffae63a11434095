/*
 * Represents one Google Drive folder as a slash-terminated path (Properties.Name) plus its Drive
 * properties, owning account and optional parent. Instances come from the constructors, from
 * GetFolderReference, which makes a local reference without sending a request, or from Parse,
 * which turns an API Item into a Folder and fills in Properties.Id. Network operations build an
 * HttpWebRequest through the Request helpers and pass RequestHelper a callback that signs the
 * request through GoogleDriveStorage.SignRequestAsync. They then either parse the returned Item
 * into a new Folder or dispose the response unread. Most calls put Properties.Id into the address.
 */
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure.Json;
using TalraRo.CloudXplorer.GoogleDrive.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    /// <summary>
    /// Represents a virtual folder.
    /// </summary>
    [Serializable]
    public class Folder : IGoogleDriveItem, ISerializable, IEquatable<Folder>
    {
        /// <summary>
        /// An object that can be used to temporarily associate data with
        /// this instance.
        /// </summary>
        public object Tag { get; set; } 
  
        /// <summary>
        /// The full path of the current instance.
        /// </summary>
        public string Id
        {
            // Returns the Drive identifier from the properties, not the path held in
            // Properties.Name.
            get { return this.Properties.Id; }
        }
       
        /// <summary>
        /// The final path segment of the current instance.
        /// </summary>
        public string Name
        {
            // Splits the stored path on '/' and drops empty pieces, so the trailing slash is
            // ignored. For example, "Docs/Reports/" gives ["Docs", "Reports"] and the result is
            // "Reports". An empty or "/" path yields null.
            get { return this.Properties.Name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(); }
        }

        /// <summary>
        /// The account the folder belongs to.
        /// </summary>
        public IStorageAccount Account { get; private set; }

        /// <summary>
        /// The properties for the virtual folder.
        /// </summary>
        public FolderProperties Properties { get; private set; }

        /// <summary>
        /// The parent folder or <c>null</c> if current instance is the root folder.
        /// </summary>
        public Folder Parent { get; private set; }

        /// <summary>
        /// Combines the stored path with the Drive id when one is known.
        /// </summary>
        public string Uri
        {
            get
            {
                // Slashes are trimmed from both ends. For example, the path "Docs/Reports/"
                // becomes BaseUri + "/files/Docs/Reports".
                string uri = GoogleDriveStorage.BaseUri + "/files/" + this.Properties.Name.Trim('/');
                if (!string.IsNullOrEmpty(this.Properties.Id))
                {
                    // Appended only when an id is set. With id "abc", the result ends in
                    // "/files/Docs/Reports?id=abc".
                    uri += "?" + string.Format("id={0}", this.Properties.Id);
                }
                return uri;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <c>Folder</c> class.
        /// </summary>
        internal Folder(IStorageAccount account, FolderProperties properties)
            : this(account, null, properties)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <c>Folder</c> class.
        /// </summary>
        internal Folder(IStorageAccount account, Folder parent, FolderProperties properties)
        {
            // Account and properties are required; a null parent is allowed and marks the
            // root-level folder.
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            if (properties == null)
            {
                throw new ArgumentNullException("properties");
            }
            this.Properties = properties;
            this.Parent = parent;
            this.Account = account;
        }

        /// <summary>
        /// Initializes a <c>Folder</c> instance from a serialized stream object.
        /// </summary>
        protected Folder(SerializationInfo info, StreamingContext context)
        {
            // Reads the same three keys that GetObjectData writes. Parent is itself a Folder, so
            // the whole parent chain is restored recursively.
            this.Properties = (FolderProperties)info.GetValue("Properties", typeof(FolderProperties));
            this.Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            this.Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        /// <summary>
        /// A null item returns null, so callers can pass an empty API result straight through.
        /// </summary>
        internal static Folder Parse(IStorageAccount account, Folder parent, Item item)
        {
            if (item == null)
            {
                return null;
            }

            // Parent names end with "/", so plain concatenation forms the child path. For example,
            // parent "Docs/" and item "Reports" give "Docs/Reports/". With no parent the path is
            // "Reports/".
            var path = parent == null ? string.Empty : parent.Properties.Name;
            // The nested initializer sets members on the FolderProperties instance just created.
            // Offset timestamps are converted to UTC DateTime values, and missing ones stay null.
            var folder = new Folder(account, parent, new FolderProperties(path + item.Name + "/"))
                             {
                                 Properties =
                                     {
                                         Id = item.Id,
                                         IsShared = item.IsShared,
                                         ETag = item.Etag,
                                         CreatedUtc = item.CreatedDateTime == null ? (DateTime?)null : item.CreatedDateTime.Value.UtcDateTime,
                                         LastModifiedUtc = item.LastModifiedDateTime == null ? (DateTime?)null : item.LastModifiedDateTime.Value.UtcDateTime
                                     }
                             };

            // Only the first listed owner is kept, as an Identity keyed by email address.
            if (item.Owners != null && item.Owners.Count > 0)
            {
                var gdIdentity = item.Owners[0];
                folder.Properties.Owner = new Identity(gdIdentity.EmailAddress)
                {
                    DisplayName = gdIdentity.DisplayName,
                };
            }

            return folder;
        }

        /// <summary>
        /// Gets a <c>Folder</c> reference to a folder relative to the current folder.
        /// </summary>
        public Folder GetFolderReference(string name)
        {
            // An empty name is rejected as well as null. The child path is this folder's path plus
            // the name plus "/". No request is sent, and the reference has no Id.
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }
            var properties = new FolderProperties(this.Properties.Name + name + "/");
            return new Folder(this.Account, this, properties);
        }

        /// <summary>
        /// Gets a <c>File</c> reference to a file relative to the current folder.
        /// </summary>
        public File GetFileReference(string name)
        {
            // Only null is rejected here. No trailing slash is added, so "Docs/" with "a.txt"
            // gives "Docs/a.txt".
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            var properties = new FileProperties(this.Properties.Name + name);
            return new File(this.Account, this, properties);
        }

        /// <summary>
        /// Sends all added, updated and deleted properties in a single multipart/mixed batch POST.
        /// Each part targets this folder's Id and the property key, and carries the property
        /// serialized as JSON.
        /// </summary>
        public async Task SetMetadataAsync(IEnumerable<Property> addedProperties, IEnumerable<Property> updatedProperties, IEnumerable<Property> deletedProperties)
        {
            // https://developers.google.com/drive/v2/reference/properties/insert
            string uri = GoogleDriveStorage.ApiUri + "/batch";
            // A fresh GUID boundary is used, and the same value goes into both the Content-Type
            // header and the body built by File.BuildBatchRequest, so the parts can be split.
            string boundary = Guid.NewGuid().ToString();
            HttpWebRequest request = Request.Post(new Uri(uri));
            request.ContentType = string.Format(CultureInfo.InvariantCulture, @"multipart/mixed; boundary={0}", boundary);

            var content = File.BuildBatchRequest(boundary,
                                                 addedProperties,
                                                 updatedProperties,
                                                 deletedProperties,
                                                 (p) => string.Format("/drive/v2/files/{0}/properties/{1}", this.Properties.Id, p.Key),
                                                 (p) => JsonConvert.SerializeObject(new Json.Property { Key = p.Key, Value = p.Value, Visibility = p.Visibility }));

            (await RequestHelper.SendRequestAsync(request, content, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request))).Dispose(); // the answer is not read: its connection is freed
        }

        /// <summary>
        /// Gets the metadata assigned for the folder.
        /// </summary>
        public async Task<IEnumerable<Property>> GetMetadataAsync()
        {
            // Makes one GET for the folder's properties. A null response or a null Value list
            // gives an empty result rather than null.
            var properties = new List<Property>();

            string uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}/properties", this.Properties.Id);
            HttpWebRequest request = Request.Get(new Uri(uri));
            ListPropertiesResponse response = await RequestHelper.GetResponseAsync<ListPropertiesResponse>(request, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request));
            if (response != null && response.Value != null)
            {
                foreach (var prop in response.Value)
                {
                    // Copies key, value and visibility into the library's own Property type.
                    var property = new Property(prop.Key)
                                       {
                                           Value = prop.Value,
                                           Visibility = prop.Visibility
                                       };
                    properties.Add(property);
                }
            }
            return properties;
        }

        /// <summary>
        /// Gets the permissions assign on the folder.
        /// </summary>
        public async Task<IEnumerable<Permission>> GetPermissionsAsync()
        {
            // Makes one GET for the folder's permission list. Null responses give an empty list.
            var permissions = new List<Permission>();

            string uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}/permissions", this.Properties.Id);
            HttpWebRequest request = Request.Get(new Uri(uri));
            ListPermissionsResponse response = await RequestHelper.GetResponseAsync<ListPermissionsResponse>(request, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request));
            if (response != null && response.Value != null)
            {
                foreach (var perm in response.Value)
                {
                    // The Drive display name is mapped to Name, and the permission id is passed to
                    // the constructor.
                    var permission = new Permission(perm.Id)
                    {
                        Name = perm.DisplayName,
                        EmailAddress = perm.EmailAddress,
                        Role = perm.Role,
                        Type = perm.Type
                    };
                    permissions.Add(permission);
                }
            }
            return permissions;
        }

        /// <summary>
        /// Batches permission changes the same way as SetMetadataAsync, with one multipart/mixed
        /// POST.
        /// </summary>
        public async Task SetPermissionsAsync(IEnumerable<Permission> addedPermissions, IEnumerable<Permission> updatedPermissions, IEnumerable<Permission> deletedPermissions)
        {
            // https://developers.google.com/drive/v2/reference/permissions/insert
            string uri = GoogleDriveStorage.ApiUri + "/batch";
            // The boundary must match between the header and the body, as in SetMetadataAsync.
            string boundary = Guid.NewGuid().ToString();
            HttpWebRequest request = Request.Post(new Uri(uri));
            request.ContentType = string.Format(CultureInfo.InvariantCulture, @"multipart/mixed; boundary={0}", boundary);

            // A permission without an Id is addressed at the permissions collection, with
            // notification emails turned off. One with an Id is addressed at that permission.
            // EmailAddress is sent in the JSON Value field.
            var content = File.BuildBatchRequest(boundary,
                                                 addedPermissions,
                                                 updatedPermissions,
                                                 deletedPermissions,
                                                 (p) => string.IsNullOrEmpty(p.Id) ?
                                                        string.Format("/drive/v2/files/{0}/permissions?sendNotificationEmails=false", this.Properties.Id) :
                                                        string.Format("/drive/v2/files/{0}/permissions/{1}", this.Properties.Id, p.Id),
                                                 (p) => JsonConvert.SerializeObject(new Json.Permission { Id = p.Id, Type = p.Type, Value = p.EmailAddress, Role = p.Role, DisplayName = p.Name }));

            (await RequestHelper.SendRequestAsync(request, content, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request))).Dispose(); // the answer is not read: its connection is freed
        }

        /// <summary>
        /// PATCHes the folder given as from, by its Id, with a Parents list holding one reference.
        /// </summary>
        public async Task<Folder> MoveFromAsync(Folder from, bool failIfExists = false)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            string uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}", from.Properties.Id);
            HttpWebRequest request = Request.Patch(new Uri(uri));
            string json = JsonConvert.SerializeObject(new Item
            {
                Parents = new List<ParentReference>
                {
                    new ParentReference
                    {
                        // The reference is this folder's Parent Id, or "root" when Parent is null.
                        Id = this.Parent == null ? "root" : this.Parent.Id
                    }
                }
            });
            var result = await RequestHelper.GetResponseAsync<Item>(request, json, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request));
            // The returned item is parsed under this.Parent, so the new path is this.Parent's name
            // plus the returned item name.
            return Parse(this.Account, this.Parent, result);
        }

        /// <summary>
        /// PATCHes only the Name field on this folder's Id. The result is parsed under the same
        /// Parent, so its path reflects the new name.
        /// </summary>
        public async Task<Folder> RenameAsync(string newName)
        {
            string uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}", this.Properties.Id);
            HttpWebRequest request = Request.Patch(new Uri(uri));
            string json = JsonConvert.SerializeObject(new Item { Name = newName });

            var result = await RequestHelper.GetResponseAsync<Item>(request, json, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request));

            return Parse(this.Account, this.Parent, result);

        }

        /// <summary>
        /// Creates the folder.
        /// </summary>
        /// <param name="failIfExists">If set to <c>true</c> an exception will be thrown if the folder already exists.</param>
        /// <exception cref="GoogleDriveStorageException">If the underlying request could not be performed.</exception>
        public async Task<Folder> CreateAsync(bool failIfExists = false)
        {
            // POSTs a new item that has the Drive folder MIME type. It uses the last path segment
            // as the name, and this Parent's Id, or "root", as the single parent.
            string uri = GoogleDriveStorage.BaseUri + "/files";
            HttpWebRequest request = Request.Post(new Uri(uri));
            string json = JsonConvert.SerializeObject(new CreateFolderRequest
            {
                Name = this.Name,
                MimeType = "application/vnd.google-apps.folder",
                Parents = new List<ParentReference>
                {
                    new ParentReference
                    {
                        Id = this.Parent == null ? "root" : this.Parent.Id
                    }
                }
            });
            try
            {
                var result = await RequestHelper.GetResponseAsync<Item>(request, json, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request));
                return Parse(this.Account, this.Parent, result);
            }
            catch (GoogleDriveStorageException ex)
            {
                // A 409 conflict returns null when failIfExists is false, so callers must accept a
                // null result. Any other error, or a 409 with failIfExists true, is rethrown.
                if (ex.HttpErrorCode == 409 && !failIfExists)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Restores the folder from trash by POSTing to untrash on its Id.
        /// </summary>
        public async Task UndeleteAsync()
        {
            // https://developers.google.com/drive/v2/reference/files/untrash
            string uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}/untrash", this.Id);
            HttpWebRequest request = Request.Post(new Uri(uri));
            try
            {
                (await RequestHelper.SendRequestAsync(request, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request))).Dispose(); // the answer is not read: its connection is freed
            }
            catch (GoogleDriveStorageException ex)
            {
                // A 404 or 410 response is treated as done rather than as an error. Other failures
                // propagate.
                if (ex.HttpErrorCode == 404 || ex.HttpErrorCode == 410)
                {
                    // ignore item not found in trash exception
                    return;
                }
                throw;
            }
        }
        /// <summary>
        /// When allowUndo is true the folder is moved to trash with a POST; otherwise it is removed
        /// with a DELETE. Both use the folder's Id.
        /// </summary>
        public async Task DeleteAsync(bool allowUndo)
        {
            string uri;
            HttpWebRequest request;
            if (allowUndo)
            {
                // https://developers.google.com/drive/v2/reference/files/trash
                uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}/trash", this.Id);
                request = Request.Post(new Uri(uri));
            }
            else
            {
                // https://developers.google.com/drive/v2/reference/files/delete
                uri = GoogleDriveStorage.BaseUri + string.Format("/files/{0}", this.Id);
                request = Request.Delete(new Uri(uri));
            }

            try
            {
                (await RequestHelper.SendRequestAsync(request, async () => await GoogleDriveStorage.SignRequestAsync(this.Account, request))).Dispose(); // the answer is not read: its connection is freed
            }
            catch (GoogleDriveStorageException ex)
            {
                // Because these two codes are swallowed, repeating a delete on a missing or
                // already-trashed folder returns normally.
                if (ex.HttpErrorCode == 404 || ex.HttpErrorCode == 410)
                {
                    // ignore item not found exception (HTTP 404) or item already send to trash (HTTP 410)
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Indicates if this instance is equal to another.
        /// </summary>
        /// <param name="other">The other instance.</param> 
        public bool Equals(Folder other)
        {
            // Needs the same account and equal properties. FolderProperties compares by Id when
            // both sides have one, and otherwise by Name.
            return this.Account.Equals(other.Account) && this.Properties.Equals(other.Properties); 
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            Folder folder = obj as Folder;
            if (folder != null)
            {
                return Equals(folder);
            }
            return base.Equals(obj);
        }
         
        /// <inheritdoc />
        public override int GetHashCode()
        {
            // FolderProperties.GetHashCode returns 0, so this value depends only on the account.
            // That keeps Id-equal and Name-equal folders in the same bucket.
            return this.Account.GetHashCode() ^ this.Properties.GetHashCode();
        }

        /// <summary>
        /// Gets the name of the current folder.
        /// </summary>
        public override string ToString()
        {
            // Returns the last path segment, which is null for an empty path.
            return Name;
        }

        /// <summary>
        /// Populates a <c>SerializationInfo</c> instance with the data needed to serialize the current instance.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the ones read by the deserialization constructor. Parent is
            // serialized as a whole nested Folder.
            info.AddValue("Properties", this.Properties);
            info.AddValue("Parent", this.Parent);
            info.AddValue("Account", this.Account);
        }

        /// <summary>
        /// Lists the contents of the folder and any sub folders.
        /// </summary>
        public Task<IEnumerable<IGoogleDriveItem>> ListFilesHierarchyAsync()
        {
            // Creates a new GoogleDriveStorage for this account on each call and asks it to
            // include sub folders.
            return new GoogleDriveStorage(this.Account).ListFilesAsync(this, true);
        }

        /// <summary>
        /// Lists the contents of the folder.
        /// </summary>
        /// <param name="flattenHierarchy">Indicates if any sub folders should be included.</param>
        public Task<IEnumerable<IGoogleDriveItem>> ListFilesAsync(bool flattenHierarchy)
        {
            // Passes flattenHierarchy through unchanged to GoogleDriveStorage.ListFilesAsync with
            // this folder.
            return new GoogleDriveStorage(this.Account).ListFilesAsync(this, flattenHierarchy);
        }
         
    }
}
