/*
 * Represents a folder in a OneDrive drive as a reference made of an account, a FolderProperties
 * record and an optional Parent chain. The folder path lives in Properties.Name and ends in '/',
 * and Id is empty for references built locally. Each remote operation builds a REST address from
 * OneDriveStorage.GetEndpoint, signs the request through OneDriveStorage.SignRequestAsync in the
 * callback handed to Request, and turns the returned Item into a new Folder with Parse or
 * ParseRemote. Folders inside a folder shared from another drive are addressed through the nearest
 * ancestor marked IsRemote, found by GetRemoteParent, using its RemoteDriveId and RemoteId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.OneDrive.Helpers;
using TalraRo.CloudXplorer.OneDrive.Infrastructure.Json;
using Newtonsoft.Json;
namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Serialization writes Properties, Parent and Account, so the whole parent chain travels with
    /// a folder; Tag is not written and is lost on a round trip.
    /// </summary>
    [Serializable]
    public class Folder : IOneDriveItem, ISerializable, IEquatable<Folder>
    {
        /// <summary>
        /// Builds a folder with no Parent, which ends the chain that GetRemoteParent walks.
        /// </summary>
        internal Folder(IStorageAccount account, FolderProperties properties) : this(account, null, properties) { }

        internal Folder(IStorageAccount account, Folder parent, FolderProperties properties)
        {
            // Account and properties are required because every member reads them; a null parent
            // is allowed and marks the top of the chain.
            if (account == null)
                throw new ArgumentNullException("account");
            if (properties == null)
                throw new ArgumentNullException("properties");
            Properties = properties;
            Parent = parent;
            Account = account;
        }

        public object Tag { get; set; }

        public string Id
        {
            get { return Properties.Id; }
        }

        public string Name
        {
            // Takes the last non-empty path segment, so "Docs/Work/" gives "Work"; a name with no
            // segments, such as an empty root path, gives null.
            get { return Properties.Name.Split(new[] {'/'}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault(); }
        }

        public IStorageAccount Account { get; private set; }

        public FolderProperties Properties { get; private set; }

        public Folder Parent { get; private set; }

        public string Uri
        {
            // Trims slashes at both ends before joining, so "Docs/Work/" becomes the endpoint plus
            // "/Docs/Work".
            get { return OneDriveStorage.GetEndpoint(Account) + "/" + Properties.Name.Trim('/'); }
        }

        /// <summary>
        /// Reads back the three values under the same keys that GetObjectData writes.
        /// </summary>
        protected Folder(SerializationInfo info, StreamingContext context)
        {
            Properties = (FolderProperties) info.GetValue("Properties", typeof (FolderProperties));
            Parent = (Folder)info.GetValue("Parent", typeof(Folder));
            Account = (IStorageAccount)info.GetValue("Account", typeof(IStorageAccount));
        }

        /// <summary>
        /// Builds a folder from an item that links to a folder in another drive, and returns null
        /// unless the item carries a remote folder. The path is the parent path plus the item name
        /// and "/", so under "Docs/" an item "Shared" gives "Docs/Shared/". IsRemote is set only
        /// when the remote item has a non-empty Id.
        /// </summary>
        internal static Folder ParseRemote(IStorageAccount account, Folder parent, Item item)
        {
            if (item == null || item.RemoteItem == null || item.RemoteItem.Folder == null)
                return null;
            var parentRefPath = parent == null ? string.Empty : parent.Properties.Name;
            var folder = new Folder(account, parent, new FolderProperties(item.Id, parentRefPath + item.Name + "/")
            {
                Size = item.RemoteItem.Size,
                RemoteId = item.RemoteItem.Id,
                IsRemote = !string.IsNullOrEmpty(item.RemoteItem.Id)
            });
            // The drive id comes from the remote item's parent reference and stays unset when that
            // reference is absent.
            if (item.RemoteItem.ParentReference != null)
            {
                folder.Properties.RemoteDriveId = item.RemoteItem.ParentReference.DriveId;
            }
            return folder;
        }

        /// <summary>
        /// Builds a folder from a plain folder item and returns null for anything that is not a
        /// folder. RemoteDriveId is copied from the parent, so folders below a shared folder keep
        /// the drive id that GetRemoteParent-based addressing needs; Size is set afterwards through
        /// the Properties object initializer.
        /// </summary>
        internal static Folder Parse(IStorageAccount account, Folder parent, Item item)
        {
            if (item == null || item.Folder == null)
                return null;
            var parentRefPath = parent == null ? string.Empty : parent.Properties.Name;
            var folder = new Folder(account, parent,
                new FolderProperties(item.Id, parentRefPath + item.Name + "/")
                {
                    RemoteDriveId = parent == null ? null : parent.Properties.RemoteDriveId
                }) {Properties = {Size = item.Size}};
            return folder;
        }

        /// <summary>
        /// Creates a local reference without any request and with an empty Id. Trailing slashes on
        /// the name are trimmed and exactly one added, so "Work//" under "Docs/" gives
        /// "Docs/Work/"; the parent's RemoteDriveId is carried down.
        /// </summary>
        public Folder GetFolderReference(string name)
        {
            if (string.IsNullOrEmpty(name))
                throw new ArgumentNullException("name");
            return new Folder(Account, this, new FolderProperties(string.Empty, Properties.Name + name.TrimEnd('/') + "/")
            {
                RemoteDriveId = Properties.RemoteDriveId
            });
        }

        /// <summary>
        /// Only null is rejected here, so an empty name gives a file whose path equals this
        /// folder's path. The name is appended unchanged.
        /// </summary>
        public File GetFileReference(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            return new File(Account, this, new FileProperties(string.Empty, Properties.Name + name));
        }

        /// <summary>
        /// Fetches this folder's item and parses it; a given uri, such as the Location returned by
        /// CopyFromAsync, is used as is. Any exception is caught and turned into null, so a failed
        /// request and a non-folder result look the same to the caller.
        /// </summary>
        public async Task<Folder> CompleteOperationAsync(string uri)
        {
            try
            {
                if (string.IsNullOrEmpty(uri))
                {
                    var remoteFolder = GetRemoteParent();
                    if (remoteFolder != null)
                    {
                        // Inside a shared folder the item is addressed by name below its parent in
                        // the other drive: when Parent is the shared folder its RemoteId is used,
                        // otherwise Parent.Id.
                        uri = OneDriveStorage.GetEndpoint(Account) +
                              string.Format("/drives/{0}/items/{1}:/{2}", remoteFolder.Properties.RemoteDriveId,
                                  remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id, Name);
                    }
                    else
                    {
                        // Outside any shared folder the item is addressed by its path from the
                        // drive root without the trailing slash.
                        uri = OneDriveStorage.GetEndpoint(Account) + "/drive/root:/" + Properties.Name.TrimEnd('/');
                    }
                }

                var request = Request.Get(new System.Uri(uri));
                var fileItem = await request.GetResponseAsync<Item>(async () =>
                {
                    await OneDriveStorage.SignRequestAsync(Account, request);
                });
                return Parse(Account, Parent, fileItem);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies the folder from into this folder's name and location and returns the monitor
        /// address from the Location header when the service answers 202 Accepted; any other
        /// success status returns null.
        /// </summary>
        public async Task<string> CopyFromAsync(Folder from, bool failIfExists = false)
        {
            if(from == null)
                throw new ArgumentNullException("from");

            // With failIfExists an existing target raises a 409 Conflict error before any copy;
            // otherwise the target is deleted first and any error from that delete is swallowed.
            if (failIfExists)
            {
                var exists = await ExistsAsync();
                if (exists)
                {
                    throw new OneDriveStorageException() {HttpErrorCode = (int) HttpStatusCode.Conflict};
                }
            }
            else
            {
                try
                {
                    await DeleteAsync();
                }
                catch (Exception)
                {
                    // ignored if not exits
                }
            }
            var requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/items/{0}/action.copy", from.Id);
            var request = Request.Post(new System.Uri(requestUri));
            // Asks the service to run the copy asynchronously, which is why the result is a status
            // address instead of the new item.
            request.Headers["Prefer"] = "respond-async";
            var newItem = new CopyMoveRequest()
            {
                Name = Name
            };
            // A destination parent is only sent when this folder's Parent differs from the
            // source's; with the same parent the copy lands beside the source under the new name.
            // The static Equals handles null parents before calling the overridden Equals.
            if (!Equals(Parent, from.Parent))
            {
                var remoteFolder = GetRemoteParent();
                if (remoteFolder != null)
                {
                    newItem.Parent = new ItemReference()
                    {
                        DriveId = remoteFolder.Properties.RemoteDriveId,
                        Id = remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id
                    };
                }
                else
                {
                    var parentId = Parent == null ? null : Parent.Id;
                    newItem.Parent = new ItemReference() { Id = parentId };
                    // A parent with no Id, as for a folder at the top of the chain, is sent as the
                    // drive root path instead.
                    if (string.IsNullOrEmpty(parentId))
                    {
                        newItem.Parent.Path = "/drive/root";
                    }
                }
            }

            var requestJson = JsonConvert.SerializeObject(newItem);
            var response = await request.SendRequestAsync(requestJson, async () =>
            {
                await OneDriveStorage.SignRequestAsync(Account, request);
            });
            using (response)
            {
                if (response.StatusCode == HttpStatusCode.Accepted)
                {
                    return response.Headers.GetValues("Location").FirstOrDefault();
                }
            }
            return null;
        }

        /// <summary>
        /// Sends a HEAD request and returns true on success, false on 404 Not Found or 410 Gone,
        /// and rethrows any other service error.
        /// </summary>
        public async Task<bool> ExistsAsync()
        {
            string requestUri;
            var remoteFolder = GetRemoteParent();
            // A shared folder itself is its link in this drive, addressed as RenameAsync does.
            if (remoteFolder != null && !ReferenceEquals(remoteFolder, this))
            {
                requestUri = OneDriveStorage.GetEndpoint(Account) +
                             string.Format("/drives/{0}/items/{1}:/{2}", remoteFolder.Properties.RemoteDriveId,
                                 remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id, Name);
            }
            else
            {
                // Outside a shared folder, and for the shared folder itself, the path from the
                // drive root is used.
                requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/root:/{0}", Properties.Name.TrimEnd('/'));
            }
            
            var request = Request.Head(new System.Uri(requestUri));
            try
            {
                // The response is disposed at once; only whether the request succeeded matters.
                using (await request.SendRequestAsync(async () =>
                {
                    await OneDriveStorage.SignRequestAsync(Account, request);
                }))
                {
                }
                return true;
            }
            catch (OneDriveStorageException onEx)
            {
                if (onEx.HttpErrorCode == (int)HttpStatusCode.NotFound || onEx.HttpErrorCode == (int)HttpStatusCode.Gone)
                {
                    return false;
                }
                throw;
            }
        }

        /// <summary>
        /// Always asks for the flattened listing of every level below this folder, using a new
        /// OneDriveStorage for the account on each call.
        /// </summary>
        public Task<IEnumerable<IOneDriveItem>> ListFilesHierarchyAsync(HandleRef owner,
            CancellationToken token)
        {
            return new OneDriveStorage(Account).ListFilesAsync(owner, this, true, token);
        }

        public Task<IEnumerable<IOneDriveItem>> ListFilesAsync(HandleRef owner, bool flattenHierarchy, CancellationToken token)
        {
            return new OneDriveStorage(Account).ListFilesAsync(owner, this, flattenHierarchy, token);
        }

        /// <summary>
        /// Moves from by patching the source item with a new parent reference built the same way as
        /// in CopyFromAsync, but always sent. The conflict behaviour is "fail" or "replace"
        /// depending on failIfExists, and the moved item is parsed with this folder's Parent, so
        /// the result sits where this folder is.
        /// </summary>
        public async Task<Folder> MoveFromAsync(Folder from, bool failIfExists = false)
        {
            if (from == null)
                throw new ArgumentNullException("from");

            var requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/items/{0}", from.Id);
            var request = Request.Patch(new System.Uri(requestUri));

            var newItem = new CopyMoveRequest();
            var remoteFolder = GetRemoteParent();
            if (remoteFolder != null)
            {
                newItem.Parent = new ItemReference()
                {
                    DriveId = remoteFolder.Properties.RemoteDriveId,
                    Id = remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id
                };
            }
            else
            {
                var parentId = Parent == null ? null : Parent.Id;
                newItem.Parent = new ItemReference() { Id = parentId };
                if (string.IsNullOrEmpty(parentId))
                {
                    newItem.Parent.Path = "/drive/root";
                }
            }

            newItem.AdditionalData = new Dictionary<string, object>();
            newItem.AdditionalData["@name.conflictBehavior"] = failIfExists ? "fail" : "replace";
            var requestJson = JsonConvert.SerializeObject(newItem);
            var moved = await request.GetResponseAsync<Item>(requestJson, async () =>
            {
                await OneDriveStorage.SignRequestAsync(Account, request);
            });
            return Parse(Account, Parent, moved);
        }

        /// <summary>
        /// Addresses the folder by Id when it has one and by root path otherwise, then sends only
        /// the new name. A reply with a remote item is a link to a shared folder and is parsed with
        /// ParseRemote so IsRemote and the remote ids are kept.
        /// </summary>
        public async Task<Folder> RenameAsync(string newName)
        {
            if (string.IsNullOrEmpty(newName))
                throw new ArgumentNullException("newName");
            
            var requestUri = OneDriveStorage.GetEndpoint(Account) + (string.IsNullOrEmpty(Id) ? 
                string.Format("/drive/root:/{0}", Properties.Name.TrimEnd('/')) : 
                string.Format("/drive/items/{0}", Id));
            var request = Request.Patch(new System.Uri(requestUri));
            var data = new RenameRequest() { NewName = newName };
            var dataJson = JsonConvert.SerializeObject(data);
            var renamed = await request.GetResponseAsync<Item>(dataJson, async () =>
            {
                await OneDriveStorage.SignRequestAsync(Account, request);
            });
            if (renamed != null && renamed.RemoteItem != null)
            {
                return ParseRemote(Account, Parent, renamed);
            }
            return Parse(Account, Parent, renamed);
        }

        /// <summary>
        /// Chooses one of three addresses: by name under the parent inside a shared folder, by root
        /// path when Id is empty, or by Id. A 404 or 410 reply is treated as already deleted, so
        /// deleting a missing folder returns normally.
        /// </summary>
        public async Task DeleteAsync()
        {
            string requestUri;
            var remoteFolder = GetRemoteParent();
            // A shared folder itself is its link in this drive, addressed as RenameAsync does.
            if (remoteFolder != null && !ReferenceEquals(remoteFolder, this))
            {
                requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drives/{0}/items/{1}:/{2}", remoteFolder.Properties.RemoteDriveId,
                        remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id, Name);
            }
            else if (string.IsNullOrEmpty(Id))
            {
                requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/root:/{0}", Properties.Name.TrimEnd('/'));
            }
            else
            {
                requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/items/{0}", Id);
            }
            var request = Request.Delete(new System.Uri(requestUri));
            try
            {
                using (await request.SendRequestAsync(async () =>
                {
                    await OneDriveStorage.SignRequestAsync(Account, request);
                }))
                {
                }
            }
            catch (OneDriveStorageException onEx)
            {
                if (onEx.HttpErrorCode == (int) HttpStatusCode.NotFound ||
                    onEx.HttpErrorCode == (int) HttpStatusCode.Gone)
                {
                    return;
                }
                throw;
            }
        }

        /// <summary>
        /// Walks from this folder up through Parent and returns the nearest folder marked IsRemote,
        /// this folder included, or null if none is. For "Shared/A/B/" where only "Shared/" is
        /// remote, B and A both return the "Shared/" folder.
        /// </summary>
        public Folder GetRemoteParent()
        {
            var parents = new List<Folder>();
            Folder current = this;
            while (current != null)
            {
                parents.Add(current);
                current = current.Parent;
            }
            return parents.FirstOrDefault(x => x.Properties.IsRemote);
        }

        /// <summary>
        /// Creates this folder under its parent with conflict behaviour "fail"; a 409 reply then
        /// returns null unless failIfExists is set, in which case the error is rethrown. So null
        /// from this method means the folder already existed.
        /// </summary>
        public async Task<Folder> CreateAsync(bool failIfExists = false)
        {
            string requestUri;
            var remoteFolder = GetRemoteParent();
            if (remoteFolder != null)
            {
                // When the parent has an Id, the children collection is addressed directly in the
                // remote drive, using the shared folder's RemoteId when the parent is the shared
                // folder itself.
                if (!string.IsNullOrEmpty(Parent.Id))
                {
                    requestUri = OneDriveStorage.GetEndpoint(Account) +
                                 string.Format("/drives/{0}/items/{1}/children", remoteFolder.Properties.RemoteDriveId,
                                     remoteFolder.Equals(Parent) ? remoteFolder.Properties.RemoteId : Parent.Id);
                }
                else
                {
                    // A parent without Id is located by its path relative to the shared folder; an
                    // empty relative path means the parent is the shared folder, whose children
                    // are addressed by RemoteId.
                    var relPath = new FolderItem(Parent).GetRelativePath(new FolderItem(remoteFolder));
                    if (string.IsNullOrEmpty(relPath))
                    {
                        requestUri = OneDriveStorage.GetEndpoint(Account) +
                                     string.Format("/drives/{0}/items/{1}/children", remoteFolder.Properties.RemoteDriveId, remoteFolder.Properties.RemoteId);
                    }
                    else
                    {
                        requestUri = OneDriveStorage.GetEndpoint(Account) +
                                     string.Format("/drives/{0}/items/{1}:/{2}:/children", remoteFolder.Properties.RemoteDriveId, remoteFolder.Properties.RemoteId, relPath);
                    }
                }
            }
            else if (Parent == null) // Root folder
            {
                // With no parent and no shared ancestor the folder is created at the drive root.
                requestUri = OneDriveStorage.GetEndpoint(Account) + "/drive/root/children";
            }
            else
            {
                // Otherwise the parent is addressed by its path from the drive root.
                requestUri = OneDriveStorage.GetEndpoint(Account) + string.Format("/drive/root:/{0}:/children", Parent.Properties.Name.TrimEnd('/'));
            }

            var request = Request.Post(new System.Uri(requestUri));
            try
            {
                var folder = new CreateFolderRequest();
                folder.Name = Name;
                folder.Folder = new Json.Folder();
                folder.AdditionalData = new Dictionary<string, object>();
                folder.AdditionalData["@name.conflictBehavior"] = "fail";
                var folderJson = JsonConvert.SerializeObject(folder);
                var createdFolderItem = await request.GetResponseAsync<Item>(folderJson, async () =>
                {
                    await OneDriveStorage.SignRequestAsync(Account, request);
                });
                return Parse(Account, Parent, createdFolderItem);
            }
            catch (OneDriveStorageException onEx)
            {
                if (onEx.HttpErrorCode == 409 && !failIfExists)
                {
                    return null;
                }
                throw;
            }
        }

        /// <summary>
        /// Reads fresh properties by Id or, when Id is empty, by path, and returns a new Folder
        /// without changing this one; a shared-folder link is parsed with ParseRemote.
        /// </summary>
        public async Task<Folder> GetPropertiesAsync()
        {
            var requestUri = OneDriveStorage.GetEndpoint(Account);
            if (string.IsNullOrEmpty(Id))
            {
                requestUri += string.Format("/drive/root:/{0}", Properties.Name.TrimEnd('/'));
            }
            else
            {
                requestUri += string.Format("/drive/items/{0}", Id);
            }
            var request = Request.Get(new System.Uri(requestUri));
            var itemResponse = await request.GetResponseAsync<Item>(async () =>
            {
                await OneDriveStorage.SignRequestAsync(Account, request);
            });
            if (itemResponse != null && itemResponse.RemoteItem != null)
            {
                return ParseRemote(Account, Parent, itemResponse);
            }
            return Parse(Account, Parent, itemResponse);
        }

        #region IEquatable

        public bool Equals(Folder other)
        {
            // Folders are equal when they share the same account and equal properties, regardless
            // of Parent or Tag. Passing null returns false.
            return other != null && Account.Equals(other.Account) && Properties.Equals(other.Properties);
        }

        /// <summary>
        /// A non-Folder argument falls back to the base comparison, which is reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as Folder;
            if (item != null)
                return Equals(item);
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Combines the same two values that Equals compares, so equal folders get equal hash
            // codes.
            return Account.GetHashCode() ^ Properties.GetHashCode();
        }

        public override string ToString()
        {
            // Returns Name, which is null when the path has no segments.
            return Name;
        }

        #endregion

        /// <summary>
        /// The keys written here must match those read in the protected constructor.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Properties", Properties);
            info.AddValue("Parent", Parent);
            info.AddValue("Account", Account);
        }
    }
}
