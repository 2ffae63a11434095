/*
 * Implements the storage manager for Azure Blob accounts, exported through MEF with a new instance
 * for each import. It turns tree items (account, container, folder, mount item, mount point, blob)
 * into URIs and paths, builds child items without a service call, lists children asynchronously,
 * supplies and stores custom list columns, compares items for sorting, and decides which
 * drag-and-drop effects a target accepts. Most methods test the item's runtime type in a fixed
 * order and cast whatever is left to BlobItem, so an item of any other type fails with an
 * InvalidCastException. GetPath and GetAbsolutePath pass items from other account types to the
 * manager resolved for that type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureBlobs)]
    public partial class StorageManager : IStorageManager
    {
        public const string CFSTR_PREFERREDDROPEFFECT = "Preferred DropEffect";
        public const string CFSTR_DROPEFFECT = "#DropEffect";
        /// <summary>
        /// Clipboard format names; if the download-only format is present in dragged data,
        /// GetDragDropEffects refuses the drop.
        /// </summary>
        public const string CFSTR_DOWNLOADONLY = "#DownloadOnly";

        internal enum StorageOperationType
        {
            Copy,
            Move,
            Rename,
        }

        #region public methods

        /// <summary>
        /// Only blob items get a signature, built by the blob for the given expiration; every other
        /// item type yields null rather than an error.
        /// </summary>
        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var blobItem = item as BlobItem;
            if (blobItem != null)
            {
                return blobItem.Blob.GetSignature(expiration);
            }

            return null;
        }

        /// <summary>
        /// Container, folder, blob and mount URIs are unescaped for display, so an encoded space
        /// shows as a space; the account base URI is returned as is.
        /// </summary>
        public string GetUri(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            var accountItem = item as AccountItem;
            if (accountItem != null)
            {
                return accountItem.StorageAccount.AccountInfo.BaseUri.ToString();
            }

            var containerItem = item as ContainerItem;
            if (containerItem != null)
            {
                return Uri.UnescapeDataString(containerItem.Container.Uri);
            }

            var folderItem = item as FolderItem;
            if (folderItem != null)
            {
                return Uri.UnescapeDataString(folderItem.Folder.Uri);
            }

            // The mount check must come before the final BlobItem cast. The mount point's URI is
            // resolved recursively and the mount path is joined with one slash, so a mount path
            // "a/b/" under a mount point URI ".../m" gives ".../m/a/b".
            var mountItem = item as IMountItem;
            if (mountItem != null)
            {
                return string.Format(
                    "{0}/{1}",
                    GetUri(mountItem.GetMountPoint()),
                    Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/')));
            }

            // Any item not matched above is assumed to be a blob; another type throws
            // InvalidCastException here.
            var blobItem = (BlobItem)item;
            return Uri.UnescapeDataString(blobItem.Blob.Uri);
        }

        /// <summary>
        /// Returns the path inside the container rather than a full path: the container name for
        /// containers, and the folder prefix without its trailing slash, e.g. "docs/reports/" gives
        /// "docs/reports".
        /// </summary>
        public string GetPath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            // Development storage is handled here like a blob account; items of every other
            // account type go to the manager registered for their type.
            if (item.StorageAccount.Type != StorageAccountType.AzureBlobs &&
                item.StorageAccount.Type != StorageAccountType.AzureDevStorage)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetPath(item);
            }

            if (item is AccountItem)
            {
                return Properties.Resources.Root;
            }

            var containerItem = item as ContainerItem;
            if (containerItem != null)
            {
                return containerItem.Name;
            }

            var folderItem = item as FolderItem;
            if (folderItem != null)
            {
                return folderItem.Folder.Prefix.TrimEnd('/');
            }

            var mountItem = item as IMountItem;
            if (mountItem != null)
            {
                return mountItem.MountInfo.Path.TrimEnd('/');
            }

            var blobItem = (BlobItem)item;
            return blobItem.Blob.Path;
        }

        /// <summary>
        /// With a null parent, blob paths are relative to the blob's own parent, while a mount blob
        /// returns just its mount name.
        /// </summary>
        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            var blobItem = item as BlobItem;
            if (blobItem != null)
            {
                return blobItem.GetRelativePath(parent ?? item.GetParent());
            }

            var mountBlobItem = (MountBlobItem)item;
            if (parent == null)
            {
                return mountBlobItem.MountInfo.Name;
            }

            return mountBlobItem.GetRelativePath(parent);
        }

        /// <summary>
        /// Only FolderItem is supported; any other folder implementation gets null.
        /// </summary>
        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            var folderItem = item as FolderItem;
            if (folderItem != null)
            {
                return folderItem.GetRelativePath(parent ?? item.GetParent());
            }

            return null;
        }

        /// <summary>
        /// Like GetPath, but folder and blob paths are prefixed with the container name, e.g.
        /// container "images" and blob path "a/b.png" give "images/a/b.png". Mount item paths are
        /// returned without a container name.
        /// </summary>
        public string GetAbsolutePath(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.StorageAccount.Type != StorageAccountType.AzureBlobs &&
                item.StorageAccount.Type != StorageAccountType.AzureDevStorage)
            {
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetAbsolutePath(item);
            }

            if (item is AccountItem)
            {
                return Properties.Resources.Root;
            }

            if (item is ContainerItem)
            {
                return ((ContainerItem)item).Name;
            }

            var folderItem = item as FolderItem;
            if (folderItem != null)
            {
                var folder = folderItem.Folder;
                return string.Format("{0}/{1}", folder.Container.Name, folder.Prefix.TrimEnd('/'));
            }

            var mountItem = item as IMountItem;
            if (mountItem != null)
            {
                return mountItem.MountInfo.Path.TrimEnd('/');
            }

            var blobItem = (BlobItem)item;
            var blob = blobItem.Blob;
            return string.Format("{0}/{1}", blob.Container.Name, blob.Path);
        }

        public ColumnHeader[] GetCustomColumns()
        {
            return CustomColumns;
        }

        /// <summary>
        /// The account has no container and a container is its own container; for folders and blobs
        /// a new ContainerItem wrapping the owning container is built on each call.
        /// </summary>
        public ICloudItem GetContainer(ICloudItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item is ICloudAccountItem)
            {
                return null;
            }

            if (item is ICloudContainerItem)
            {
                return item;
            }

            if (item is ICloudFolderItem)
            {
                return new ContainerItem(((FolderItem)item).Folder.Container);
            }

            return new ContainerItem(((BlobItem)item).Blob.Container);
        }

        /// <summary>
        /// Builds the child item locally without checking that it exists in storage. Folder
        /// prefixes always end in exactly one slash because all trailing slashes of the name are
        /// trimmed first: name "docs//" under a container gives "docs/", and name "img" under
        /// folder "docs/" gives "docs/img/". Blob parents yield null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("item");
            }

            if (parent is ICloudAccountItem)
            {
                var account = ((AccountItem)parent).StorageAccount;
                return new ContainerItem(new Container(account, new ContainerProperties(name)));
            }
            
            if (parent is ICloudContainerItem)
            {
                return new FolderItem(new Folder(((ContainerItem)parent).Container, name.TrimEnd('/') + "/"));
            }
            
            if (parent is ICloudFolderItem)
            {
                var folderItem = ((FolderItem)parent).Folder;
                return new FolderItem(new Folder(folderItem.Container, folderItem, folderItem.Prefix + name.TrimEnd('/') + "/"));
            }
            
            return null;
        }

        /// <summary>
        /// Mount items and mount points list through their mount point, an account lists
        /// containers, and containers and folders list blobs filtered by the behavior flags. The
        /// filters and the final projection are lazy LINQ, so mount point checks run each time the
        /// caller enumerates the result.
        /// </summary>
        public async Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item,
            ListBehavior behavior, CancellationToken token)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item is IMountItem)
            {
                // A mount item lists the mount point's contents under the item's own prefix; a
                // mount point itself lists from its root (null prefix).
                return await ((IMountItem)item).GetMountPoint().ListAsync(
                    ((IMountItem)item).MountInfo.Prefix, 
                    behavior, 
                    token);
            }

            if (item is MountPoint)
            {
                return await ((MountPoint)item).ListAsync(
                    null, behavior, token);
            }

            if (item is ICloudAccountItem)
            {
                try
                {
                    // A shared access signature scoped to one container cannot list containers, so
                    // the single container is taken from the URI path: a path of "/photos" gives
                    // one container named "photos".
                    if (item.StorageAccount.AccountInfo is StorageAccountInfo &&
                        ((StorageAccountInfo)item.StorageAccount.AccountInfo).IsSharedAccess &&
                        !((StorageAccountInfo)item.StorageAccount.AccountInfo).IsAccountSas)
                    {
                        try
                        {
                            var uri = new Uri(((StorageAccountInfo)item.StorageAccount.AccountInfo).SharedAccessUri);
                            return new[]
                                   {
                                       new ContainerItem(new Container(item.StorageAccount,
                                                        new ContainerProperties(uri.AbsolutePath.Trim('/'))))
                                   };
                        }
                        catch (UriFormatException)
                        {
                            // A malformed shared access URI shows an empty account rather than an
                            // error.
                            return Enumerable.Empty<ContainerItem>();
                        }
                    }

                    var containers = await new BlobStorage(item.StorageAccount).ListContainersAsync(null, false);
                    return containers.Select(x => new ContainerItem(x));

                }
                catch (StorageException ex)
                {
                    Log.Exception(ex);

                    // Every storage failure is logged. Only a 400 response from development
                    // storage is retried once, with the second listing argument set to true;
                    // anything else is rethrown.
                    if (ex.RequestInformation.HttpStatusCode == 400 && item.StorageAccount.Type == StorageAccountType.AzureDevStorage)
                    {
                        var containers = await new BlobStorage(item.StorageAccount).ListContainersAsync(null, true);
                        return containers.Select(x => new ContainerItem(x));
                    }

                    throw;
                }
            }

            var flattenHierarchy = behavior.HasFlag(ListBehavior.FlattenHierarchy);
            var skipPlaceHolder = behavior.HasFlag(ListBehavior.SkipPlaceholders);

            // Container permissions are queried before listing, and only when the caller asked for
            // them.
            if (item is ICloudContainerItem && 
                behavior.HasFlag(ListBehavior.IncludePermissions))
            {
                ContainerPolicyManager.QueryPolicies(((ContainerItem)(ICloudContainerItem)item).Container);
            }

            // Any item reaching here that is not a container is cast to FolderItem, so other types
            // throw.
            var blobItems = item is ICloudContainerItem ?
                await ((ContainerItem)(ICloudContainerItem)item).Container.ListBlobsAsync(
                    null,
                    null,
                    skipPlaceHolder,
                    flattenHierarchy,
                    ListInclude.None) :
                await ((FolderItem)(ICloudFolderItem)item).Folder.ListBlobsAsync(
                    skipPlaceHolder,
                    flattenHierarchy,
                    ListInclude.None);
            
            // With Folders but not Files, only folders remain, plus blobs that are mount points
            // when MountPoints is also set. With Files but not Folders, only blobs remain. With
            // both flags or neither, nothing is filtered.
            if (behavior.HasFlag(ListBehavior.Folders))
            {
                if (!behavior.HasFlag(ListBehavior.Files))
                {
                    blobItems = blobItems.Where(x =>
                        {
                            if (x is Folder)
                            {
                                return true;
                            }

                            if (behavior.HasFlag(ListBehavior.MountPoints))
                            {
                                if (x is Blob && MountPointManager.IsMountPoint(new BlobItem((Blob)x)))
                                {
                                    return true;  
                                }
                            }

                            return false;
                        });
                }
            }
            else if (behavior.HasFlag(ListBehavior.Files))
            {
                blobItems = blobItems.OfType<Blob>();
            }

            // A blob recognized as a mount point is replaced by the created mount point; if
            // creation returns null, it stays a plain BlobItem.
            return blobItems.Select(x =>
                {
                    if (x is Folder)
                    {
                        return (ICloudItem)new FolderItem((Folder)x);
                    }

                    var blobItem = new BlobItem((Blob)x);
                    if (MountPointManager.IsMountPoint(blobItem))
                    {
                        var mountPoint = MountPointManager.CreateMountPoint(blobItem);
                        if (mountPoint != null)
                        {
                            return mountPoint;
                        }
                    }

                    return blobItem;
                });
        }

        /// <summary>
        /// Column 0 shows the blob type and column 1 the content type; other columns and non-blob
        /// items give null. Unrecognized blob types display as block blobs through the default
        /// case.
        /// </summary>
        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            var blobItem = item as BlobItem;
            if (blobItem != null)
            {
                switch (columnIndex)
                {
                    case 0:
                        switch (blobItem.Blob.Properties.BlobType)
                        {
                            case BlobType.AppendBlob:
                                return Properties.Resources.BlobTypeAppend;
                            case BlobType.PageBlob:
                                return Properties.Resources.BlobTypePage;
                            case BlobType.BlockBlob:
                            default:
                                return Properties.Resources.BlobTypeBlock;
                        }
                    case 1:
                        return blobItem.Blob.Properties.ContentType;
                }
            }

            return null;
        }

        /// <summary>
        /// Widths are stored only under the AzureBlobs key, replacing any earlier entry, in the
        /// order of CustomColumns.
        /// </summary>
        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            state[StorageAccountType.AzureBlobs] = CustomColumns.Select(x => x.Width).ToList();
        }

        /// <summary>
        /// Saved widths are applied by position up to the shorter of the two lists: three saved
        /// widths and two columns set the first two. A missing or null entry leaves the widths
        /// unchanged.
        /// </summary>
        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
            List<int> widths;
            if (state.TryGetValue(StorageAccountType.AzureBlobs, out widths) && widths != null)
            {
                for (var i = 0; i < widths.Count; i++)
                {
                    if (CustomColumns.Length <= i)
                    {
                        break;
                    }

                    CustomColumns[i].Width = widths[i];
                }
            }
        }

        /// <summary>
        /// Names of accounts, containers and folder pairs compare case-insensitively, and
        /// descending order swaps the arguments. Blobs sort before folders when ascending and after
        /// them when descending. Items involving a mount compare as equal. Two blobs compare by
        /// blob type or content type, depending on the sort column.
        /// </summary>
        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            if (y == null)
            {
                throw new ArgumentNullException("y");
            }

            // When x is an account or container, y's type is not checked; the comparison is by
            // name only.
            if (x is ICloudAccountItem || x is ICloudContainerItem ||
                (x is ICloudFolderItem && y is ICloudFolderItem))
            {
                if (!sortDescending)
                {
                    return BlobHelper.CompareNamesIgnoreCase(x.Name, y.Name, sortAlphabetically);
                }

                return BlobHelper.CompareNamesIgnoreCase(y.Name, x.Name, sortAlphabetically);
            }

            if (x is ICloudBlobItem && y is ICloudFolderItem)
            {
                if (!sortDescending)
                {
                    return -1;
                }

                return 1;
            }

            if (x is ICloudFolderItem && y is ICloudBlobItem)
            {
                if (!sortDescending)
                {
                    return 1;
                }

                return -1;
            }

            if (x is IMountItem || y is IMountItem)
            {
                return 0;
            }

            // Only blobs reach here: both casts throw if either side is some other item type.
            var blobPropertiesX = ((BlobItem)x).Blob.Properties;
            var blobPropertiesY = ((BlobItem)y).Blob.Properties;
            switch (sortIndex)
            {
                case 0:
                    if (sortDescending)
                    {
                        // Blob types compare by their numeric enum value, not by their display
                        // labels.
                        return ((int)blobPropertiesY.BlobType).CompareTo((int)blobPropertiesX.BlobType);
                    }

                    return ((int)blobPropertiesX.BlobType).CompareTo((int)blobPropertiesY.BlobType);
                case 1:
                    if (sortDescending)
                    {
                        return string.Compare(blobPropertiesY.ContentType, blobPropertiesX.ContentType, StringComparison.CurrentCultureIgnoreCase);
                    }

                    return string.Compare(blobPropertiesX.ContentType, blobPropertiesY.ContentType, StringComparison.CurrentCultureIgnoreCase);
            }

            // Sort columns other than 0 and 1 leave blob order as equal.
            return 0;
        }

        /// <summary>
        /// Rejects the drop on the first failing condition: no target or an account target, a
        /// read-only account or mount, a secondary endpoint, download-only data, or an unsupported
        /// data format. Otherwise it returns the Move or Copy effect chosen by the key state,
        /// masked by the effects the source allows.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            if (target == null || target is AccountItem)
            {
                return DragDropEffects.None;
            }

            if (target.StorageAccount.IsReadOnly)
            {
                return DragDropEffects.None;
            }

            if (target is IMountPoint && ((IMountPoint)target).IsReadOnly)
            {
                return DragDropEffects.None;
            }

            if (target is IMountItem && ((IMountItem)target).GetMountPoint().IsReadOnly)
            {
                return DragDropEffects.None;
            }

            // A target account set to use its secondary endpoint accepts no drops.
            if (target.StorageAccount.AccountInfo is StorageAccountInfo &&
                ((StorageAccountInfo)target.StorageAccount.AccountInfo).UseSecondaryEndpoint)
            {
                return DragDropEffects.None;
            }

            if (data.GetDataPresent(CFSTR_DOWNLOADONLY))
            {
                return DragDropEffects.None;
            }

            // Cloud items dragged within the application. Each check uses the first item's account
            // as the account of the whole selection.
            if (data.GetDataPresent(typeof(ICloudItem[])))
            {
                var dataItems = data.GetData(typeof(ICloudItem[])) as ICloudItem[];
                if (dataItems != null && dataItems.Length > 0)
                {
                    // Across account types, the source manager must support signatures, and
                    // containers or mount items cannot be dropped at all.
                    if (target.StorageAccount.Type != dataItems[0].StorageAccount.Type)
                    {
                        if (!IoC.Resolve<IStorageManager>(dataItems[0].StorageAccount.Type)
                            .SupportsSignatures() ||
                            dataItems.Any(x => x is ICloudContainerItem || x is IMountItem))
                        {
                            return DragDropEffects.None;
                        }
                    }
                    else if (target.StorageAccount.Equals(dataItems[0].StorageAccount))
                    {
                        // don't move/copy to same directory
                        if (target.Equals(dataItems[0].GetParent()))
                        {
                            // Dropping back onto the first item's own parent is allowed only when
                            // every dragged item is a blob.
                            if (dataItems.Any(x => !(x is ICloudBlobItem)))
                            {
                                return DragDropEffects.None;
                            }
                        }
                        
                        // don't move/copy onto itself or any of its parents
                        var parents = new List<ICloudItem> { target };
                        // Collects the target and all its ancestors, so a container or folder
                        // cannot be dropped into itself or below itself.
                        for (var parent = target.GetParent(); parent != null; parent = parent.GetParent())
                        {
                            parents.Add(parent);
                        }

                        foreach (var dataItem in dataItems)
                        {
                            // Items that do not derive from StorageItemBase are refused, even from
                            // the same account.
                            if (!(dataItem is StorageItemBase))
                            {
                                return DragDropEffects.None;
                            }

                            if (!(dataItem is ICloudBlobItem) && parents.Contains(dataItem))
                            {
                                return DragDropEffects.None;
                            }
                        }
                    }
                }
                else
                {
                    // An empty or unreadable item array refuses the drop.
                    return DragDropEffects.None;
                }
            }
            else if (data.GetDataPresent(DataFormats.FileDrop))
            {
            }
            else if (data.GetDataPresent("FileGroupDescriptorW"))
            {
                // Virtual files described by FileGroupDescriptorW are accepted only when the data
                // object supports asynchronous transfer.
                if (!DragDropHelper.IsAsync(data))
                {
                    return DragDropEffects.None;
                }
            }
            else
            {
                return DragDropEffects.None;
            }

            // Bit 4 of the key state is the Shift key: with Shift held the result is Move,
            // otherwise Copy. Masking with allowedEffects gives None if that effect is not
            // allowed, e.g. Shift held with only Copy allowed.
            return allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy);
        }

        #endregion
    }
}
