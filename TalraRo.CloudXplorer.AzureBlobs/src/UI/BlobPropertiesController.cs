using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// Loads and saves what the properties window shows: the content headers of blobs (of every
    /// blob under a folder), metadata, container access and policies, default attributes of a
    /// container or folder, and the snapshots of one blob.
    /// </summary>
    internal class BlobPropertiesController : IDisposable
    {
        public BlobPropertiesModel Model { get; private set; }

        public BlobPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Model = new BlobPropertiesModel(items.Any(x => x.StorageAccount.IsReadOnly));
            Model.SetItems(items.Select(x =>
            {
                if (x is ContainerItem) return (object)((ContainerItem)x).Container;
                if (x is FolderItem) return (object)((FolderItem)x).Folder;
                return (object)((BlobItem)x).Blob;
            }).ToArray());
        }

        public void Dispose()
        {
            if (Model != null)
            {
                Model.Dispose();
                Model = null;
            }
        }

        public bool CanChangeProperties()
        {
            return !Model.IsReadOnly && Model.Items.Any(x => !(x is Container));
        }

        /// <summary>
        /// A signature is built for exactly one container, or for any number of blobs.
        /// </summary>
        public bool CanBuildSharedAccessSignature()
        {
            return (Model.Items.Length == 1 && Model.Items[0] is Container) || Model.Items.All(x => x is Blob);
        }

        public bool ShouldHidePoliciesTab()
        {
            return Model.Items.Length > 1 || !(Model.Items[0] is Container);
        }

        public bool ShouldHideMetadataTab()
        {
            return Model.Items.Length > 1 || Model.Items[0] is Folder;
        }

        public bool ShouldHideSnapshotTab()
        {
            return Model.Items.Length > 1 || !(Model.Items[0] is Blob);
        }

        public bool ShouldHideAttributesTab()
        {
            return Model.Items.Length > 1 || Model.Items[0] is Blob;
        }

        /// <summary>
        /// Sums the lengths of the selected blobs, or of all blobs (snapshots included) under one
        /// container or folder.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            if (Model.Items.All(x => x is Blob))
            {
                Model.CalcLength = Model.Items.Cast<Blob>().Sum(x => Math.Max(0, x.Properties.Length));
                updateCallback();
                return;
            }

            if (Model.Items.Length != 1)
            {
                return;
            }

            Model.CalcLength = 0;
            updateCallback();

            var item = Model.Items[0];
            var blobs = item is Container
                ? await ((Container)item).ListBlobsHierarchyAsync(ListInclude.IncludeSnapshots)
                : await ((Folder)item).ListBlobsHierarchyAsync(ListInclude.IncludeSnapshots);

            if (cancelCallback() || Model == null)
            {
                return;
            }

            Model.CalcLength = blobs.OfType<Blob>().Where(x => !x.IsPlaceholder).Sum(x => Math.Max(0, x.Properties.Length));
            updateCallback();
        }

        public async Task LoadPermissionsAsync(Container container)
        {
            var permissions = await container.GetAclAsync();
            Model.SetContainerAcl(permissions.PublicAccess);
            Model.SetContainerPolicies(permissions.SharedAccessPolicies);
        }

        public async Task LoadMetadataAsync(object item)
        {
            Model.SetMetadata(item is Container
                ? await ((Container)item).GetMetadataAsync()
                : await ((Blob)item).GetMetadataAsync());
        }

        /// <summary>
        /// Snapshot names live in the companion blob "name.snapshots.$$$", one
        /// "snapshot-time-ticks&lt;TAB&gt;name" line a snapshot.
        /// </summary>
        public async Task LoadSnapshotsAsync(Blob blob)
        {
            var snapshots = (await blob.ListSnapshotsAsync()).ToList();
            try
            {
                var names = GetSnapshotsMetaBlob(blob);
                using (var stream = new MemoryStream())
                {
                    await names.GetAsync(stream, null, null);
                    foreach (var line in Encoding.UTF8.GetString(stream.ToArray()).Split('\n'))
                    {
                        var parts = line.Split('\t');
                        var snapshot = parts.Length == 2 ? snapshots.FirstOrDefault(x => x.Snapshot.HasValue && x.Snapshot.Value.ToUniversalTime().Ticks.ToString() == parts[0]) : null;
                        if (snapshot != null)
                        {
                            snapshot.SnapshotName = parts[1];
                        }
                    }
                }
            }
            catch (Exception)
            {
                // no names stored yet
            }

            Model.SetSnapshots(snapshots);
        }

        public void SaveSnapshotsMetadata(Blob blob)
        {
            var text = string.Join("\n", Model.Snapshots
                .Where(x => x.Snapshot.HasValue && !string.IsNullOrEmpty(x.SnapshotName))
                .Select(x => x.Snapshot.Value.ToUniversalTime().Ticks + "\t" + x.SnapshotName.Replace('\n', ' ').Replace('\t', ' ')));
            var names = GetSnapshotsMetaBlob(blob);
            Task.Run(() => names.PutAsync(new MemoryStream(Encoding.UTF8.GetBytes(text))));
        }

        private static Blob GetSnapshotsMetaBlob(Blob blob)
        {
            var name = blob.Name + BlobProperties.SnapshotsMetaSuffix;
            return blob.Parent == null ? blob.Container.GetBlockBlobReference(name) : blob.Parent.GetBlockBlobReference(name);
        }

        public async Task CreateSnapshotAsync(Blob blob)
        {
            var snapshot = await blob.CreateSnapshotAsync();
            if (snapshot != null)
            {
                Model.Snapshots.Add(snapshot);
            }
        }

        /// <summary>
        /// Highest index first, so removing a row never shifts the rows still to delete.
        /// </summary>
        public async Task DeleteSnapshotsAsync(Blob blob, int[] indices)
        {
            foreach (var idx in indices.OrderByDescending(i => i))
            {
                await blob.DeleteSnapshotAsync(Model.Snapshots[idx].Snapshot);
                Model.Snapshots.RemoveAt(idx);
            }
        }

        public async Task PromoteSnapshotAsync(Blob blob, int index)
        {
            var snapshot = Model.Snapshots[index];
            await blob.PromoteAsync(snapshot.Snapshot, snapshot);
            NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem(blob));
        }

        private IEnumerable<ICloudItem> GetSnapshotItems(Blob blob, int[] indices)
        {
            return indices.Select(idx => (ICloudItem)new BlobItem(blob.Parent == null
                ? blob.Container.GetBlobReference(Model.Snapshots[idx])
                : blob.Parent.GetBlobReference(Model.Snapshots[idx])));
        }

        public Task CopySnapshotsAsync(HandleRef owner, Blob blob, int[] indices, object target)
        {
            var manager = IoC.Resolve<IStorageManager>(blob.Container.Account.Type);
            return manager.CopyAsync(owner, GetSnapshotItems(blob, indices).ToArray(), target as ICloudItem ?? IoC.Resolve<ICloudItemFactory>(blob.Container.Account.Type).CreateItem(target));
        }

        public Task DownloadSnapshotsAsync(HandleRef owner, Blob blob, int[] indices, string targetPath)
        {
            var manager = IoC.Resolve<IStorageManager>(blob.Container.Account.Type);
            return manager.DownloadAsync(owner, GetSnapshotItems(blob, indices).ToArray(), targetPath, DownloadBehavior.None, null);
        }

        /// <summary>
        /// Writes what was changed; the model takes the saved values as its new baseline.
        /// </summary>
        public async Task SaveModel()
        {
            if (!Model.IsModified)
            {
                return;
            }

            if (Model.PropertiesModified)
            {
                foreach (var item in Model.Items)
                {
                    var blobs = item is Blob
                        ? new[] { (Blob)item }
                        : item is Folder
                            ? (await ((Folder)item).ListBlobsHierarchyAsync(ListInclude.None)).OfType<Blob>().Where(x => !x.IsPlaceholder).ToArray()
                            : new Blob[0];
                    foreach (var blob in blobs)
                    {
                        await blob.SetPropertiesAsync(new BlobProperties(blob.Properties.Name)
                        {
                            ContentType = Model.ContentTypeModified ? Model.ContentType : blob.Properties.ContentType,
                            ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : blob.Properties.ContentEncoding,
                            ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : blob.Properties.ContentLanguage,
                            CacheControl = Model.CacheControlModified ? Model.CacheControl : blob.Properties.CacheControl,
                            ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : blob.Properties.ContentDisposition
                        });
                        if (item is Blob)
                        {
                            NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem(blob));
                        }
                    }
                }

                Model.ResetProperties();
            }

            if (Model.MetadataModified)
            {
                var item = Model.Items[0];
                if (item is Container)
                {
                    await ((Container)item).SetMetadataAsync(Model.Metadata);
                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ContainerItem((Container)item));
                }
                else
                {
                    await ((Blob)item).SetMetadataAsync(Model.Metadata);
                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem((Blob)item));
                }

                Model.SetMetadata(Model.Metadata);
            }

            if (Model.ContainerAclModified || Model.ContainerPoliciesModified)
            {
                var container = (Container)Model.Items[0];
                var permissions = new ContainerPermissions { PublicAccess = Model.ContainerAcl };
                permissions.SharedAccessPolicies.AddRange(Model.ContainerPolicies ?? new List<SharedAccessPolicy>());
                await container.SetAclAsync(permissions);
                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ContainerItem(container));

                Model.SetContainerAcl(Model.ContainerAcl);
                Model.SetContainerPolicies(Model.ContainerPolicies);
                ContainerPolicyManager.SetPolicies(container, permissions.SharedAccessPolicies);
            }

            if (Model.DefAttrModified)
            {
                var item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.AzureBlobs).CreateItem(Model.Items[0]);
                var attrs = new DefaultAttributes
                {
                    ContentType = Model.DefAttrContentType,
                    ContentEncoding = Model.DefAttrContentEncoding,
                    ContentLanguage = Model.DefAttrContentLanguage,
                    CacheControl = Model.DefAttrCacheControl,
                    ContentDisposition = Model.DefAttrContentDisposition
                };
                await Task.Run(() => IoC.Resolve<DefaultAttributesManager>().Set(item, attrs));

                Model.SetDefAttrContentType(Model.DefAttrContentType);
                Model.SetDefAttrContentDisposition(Model.DefAttrContentDisposition);
                Model.SetDefAttrContentEncoding(Model.DefAttrContentEncoding);
                Model.SetDefAttrContentLanguage(Model.DefAttrContentLanguage);
                Model.SetDefAttrCacheControl(Model.DefAttrCacheControl);
            }

            Model.IsModified = false;
        }
    }
}
