/*
 * Keeps the user's favorites as wrappers around real containers and folders, saves them to an XML
 * file under the roaming application data folder, and serves as the storage manager for the
 * favorites pseudo-account. Adding, removing or renaming changes the in-memory list under
 * syncRoot, raises FavoritesChanged and starts a background Save. Save writes a snapshot of the
 * list under saveLock. Load reads the file back and appends its items. Initialize must run before
 * selecting a favorite redirects to its target. Most storage operations are refused or do nothing,
 * and the ones that touch an entry are forwarded to the storage manager of the wrapped item's
 * account type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using Appccelerate.EventBroker;
using Appccelerate.EventBroker.Handlers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Favorites;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Favorites.Properties;
using TalraRo.Licensing.Helpers;

namespace TalraRo.CloudXplorer.Favorites
{
    /// <summary>
    /// MEF shares one instance per container, so the same object serves both contracts and both
    /// sides see one Favorites list. The AccountType metadata lets lookups by
    /// StorageAccountType.Favorites pick this class.
    /// </summary>
    [Export(typeof(IStorageManager))]
    [Export(typeof(IFavoritesManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    [ExportMetadata("AccountType", StorageAccountType.Favorites)]
    public class FavoritesStorageManager : IStorageManager, IFavoritesManager
    {
        #region fields

        /// <summary>
        /// The path is relative to the roaming application data folder. Load and Save combine it
        /// the same way, so both reach the same file.
        /// </summary>
        private const string PersistFavoritesFileName = @"TalraRo Software\CloudXplorer\favorites.xml";

        /// <summary>
        /// Guards changes to the favorites list and the copy taken for saving.
        /// </summary>
        private readonly object syncRoot = new object();

        /// <summary>
        /// Lets only one save write the file at a time.
        /// </summary>
        private readonly object saveLock = new object();

        #endregion fields

        #region constructor

        public FavoritesStorageManager()
        {
            // The list starts empty. Load and the add and remove methods change it in place, so
            // the reference returned by Favorites never changes.
            this.Favorites = new List<ICloudItem>();
        }

        #endregion constructor

        #region IStorageManager implementation

        public void Initialize()
        {
            // Registering activates the event subscription below. Until this runs, selecting a
            // favorite is not redirected to its target.
            IoC.Resolve<Common.Events.IEventBroker>()
                .Register(this);
        }

        /// <summary>
        /// OnUserInterfaceAsync queues the handler onto the user interface thread instead of
        /// running it inside the publisher's call.
        /// </summary>
        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnUserInterfaceAsync))]
        public void HierarchySelectedItemChanged(object sender, EventArgs e)
        {
            var item = IoC.Resolve<IHierarchyManager>().SelectedItem;
            // When a favorite wrapper becomes selected, the selection is replaced by the item it
            // wraps, the same step FavAggregatingItemBase.Redirect takes.
            if (item is FavAggregatingItemBase)
            {
                IoC.Resolve<IHierarchyManager>().SelectedItem = ((FavAggregatingItemBase)item).Item;
            }
        }

        /// <summary>
        /// Maps a real item to the wrapper that stands for it. It returns null for mount items and
        /// for anything that is neither a container nor a folder. Containers are tested first, so
        /// an item that is both becomes a FavContainerItem. The wrapper copies the item's current
        /// name. Contains and Remove match a fresh wrapper against stored ones by equality, not by
        /// reference.
        /// </summary>
        private static ICloudItem CreateFavItem(ICloudItem item)
        {
            if (item is IMountItem)
            {
                return null;
            }

            if (item is ICloudContainerItem || item is ICloudFolderItem)
            {
                return item is ICloudContainerItem ?
                    (ICloudItem)new FavContainerItem(item) { Name = item.Name } :
                    new FavDirectoryItem(item) { Name = item.Name };
            }

            return null;
        }

        #endregion IStorageManager implementation

        #region IFavoritesManager implementation

        public IList<ICloudItem> Favorites { get; private set; }

        public void Load()
        {
            // Without a valid license nothing is loaded and no event is raised.
            if (!LicenseHelper.HasValidLicense())
            {
                return;
            }

            // Any failure, including FileNotFoundException when no favorites file exists yet, is
            // only logged.
            try
            {
                // FileShare.ReadWrite lets a concurrent Save, which opens the file for writing,
                // proceed while it is being read.
                using (var fs = new FileStream(Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFavoritesFileName),
                        FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var doc = new XmlDocument();
                    doc.Load(fs);

                    // The XPath finds the Favorites root element that Save writes. The persistence
                    // manager for the favorites account type turns it back into items.
                    var items = IoC.Resolve<IPersistenceManager>(StorageAccountType.Favorites)
                        .UnPersist(doc.SelectSingleNode("//Favorites"));

                    lock (this.syncRoot)
                    {
                        // Entries are appended to whatever the list already holds; it is not
                        // cleared first.
                        foreach (var item in items)
                        {
                            this.Favorites.Add(item);
                        }
                    }

                    // Raised after the lock is released, so handlers run without holding syncRoot.
                    this.OnFavoritesChanged(EventArgs.Empty);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Called on a pool thread after each change; it writes a copy of Favorites taken under
        /// the list lock, one save at a time. Failures are only logged.
        /// </summary>
        public void Save()
        {
            // The lock covers the whole try, so overlapping background saves write the file one
            // after another. Each snapshot is taken after this lock is acquired, so the last save
            // to run writes the newest list.
            lock (this.saveLock)
            try
            {
                List<ICloudItem> snapshot;
                lock (this.syncRoot)
                {
                    // Copying lets the file be written without holding syncRoot, so adds and
                    // removes are not blocked by disk I/O.
                    snapshot = this.Favorites.ToList();
                }

                var location = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistFavoritesFileName);
                // Creates the application folder on the first save and does nothing when it
                // already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(location));

                // FileMode.Create truncates an existing file, so the whole list is rewritten each
                // time.
                using (var fs = new FileStream(location, FileMode.Create, FileAccess.Write, FileShare.Read))
                using (var wr = XmlWriter.Create(fs))
                {
                    wr.WriteStartElement("Favorites");
                    // The snapshot is written inside the root element that Load later finds by
                    // name.
                    IoC.Resolve<IPersistenceManager>(StorageAccountType.Favorites)
                        .Persist(wr, snapshot);

                    wr.WriteEndElement();
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        /// <summary>
        /// Returns true when a matching wrapper is stored. It also returns true when the item
        /// cannot be a favorite at all, because CreateFavItem returned null, so a mount item counts
        /// as contained.
        /// </summary>
        public bool Contains(ICloudItem item)
        {
            var fav = CreateFavItem(item);
            return fav == null || this.Favorites.Contains(fav);
        }

        /// <summary>
        /// Duplicates are skipped: if an equal wrapper is already listed, nothing is added, raised
        /// or saved.
        /// </summary>
        public void AddFavorite(ICloudItem item)
        {
            var fav = CreateFavItem(item);
            if (!this.Favorites.Contains(fav))
            {
                lock (this.syncRoot)
                {
                    this.Favorites.Add(fav);
                }

                // The event fires first. The save then runs on a pool thread, so the caller does
                // not wait for disk I/O.
                this.OnFavoritesChanged(EventArgs.Empty);
                Task.Run(() => this.Save());
            }
        }

        public void RemoveFavorite(ICloudItem item)
        {
            var fav = CreateFavItem(item);
            bool removed;
            lock (this.syncRoot)
            {
                // List.Remove drops only the first matching wrapper and reports whether one was
                // found, which decides whether to save and notify.
                removed = this.Favorites.Remove(fav);
            }

            if (removed)
            {
                Task.Run(() => this.Save());
                this.OnFavoritesChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Removes all given items in one pass under a single lock, then saves and notifies at most
        /// once. For example, removing [a, b] where only b is a favorite sets found on b, so one
        /// Save is queued and one FavoritesChanged is raised. If neither is listed, nothing
        /// happens.
        /// </summary>
        public void RemoveFavorites(ICloudItem[] items)
        {
            var found = false;
            lock (this.syncRoot)
            {
                foreach (var item in items)
                {
                    var fav = CreateFavItem(item);
                    if (this.Favorites.Remove(fav))
                    {
                        found = true;
                    }
                }
            }

            if (found)
            {
                Task.Run(() => this.Save());
                this.OnFavoritesChanged(EventArgs.Empty);
            }
        }

        public event EventHandler FavoritesChanged;

        protected void OnFavoritesChanged(EventArgs e)
        {
            // Copying to a local keeps the null check and the call on the same delegate even if a
            // handler unsubscribes in between.
            var handler = this.FavoritesChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #endregion IFavoritesManager implementation

        #region IStorageManager implementation

        /// <summary>
        /// The favorites view offers no copy, move, delete, folder or container creation,
        /// signatures, paste or cut.
        /// </summary>
        public bool CanCopy(ICloudItem item)
        {
            return false;
        }

        public bool CanMove(ICloudItem item)
        {
            return false;
        }

        public bool CanDelete(ICloudItem item)
        {
            return false;
        }

        public bool CanRename(ICloudItem item)
        {
            // Allows renaming anything except the favorites root. RenameAsync acts only on
            // container and directory favorites.
            return !(item is FavAccountItem);
        }

        public bool CanShowProperties(ICloudItem item)
        {
            if (item is FavAccountItem)
            {
                return false;
            }

            // Only wrappers can show properties, and only when the storage manager of the wrapped
            // item's account type allows it for that item.
            return item is FavAggregatingItemBase &&
                IoC.Resolve<IStorageManager>(((FavAggregatingItemBase)item).Item.StorageAccount.Type).CanShowProperties(((FavAggregatingItemBase)item).Item);
        }

        public bool CanCreateNewContainer(ICloudItem item)
        {
            return false;
        }

        public bool CanCreateNewFolder(ICloudItem item)
        {
            return false;
        }

        public bool SupportsSignatures()
        {
            return false;
        }

        public bool SupportsContainers()
        {
            return true;
        }

        public bool SupportsPaste(ICloudItem item)
        {
            return false;
        }

        public bool SupportsCopy(ICloudItem item)
        {
            return false;
        }

        public bool SupportsCut(ICloudItem item)
        {
            return false;
        }

        public string GetSignature(ICloudItem item, DateTime? expiration, object state)
        {
            return null;
        }

        public string GetUri(ICloudItem item)
        {
            // The URI comes from the wrapped item's own storage manager. The root and any other
            // item have none.
            var fav = item as FavAggregatingItemBase;
            if (fav != null && fav.Item != null)
            {
                return IoC.Resolve<IStorageManager>(fav.Item.StorageAccount.Type).GetUri(fav.Item);
            }

            return null;
        }

        public string GetPath(ICloudItem item)
        {
            // The root is shown under the localized Favorites name, while an entry reports the
            // real path of the item it wraps.
            if (item is FavAccountItem)
            {
                return Resources.Favorites;
            }

            var fav = item as FavAggregatingItemBase;
            return IoC.Resolve<IStorageManager>(fav.Item.StorageAccount.Type).GetPath(fav.Item);
        }

        public string GetRelativePath(ICloudBlobItem item, ICloudItem parent)
        {
            return null;
        }

        public string GetRelativePath(ICloudFolderItem item, ICloudItem parent)
        {
            return null;
        }

        public string GetAbsolutePath(ICloudItem item)
        {
            // Uses the same routing as GetPath, but returns the wrapped item's absolute path.
            if (item is FavAccountItem)
            {
                return Resources.Favorites;
            }

            var fav = item as FavAggregatingItemBase;
            return IoC.Resolve<IStorageManager>(fav.Item.StorageAccount.Type).GetAbsolutePath(fav.Item);
        }

        public Task CopyAsync(HandleRef owner, ICloudItem[] items, ICloudItem target)
        {
            // Task.WhenAll with no tasks returns an already completed task, so awaiting these
            // unsupported operations finishes at once.
            return Task.WhenAll();
        }

        public Task SilentDeleteAsync(ICloudItem[] items, bool allowUndo)
        {
            return Task.WhenAll();
        }

        public Task DeleteAsync(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
            return Task.WhenAll();
        }

        public void Delete(HandleRef owner, ICloudItem[] items, bool allowUndo, bool includeHidden)
        {
        }

        /// <summary>
        /// Only the wrapper's display name changes; the wrapped cloud item keeps its own name. The
        /// save is awaited before FavoritesChanged is raised, so listeners hear of the rename after
        /// the save attempt has finished. Other item types return false with no save and no event.
        /// </summary>
        public async Task<bool> RenameAsync(HandleRef owner, ICloudItem item, string newName)
        {
            if (item is FavContainerItem)
            {
                ((FavContainerItem)item).Name = newName;
            }
            else if (item is FavDirectoryItem)
            {
                ((FavDirectoryItem)item).Name = newName;
            }
            else
            {
                return false;
            }

            await Task.Run(() => this.Save());
            this.OnFavoritesChanged(EventArgs.Empty);
            return true;
        }

        public Task UploadBlobAsync(HandleRef owner, string item, ICloudBlobItem targetBlob, UploadBehavior behavior, object state)
        {
            return Task.WhenAll();
        }

        public Task UploadAsync(HandleRef owner, string[] items, ICloudItem target, UploadBehavior behavior, object state)
        {
            return Task.WhenAll();
        }

        public Task DownloadBlobAsync(ICloudBlobItem item, Stream stream, Func<bool> callback)
        {
            return Task.WhenAll();
        }

        public Task<bool> DownloadAsync(HandleRef owner, ICloudItem[] items, string target, DownloadBehavior behavior, object state)
        {
            // Downloads are declined by returning false.
            return Task.FromResult(false);
        }

        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if (items == null || items.Length == 0)
            {
                return;
            }

            // All the same type, hopefully
            if (items.All(x => x is FavAggregatingItemBase))
            {
                // Every selected wrapper is replaced by its wrapped item, and all of them go to
                // the storage manager of the first item's account type. If any selected item is
                // not a wrapper, nothing is shown.
                IoC.Resolve<IStorageManager>(((FavAggregatingItemBase)items[0]).Item.StorageAccount.Type)
                    .ShowProperties(owner, items.OfType<FavAggregatingItemBase>().Select(x => x.Item).ToArray());
            }
        }

        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            // Nothing can be dropped on the favorites root. For an entry, the wrapped item's
            // manager decides as if the target were that item.
            if (target is FavAccountItem)
            {
                return DragDropEffects.None;
            }

            var fav = target as FavAggregatingItemBase;
            if (fav != null)
            {
                return IoC.Resolve<IStorageManager>(fav.Item.StorageAccount.Type)
                    .GetDragDropEffects(data, allowedEffects, fav.Item, keyState);
            }

            return DragDropEffects.None;
        }

        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            return null;
        }

        public Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            // Drops on an entry go to the wrapped item's manager. Any other target completes at
            // once with no effect.
            var fav = target as FavAggregatingItemBase;
            if (fav != null)
            {
                return IoC.Resolve<IStorageManager>(fav.Item.StorageAccount.Type)
                    .DropAsync(owner, dataObj, effects, fav.Item);
            }

            return Task.WhenAll();
        }

        public ICloudItem GetContainer(ICloudItem item)
        {
            return null;
        }

        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            return null;
        }

        public Task<IEnumerable<ICloudItem>> ListAsync(HandleRef owner, ICloudItem item, ListBehavior behavior, CancellationToken token)
        {
            // Listing the root yields the Favorites list itself, not a copy. Entries have no
            // children of their own.
            if (item is FavAccountItem)
            {
                return Task.FromResult(this.Favorites.AsEnumerable());
            }
            else
            {
                return Task.FromResult(Enumerable.Empty<ICloudItem>());
            }
        }

        public ColumnHeader[] GetCustomColumns()
        {
            // An empty array means no extra columns. The column and sort members that follow do
            // nothing, and Sort treats every pair as equal.
            return new ColumnHeader[0];
        }

        public object GetColumnValue(ICloudItem item, int columnIndex)
        {
            return null;
        }

        public void SaveColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        public void LoadColumns(Dictionary<StorageAccountType, List<int>> state)
        {
        }

        public int Sort(ICloudItem x, ICloudItem y, int sortIndex, bool sortDescending, bool sortAlphabetically)
        {
            return 0;
        }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
        }

        public Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            // Returns null rather than an empty list.
            return Task.FromResult((List<ICloudItem>)null);
        }

        /// <summary>
        /// Favorites cannot be addressed by URI, so parsing yields no account and no path.
        /// </summary>
        public IStorageAccount ParseUri(string value, out string path)
        {
            path = null;
            return null;
        }

        public string GetFullName(ICloudItem item)
        {
            return null;
        }

        #endregion IStorageManager implementation
    }
}
