/*
 * Backs a blob-storage properties view. It wraps the selected cloud items in a
 * BlobPropertiesModel, decides which tabs and actions suit the selection, and runs the remote
 * storage calls on BackgroundWorker threads. The load, snapshot and save methods read Model.Items
 * and do the storage work in DoWork. Results go back into the model from RunWorkerCompleted or
 * ProgressChanged, and the caller's callback then receives any error. Snapshot, metadata,
 * permission and default-attribute operations act on the first selected item only. SaveModel
 * writes just the model sections flagged as modified.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Infrastructure;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    /// <summary>
    /// Owns the model it builds and releases it in Dispose; after that, every member except the
    /// CalcLength progress handler dereferences a null Model.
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

            this.Model = new BlobPropertiesModel();
            // Unwraps each item to its underlying storage object in selection order: ContainerItem
            // gives a Container, DirectoryItem gives a Directory, and anything else is cast to
            // BlobItem, so any other ICloudItem type throws InvalidCastException.
            this.Model.SetItems(items.Select(x =>
            {
                if (x is ContainerItem)
                {
                    return (object)((ContainerItem)x).Container;
                }
                else if (x is DirectoryItem)
                {
                    return (object)((DirectoryItem)x).Directory;
                }
                else
                {
                    return (object)((BlobItem)x).Blob;
                }
            }).ToArray());
        }

        public void Dispose()
        {
            // The null check makes a second Dispose call a no-op.
            if (this.Model != null)
            {
                this.Model.Dispose();
                this.Model = null;
            }
        }

        public bool CanChangeProperties()
        {
            return this.Model.Items.Length >= 0;
        }

        public bool CanBuildSharedAccessSignature()
        {
            // Because && binds tighter than ||, this is (all containers and exactly one item) or
            // (all blobs); two blobs give true, two containers give false, and an empty array
            // passes the second All.
            return this.Model.Items.All(x => x is Container) && this.Model.Items.Length == 1 || this.Model.Items.All(x => x is Blob);
        }

        public bool ShouldHidePoliciesTab()
        {
            // Every tab is hidden for a multi-selection; otherwise Items[0] is read, so at least
            // one item must be selected. Policies show only for a single container.
            if (this.Model.Items.Length > 1)
            {
                return true;
            }

            return !(this.Model.Items[0] is Container);
        }

        public bool ShouldHideMetadataTab()
        {
            if (this.Model.Items.Length > 1)
            {
                return true;
            }

            // Metadata shows for a single blob or container and is hidden for a directory.
            return (!(this.Model.Items[0] is Blob) && !(this.Model.Items[0] is Container));
        }

        public bool ShouldHideSnapshotTab()
        {
            if (this.Model.Items.Length > 1)
            {
                return true;
            }

            // The snapshot tab shows only for a single blob, which the snapshot methods below rely
            // on when they cast Items[0] to Blob.
            return !(this.Model.Items[0] is Blob);
        }

        public bool ShouldHideAttributesTab()
        {
            if (this.Model.Items.Length > 1)
            {
                return true;
            }

            // Attributes show for a single container or directory and are hidden for a blob.
            return (this.Model.Items[0] is Blob);
        }

        public void CreateSnapshot(Action<Exception> callback)
        {
            // Assumes the first item is a Blob; the cast happens on the calling thread before the
            // worker starts.
            var blob = (Blob)this.Model.Items[0];

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                e.Result = blob.CreateSnapshot();
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Error is checked first because reading Result on a failed BackgroundWorker
                // throws. The new snapshot is appended only on success, and the callback gets null
                // or the failure.
                if (e.Error == null && e.Result != null)
                {
                    var snapshot = (BlobProperties)e.Result;
                    if (snapshot != null)
                    {
                        this.Model.Snapshots.Add(snapshot);
                    }
                }
                callback(e.Error);
            };

            worker.RunWorkerAsync();
        }

        public void PromoteSnapshot(int index, Action<Exception> callback)
        {
            var blob = (Blob)this.Model.Items[0];
            // The snapshot is looked up now, on the calling thread, so the index refers to the
            // list as it is at call time.
            var snapshot = this.Model.Snapshots[index];

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // Promotes using the snapshot's timestamp and properties, then raises the change
                // notification from the worker thread with a fresh BlobItem.
                blob.Promote(snapshot.Snapshot, snapshot);
                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem(blob));
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                callback(e.Error);
            };

            worker.RunWorkerAsync();
        }

        public void CopySnapshots(System.Runtime.InteropServices.HandleRef owner, int[] indices, object target)
        {
            var blob = (Blob)this.Model.Items[0];
            // The selection is lazy but is enumerated synchronously by ToArray below, before Copy
            // runs; no background worker is used here.
            var snapshots = indices.Select(idx => this.Model.Snapshots[idx]);

            // Each snapshot becomes a blob reference from the blob's Parent directory when it has
            // one, otherwise from its Container. The target object is turned into a cloud item by
            // the factory before the storage manager copies.
            IoC.Resolve<IStorageManager>(StorageAccountType.WindowsAzure).Copy(
                owner,
                snapshots.Select(x => new BlobItem(blob.Parent == null ? blob.Container.GetBlobReference(x) : blob.Parent.GetBlobReference(x))).ToArray(),
                IoC.Resolve<ICloudItemFactory>(StorageAccountType.WindowsAzure).CreateItem(target)
            );
        }

        public void DownloadSnapshots(System.Runtime.InteropServices.HandleRef owner, int[] indices, string targetPath)
        {
            var blob = (Blob)this.Model.Items[0];
            var snapshots = indices.Select(idx => this.Model.Snapshots[idx]);

            // Builds snapshot references the same way as CopySnapshots and hands them, with the
            // owner window handle and target path, to the storage manager's Download.
            IoC.Resolve<IStorageManager>(StorageAccountType.WindowsAzure).Download(
                owner,
                snapshots.Select(x => new BlobItem(blob.Parent == null ? blob.Container.GetBlobReference(x) : blob.Parent.GetBlobReference(x))).ToArray(),
                targetPath,
                false,
                null,
                null);
        }

        public void DeleteSnapshots(int[] indices, Action<Exception> callback)
        {
            var worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true
            };
            worker.DoWork += (sender, e) =>
                {
                    var blob = (Blob)e.Argument;
                    // Deletes in descending index order so each RemoveAt in ProgressChanged leaves
                    // the still-pending lower indices valid; for indices {1, 3}, removing 1 first
                    // would shift the old entry 3 to position 2.
                    foreach (var idx in indices.OrderByDescending(i => i))
                    {
                        blob.DeleteSnapshot(this.Model.Snapshots[idx].Snapshot);
                        ((BackgroundWorker)sender).ReportProgress(idx);
                    }
                };

            worker.ProgressChanged += (sender, e) =>
            {
                // ProgressPercentage carries the deleted snapshot's model index, not a percentage.
                var snapmodelidx = e.ProgressPercentage;
                this.Model.Snapshots.RemoveAt(snapmodelidx);
            };

            worker.RunWorkerCompleted += (sender, e) =>
                {
                    callback(e.Error);
                };

            // The first item is passed as the worker argument and cast to Blob inside DoWork.
            worker.RunWorkerAsync(this.Model.Items[0]);
        }

        public void LoadSnapshots(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var blob = (Blob)e.Argument;
                // ToList forces the listing on the worker thread, so the remote enumeration does
                // not run when the model consumes it.
                e.Result = blob.ListSnapshots().ToList();
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    // The model's snapshots are replaced only on success; on failure they stay as
                    // they were and the error goes to the callback.
                    this.Model.SetSnapshots((List<BlobProperties>)e.Result);
                }
                callback(e.Error);
            };

            worker.RunWorkerAsync(this.Model.Items[0]);
        }

        public void LoadMetadata(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var item = e.Argument;
                // Only a container is tested; because the metadata tab is hidden for directories,
                // the else branch expects a blob.
                if (item is Container)
                {
                    e.Result = ((Container)item).GetMetadata();
                }
                else
                {
                    e.Result = ((Blob)item).GetMetadata();
                }
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null)
                {
                    this.Model.SetMetadata((NameValueCollection)e.Result);
                }
                callback(e.Error);
            };

            worker.RunWorkerAsync(this.Model.Items[0]);
        }

        public void LoadPermissions(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                // The argument must be a Container, matching the policies tab being shown only for
                // a single container.
                e.Result = ((Container)e.Argument).GetAcl();
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null && e.Result != null)
                {
                    var permissions = (ContainerPermissions)e.Result;
                    // The fetched permissions are split into the public access level and the
                    // shared access policy list kept by the model.
                    this.Model.SetContainerAcl(permissions.PublicAccess);
                    this.Model.SetContainerPolicies(permissions.SharedAccessPolicies);
                }
                callback(e.Error);
            };

            worker.RunWorkerAsync(this.Model.Items[0]);
        }

        public void CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            // The caller is refreshed once even for selections that are not sized.
            updateCallback();

            // The size is only calculated for a single selected directory or container.
            if (this.Model.Items.Length != 1 || this.Model.Items[0] is Blob)
            {
                return;
            }

            // Resets the total to 0 and refreshes again so the display starts from zero before
            // sizes stream in.
            this.Model.CalcLength = 0;
            updateCallback();

            var worker = new BackgroundWorker()
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            worker.DoWork += (sender, e) =>
            {
                var item = this.Model.Items[0];

                // Snapshots are included in the listing, so their lengths count toward the total;
                // a non-container item is cast to BlobDirectory.
                var enumerator = item is Container ? ((Container)item).ListBlobsHierarchy(ListingInclude.IncludeSnapshots) : ((BlobDirectory)item).ListBlobsHierarchy(ListingInclude.IncludeSnapshots);
                foreach (var blobItem in enumerator)
                {
                    var blob = blobItem as Blob;
                    // Placeholder blobs and non-blob entries add nothing to the total.
                    if (blob != null && !blob.IsPlaceHolder)
                    {
                        // The length travels in UserState and is summed in ProgressChanged on the
                        // thread that started the worker; blobs of 100 and 250 bytes give
                        // CalcLength 350.
                        worker.ReportProgress(0, blob.Properties.Length);
                    }

                    // Cancellation is polled once per listed entry, so a stop request takes effect
                    // on the next entry.
                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                }

            };

            worker.ProgressChanged += (sender, e) =>
            {
                // Did we get a cancel request?
                if (!worker.CancellationPending)
                {
                    // The cancel callback is polled on each progress event. A true result, or a
                    // Model nulled by Dispose, requests cancellation instead of adding the length.
                    if (!cancelCallback.Invoke() && this.Model != null)
                    {
                        this.Model.CalcLength += (long)e.UserState;
                    }
                    else
                    {
                        worker.CancelAsync();
                    }
                }
            };

            worker.RunWorkerCompleted += (sender, e) =>
            {
                // The final refresh is skipped when DoWork ended by setting Cancel.
                if (!e.Cancelled)
                {
                    updateCallback();
                }
            };

            worker.RunWorkerAsync();
        }

        public void SaveModel(Action<Exception> callback)
        {
            // With nothing modified, no worker runs and the callback receives null immediately.
            if (this.Model.Modified)
            {
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                {
                    // Properties apply to every selected item: blobs directly, and directories
                    // through the non-placeholder blobs returned by their hierarchy listing.
                    if (this.Model.PropertiesModified)
                    {
                        foreach (var item in this.Model.Items)
                        {
                            var blob = item as Blob;
                            if (blob != null)
                            {
                                // A null model field keeps the blob's current value; if only
                                // ContentType is set to text/plain, the other three properties are
                                // sent back unchanged.
                                blob.SetProperties(new BlobProperties("properties")
                                {
                                    ContentType = this.Model.ContentType ?? blob.Properties.ContentType,
                                    ContentEncoding = this.Model.ContentEncoding ?? blob.Properties.ContentEncoding,
                                    ContentLanguage = this.Model.ContentLanguage ?? blob.Properties.ContentLanguage,
                                    CacheControl = this.Model.CacheControl ?? blob.Properties.CacheControl
                                });
                                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem(blob));
                            }
                            else if (item is BlobDirectory)
                            {
                                // Blobs changed inside a directory raise no per-blob change
                                // notification, unlike a directly selected blob.
                                foreach (var b in ((BlobDirectory)item).ListBlobsHierarchy(ListingInclude.None).OfType<Blob>())
                                {
                                    if (!b.IsPlaceHolder)
                                    {
                                        var properties = new BlobProperties("properties")
                                        {
                                            ContentType = this.Model.ContentType ?? b.Properties.ContentType,
                                            ContentEncoding = this.Model.ContentEncoding ?? b.Properties.ContentEncoding,
                                            ContentLanguage = this.Model.ContentLanguage ?? b.Properties.ContentLanguage,
                                            CacheControl = this.Model.CacheControl ?? b.Properties.CacheControl
                                        };
                                        b.SetProperties(properties);
                                    }
                                }
                            }
                        }
                    }

                    // Metadata is written to the first item only.
                    if (this.Model.MetadataModified)
                    {
                        var item = this.Model.Items[0];
                        if (item is Container)
                        {
                            ((Container)item).SetMetadata(this.Model.Metadata);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ContainerItem((Container)item));
                        }
                        else
                        {
                            ((Blob)item).SetMetadata(this.Model.Metadata);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new BlobItem((Blob)item));
                        }

                        // Stores the saved metadata through the same setter LoadMetadata uses, so
                        // the model holds it as the loaded state.
                        this.Model.SetMetadata(this.Model.Metadata);
                    }

                    // SetAcl takes the whole ContainerPermissions, so a change to either part
                    // resends both the public access level and every policy.
                    if (this.Model.ContainerAclModified || this.Model.ContainerPoliciesModified)
                    {
                        var item = this.Model.Items[0];
                        var permissions = new ContainerPermissions();
                        permissions.PublicAccess = this.Model.ContainerAcl;
                        permissions.SharedAccessPolicies.AddRange(this.Model.ContainerPolicies);
                        ((Container)item).SetAcl(permissions);
                        NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ContainerItem((Container)item));

                        // Records the saved ACL and policies through the same setters
                        // LoadPermissions uses.
                        this.Model.SetContainerAcl(this.Model.ContainerAcl);
                        this.Model.SetContainerPolicies(this.Model.ContainerPolicies);
                    }

                    // Default attributes are stored through DefaultAttributesManager for the first
                    // item only.
                    if (this.Model.DefAttrModified)
                    {
                        var item = this.Model.Items[0];

                        // Create the job
                        var defAttrs = new DefaultAttributes
                        {
                            ContentType = this.Model.DefAttrContentType,
                            ContentEncoding = this.Model.DefAttrContentEncoding,
                            ContentLanguage = this.Model.DefAttrContentLanguage,
                            CacheControl = this.Model.DefAttrCacheControl
                        };

                        // The default attributes are applied on a separate task, and the save
                        // waits for it so that any error it raises reaches the callback.
                        Task.Factory.StartNew(() =>
                        {
                            // A failure inside the task reaches DoWork wrapped in an
                            // AggregateException by Wait, so the callback receives that wrapper.
                            IoC.Resolve<DefaultAttributesManager>().Set(IoC.Resolve<ICloudItemFactory>(StorageAccountType.WindowsAzure).CreateItem(item), defAttrs);
                        }).Wait();

                        // Records each saved default attribute through its setter, in the same way
                        // as the other saved sections.
                        this.Model.SetDefAttrContentType(this.Model.DefAttrContentType);
                        this.Model.SetDefAttrContentEncoding(this.Model.DefAttrContentEncoding);
                        this.Model.SetDefAttrContentLanguage(this.Model.DefAttrContentLanguage);
                        this.Model.SetDefAttrCacheControl(this.Model.DefAttrCacheControl);
                    }
                };

                worker.RunWorkerCompleted += (sender, e) =>
                {
                    // Modified is cleared only when every flagged section saved; after an error it
                    // stays set, so the next save writes all flagged sections again, including any
                    // already written.
                    if (e.Error == null)
                    {
                        this.Model.Modified = false;
                    }
                    callback(e.Error);
                };

                worker.RunWorkerAsync();
            }
            else
            {
                callback(null);
            }
        }
    }
}
