/*
 * Backs the blob properties form for one or more selected containers, blob directories or blobs
 * held in a BlobPropertiesModel. The Should and Can methods decide which tabs and actions the form
 * offers. The Load methods fill the model from storage on BackgroundWorker threads, while the
 * snapshot, length and save methods push changes back and raise change notifications. Snapshot,
 * metadata and permission operations act on Model.Items[0] only, which is why their tabs are
 * hidden when more than one item is selected. Close disposes the model and sets it to null.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Shell;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class BlobPropertiesController
    {
        public BlobPropertiesForm View { get; set; }
        public BlobPropertiesModel Model { get; private set; }

        /// <summary>
        /// A null array throws ArgumentNullException; otherwise the items are handed straight to
        /// the new model.
        /// </summary>
        public BlobPropertiesController(object[] items)
        {
            if (items == null)
                throw new ArgumentNullException("items");

            Model = new BlobPropertiesModel();
            Model.SetItems(items);
        }

        public void Show()
        {
            // The form receives this controller so its event handlers can call back into it.
            View = new BlobPropertiesForm(this);
            View.Show();
        }

        public void Close()
        {
            // The null check makes a second Close do nothing.
            if (Model != null)
            {
                Model.Dispose();
                Model = null;
            }
        }

        #region Properties

        public bool CanChangeProperties()
        {
            return Model.Items.Length >= 0;
        }

        public bool CanBuildSharedAccessSignature()
        {
            // True for exactly one container or for a selection made only of blobs; an empty
            // selection also gives true, because All over no items is true.
            if (Model.Items.All(it => it is Container) && Model.Items.Length == 1)
                return true;
            return Model.Items.All(it => it is Blob);
        }

        public bool ShouldHidePoliciesTab()
        {
            // The policies tab is shown only when the single selected item is a container.
            if (Model.Items.Length > 1)
                return true;
            return !(Model.Items[0] is Container);
        }

        #endregion

        #region Metadata

        public bool ShouldHideMetadataTab()
        {
            // Metadata is shown only for a single blob or container; any other single item, or
            // several items, hides it.
            if (Model.Items.Length > 1)
                return true;
            return !(Model.Items[0] is Blob) && !(Model.Items[0] is Container);
        }

        #endregion

        #region Snapshots

        public bool ShouldHideSnapshotTab()
        {
            // Snapshots are offered only for a single blob.
            if (Model.Items.Length > 1)
                return true;
            return !(Model.Items[0] is Blob);
        }

        public void CreateSnapshot(Action<Exception> callback)
        {
            var blob = (Blob)Model.Items[0];
            var worker = new BackgroundWorker();
            // The snapshot is created on the worker thread; a result that is not BlobProperties is
            // ignored rather than added to Model.Snapshots.
            worker.DoWork += (sender, e) => e.Result = blob.CreateSnapshot();
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error == null && e.Result != null)
                {
                    var snapshot = e.Result as BlobProperties;
                    if (snapshot != null)
                        Model.Snapshots.Add(snapshot);
                }
                callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        public void PromoteSnapshot(int index, Action<Exception> callback)
        {
            var blob = (Blob)Model.Items[0];
            // The blob and snapshot are read before the worker starts, so DoWork never indexes
            // Model.Snapshots itself.
            var snapshot = Model.Snapshots[index];
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                blob.Promote(snapshot.Snapshot, snapshot);
                // Listeners hear that the blob changed only after Promote returns without
                // throwing.
                AzureChangeNotificationManager.ChangeNotify(NotificationEvent.Updated, blob);
            };
            worker.RunWorkerCompleted += (sender, e) => callback(e.Error);
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Downloads the chosen snapshots into targetPath under an HourGlassForm; failures are
        /// shown in message boxes rather than returned to the caller.
        /// </summary>
        public void DownloadSnapshots(int[] indices, string targetPath)
        {
            var item = (Blob)Model.Items[0];
            var snapshots = from idx in indices
                            select Model.Snapshots[idx];
            Exception error = null;
            using (var form = new HourGlassForm())
            {
                form.WorkCallback = (worker, e) =>
                {
                    worker.ReportProgress(0, Resources.DownloadingSnapshots);
                    var bytesSoFar = 0L;
                    // The total drives the percentage: with snapshots of 600 and 400 bytes the
                    // total is 1000, and 250 bytes into the second one reports (600 + 250) * 100 /
                    // 1000 = 85.
                    var length = snapshots.Sum(s => s.Length);
                    foreach (var snapshot in snapshots)
                    {
                        // The snapshot time in round-trip "o" format is used both in the file name
                        // and in the error message.
                        string snapshotStr = snapshot.Snapshot.Value.ToString("o", CultureInfo.InvariantCulture);
                        // Cancellation is checked before each file here and, during a file,
                        // through the value returned to Get's progress callback.
                        if (worker.CancellationPending)
                            return;

                        // convert blob name to valid file name - replace invalid characters
                        string fileName = Path.Combine(
                            targetPath,
                            BlobHelper.BlobNameToFileName(string.Join(" - ",
                                item.Name,
                                snapshotStr)));

                        try
                        {
                            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
                            {
                                item.Get(file, completed =>
                                {
                                    // A zero total skips the percentage so nothing is divided by
                                    // zero.
                                    if (length > 0)
                                        worker.ReportProgress((int)((bytesSoFar + completed) * 100.0 / length));

                                    // The worker's cancellation flag is handed back to Get on
                                    // every progress report.
                                    return worker.CancellationPending;
                                });
                            }
                        }
                        catch (Exception ex)
                        {
                            // The partial file is removed first, and any failure to delete it is
                            // swallowed.
                            try { File.Delete(fileName); } catch { };

                            // Critical exceptions leave the work callback instead of being offered
                            // to the user.
                            if (ExceptionHelper.IsExceptionCritical(ex))
                                throw;

                            bool shouldContinue = true;

                            // The question runs through form.Invoke so the message box is shown on
                            // the form's thread. Answering No or Cancel stops the remaining
                            // downloads, while Yes moves on to the next snapshot.
                            form.Invoke(new MethodInvoker(() =>
                            {
                                string message = string.Format(
                                    CultureInfo.InvariantCulture,
                                    Resources.CannotDownloadSnapshot,
                                    snapshotStr,
                                    ex.Message);
                                if (VsMessageBox.Show(message, null, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error) != DialogResult.Yes)
                                    shouldContinue = false;
                            }));

                            if (!shouldContinue)
                                return;
                        }

                        // A skipped snapshot still adds its length, so later percentages stay
                        // measured against the same total.
                        bytesSoFar += snapshot.Length;
                    }

                    worker.ReportProgress(100, Resources.Finishing);
                };

                // Abort from RunModal means the work failed; its exception is shown only after the
                // form has been disposed.
                if (form.RunModal(true) == DialogResult.Abort)
                    error = form.Error;
            }

            if (error != null)
                VsMessageBox.Show(error.Message, null, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public void DeleteSnapshots(int[] indices, Action<Exception> callback)
        {
            var worker = new BackgroundWorker { WorkerReportsProgress = true };
            worker.DoWork += (sender, e) =>
            {
                var item = (Blob)e.Argument;
                // Working from the highest index down keeps the lower indices valid: for indices 1
                // and 3, entry 3 is deleted and removed first, so index 1 still names the same
                // snapshot.
                foreach (var str in indices.OrderByDescending(i => i))
                {
                    item.DeleteSnapshot(Model.Snapshots[str].Snapshot);
                    ((BackgroundWorker)sender).ReportProgress(str);
                }
            };
            // Each progress value is a snapshot index, not a percentage, and its entry is removed
            // from Model.Snapshots only after that remote delete returned.
            worker.ProgressChanged += (sender, e) =>
            {
                var idx = e.ProgressPercentage;
                Model.Snapshots.RemoveAt(idx);
            };
            worker.RunWorkerCompleted += (sender, e) => callback(e.Error);
            worker.RunWorkerAsync(Model.Items[0]);
        }

        public void LoadSnapshots(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => {
                var blob = (Blob)e.Argument;
                // ToList runs the whole listing on the worker thread, so the completion handler
                // makes no storage calls.
                e.Result = blob.ListSnapshots().ToList();
            };
            worker.RunWorkerCompleted += (sender, e) => {
                if (e.Error == null)
                    Model.SetSnapshots((List<BlobProperties>)e.Result);
                callback(e.Error);
            };
            worker.RunWorkerAsync(Model.Items[0]);
        }

        #endregion

        #region Metadata

        public void LoadMetadata(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => {
                var item = e.Argument;
                // Any item that is not a Container is treated as a Blob.
                if (item is Container)
                    e.Result = ((Container)item).GetMetadata();
                else
                    e.Result = ((Blob)item).GetMetadata();
            };
            worker.RunWorkerCompleted += (sender, e) => {
                if (e.Error == null)
                    Model.SetMetadata((NameValueCollection)e.Result);
                callback(e.Error);
            };
            worker.RunWorkerAsync(Model.Items[0]);
        }

        #endregion

        #region Permissions

        public void LoadPermissions(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => {
                var container = (Container)e.Argument;
                e.Result = container.GetAcl();
            };
            worker.RunWorkerCompleted += (sender, e) => {
                // A null ACL result leaves the model untouched but still calls back.
                if (e.Error == null && e.Result != null)
                {
                    var permissions = ((ContainerPermissions)e.Result);
                    Model.SetContainerAcl(permissions.PublicAccess);
                    Model.SetContainerPolicies(permissions.SharedAccessPolicies);
                }
                callback(e.Error);
            };
            worker.RunWorkerAsync(Model.Items[0]);
        }

        #endregion

        #region Content

        /// <summary>
        /// Sums blob lengths for a single container or directory. updateCallback runs once at the
        /// start, again after the total is reset to zero, and at the end unless the run was
        /// cancelled.
        /// </summary>
        public void CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            // Several items or a single blob get no calculation; only the first updateCallback has
            // run.
            if (Model.Items.Length != 1 || Model.Items[0] is Blob)
                return;

            Model.CalcLength = 0;
            updateCallback();

            var worker = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            worker.DoWork += (sender, e) =>
            {
                var item = Model.Items[0];
                var listing = item is Container
                                  ? ((Container)item).ListBlobsHierarchy(true)
                                  : ((BlobDirectory)item).ListBlobsHierarchy(true);
                foreach (IBlobItem blob in listing)
                {
                    var b = blob as Blob;
                    // Placeholder blobs are skipped, and each real blob's length travels as the
                    // progress user state.
                    if (b != null && !b.IsPlaceHolder)
                        worker.ReportProgress(0, b.Properties.Length);

                    if (worker.CancellationPending)
                    {
                        e.Cancel = true;
                        break;
                    }
                }
            };
            worker.ProgressChanged += (sender, e) =>
            {
                // Every report asks cancelCallback first. A cancel request, or a model already
                // cleared by Close, cancels the worker instead of adding the length.
                if (!worker.CancellationPending)
                {
                    var cancel = cancelCallback();
                    var model = Model;
                    if (!cancel && model != null)
                        model.CalcLength += (long)e.UserState;
                    else
                        worker.CancelAsync();
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (!e.Cancelled)
                    updateCallback();
            };
            worker.RunWorkerAsync();
        }

        #endregion

        #region Save

        public void SaveModel(Action<Exception> callback)
        {
            // An unmodified model calls back with null at once without starting a worker.
            if (Model.Modified)
            {
                var worker = new BackgroundWorker();
                worker.DoWork += (sender, e) =>
                {
                    if (Model.PropertiesModified)
                        foreach (var item in Model.Items)
                        {
                            // update blobs
                            var blob = item as Blob;
                            if (blob != null)
                            {
                                // A null model value keeps the blob's current setting; for
                                // example, with only ContentType set to text/html, the other three
                                // values come from blob.Properties.
                                blob.SetProperties(new BlobProperties("properties")
                                {
                                    ContentType = Model.ContentType ?? blob.Properties.ContentType,
                                    ContentEncoding = Model.ContentEncoding ?? blob.Properties.ContentEncoding,
                                    ContentLanguage = Model.ContentLanguage ?? blob.Properties.ContentLanguage,
                                    CacheControl = Model.CacheControl ?? blob.Properties.CacheControl
                                });
                                AzureChangeNotificationManager.ChangeNotify(NotificationEvent.Updated, item);
                            }
                            else

                            // update only direct child blobs of a directory, not subdirectories
                            if (item is BlobDirectory)
                                foreach (Blob b in ((BlobDirectory)item).ListBlobsHierarchy(false).OfType<Blob>())
                                    if (!b.IsPlaceHolder)
                                    {
                                        // Direct child blobs of a directory get the same merge as
                                        // a selected blob, and placeholder blobs are skipped.
                                        var properties = new BlobProperties("properties")
                                        {
                                            ContentType = Model.ContentType ?? b.Properties.ContentType,
                                            ContentEncoding = Model.ContentEncoding ?? b.Properties.ContentEncoding,
                                            ContentLanguage = Model.ContentLanguage ?? b.Properties.ContentLanguage,
                                            CacheControl = Model.CacheControl ?? b.Properties.CacheControl
                                        };
                                        b.SetProperties(properties);
                                    }
                        }

                    if (Model.MetadataModified)
                    {
                        // Metadata is written only to the first item, as a Container when it is
                        // one and otherwise as a Blob.
                        var item = Model.Items[0];
                        if (item is Container)
                            ((Container)item).SetMetadata(Model.Metadata);
                        else
                            ((Blob)item).SetMetadata(Model.Metadata);
                        AzureChangeNotificationManager.ChangeNotify(NotificationEvent.Updated, item);
                        // The saved metadata goes back through the same setter used after loading,
                        // so the model holds it as loaded values.
                        Model.SetMetadata(Model.Metadata);
                    }

                    if (Model.ContainerAclModified || Model.ContainerPoliciesModified)
                    {
                        var container = Model.Items[0];
                        // The public access level and the full list of shared access policies are
                        // sent together in one SetAcl call.
                        var aclAndPolicies = new ContainerPermissions { PublicAccess = Model.ContainerAcl };
                        aclAndPolicies.SharedAccessPolicies.AddRange(Model.ContainerPolicies);
                        ((Container)container).SetAcl(aclAndPolicies);
                        AzureChangeNotificationManager.ChangeNotify(NotificationEvent.Updated, container);

                        // As with metadata, the saved ACL and policies are passed back through the
                        // loading setters.
                        Model.SetContainerAcl(Model.ContainerAcl);
                        Model.SetContainerPolicies(Model.ContainerPolicies);
                    }
                };
                // Modified is cleared only when the save succeeded, so a failed save leaves the
                // changes pending for another attempt.
                worker.RunWorkerCompleted += (sender, e) =>
                {
                    // the worker does not throw exceptions, it returns Error property
                    if (e.Error == null)
                        Model.Modified = false;
                    callback(e.Error);
                };
                worker.RunWorkerAsync();
            }
            else
                callback(null);
        }

        #endregion
    }
}
