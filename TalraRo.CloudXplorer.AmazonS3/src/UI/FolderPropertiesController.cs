using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    /// <summary>
    /// Loads and saves the properties of one or more folders: content headers and the ACL go to
    /// every object below them, default attributes to the folder itself.
    /// </summary>
    class FolderPropertiesController
    {
        public FolderPropertiesModel Model { get; private set; }

        public FolderPropertiesController(ICloudItem[] items)
        {
            if (items == null) throw new ArgumentNullException("items");

            Model = new FolderPropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0].GetParent(), items.Cast<FolderItem>().Select(x => x.Folder).ToArray<object>());
        }

        private IEnumerable<S3Folder> Folders
        {
            get { return Model.Items.Cast<S3Folder>(); }
        }

        /// <summary>
        /// The ACL of a folder is the ACL of its placeholder object.
        /// </summary>
        public async Task LoadPermissionsAsync(object item)
        {
            var folder = (S3Folder)item;
            var acl = await Task.Run(() => folder.Bucket.GetObjectReference(folder.Prefix).GetAclAsync());
            Model.SetAcl(acl);
        }

        /// <summary>
        /// Sums the sizes of all objects below the folders.
        /// </summary>
        public async Task CalcLength(Action updateCallback, Func<bool> cancelCallback)
        {
            var context = SynchronizationContext.Current;
            var token = new CancellationTokenSource();
            try
            {
                await Task.Run(async () =>
                {
                    foreach (var folder in Folders.ToList())
                    {
                        var items = await folder.ListObjectsAsync(true, true);
                        var length = items.OfType<S3Object>().Sum(x => x.Properties.Length.GetValueOrDefault());
                        context.Send(delegate
                        {
                            if (cancelCallback() || Model == null)
                            {
                                token.Cancel();
                                return;
                            }
                            Model.CalcLength = Model.CalcLength.GetValueOrDefault() + length;
                            updateCallback();
                        }, null);
                        token.Token.ThrowIfCancellationRequested();
                    }
                }, token.Token);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (!token.IsCancellationRequested)
                {
                    if (!Model.CalcLength.HasValue)
                        Model.CalcLength = 0;
                    updateCallback();
                }
                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the save was cancelled; false when it ran, or nothing was modified.
        /// </summary>
        public async Task<bool> SaveModel(OperationsProgressDialog dialog, ICloudItem parent)
        {
            var canceled = false;

            if (Model.IsModified)
            {
                var context = SynchronizationContext.Current;
                var folders = Folders.ToList();
                var token = new CancellationTokenSource();

                try
                {
                    if (Model.DefAttrModified && folders.Count == 1)
                    {
                        IoC.Resolve<DefaultAttributesManager>().Set(new FolderItem(folders[0]), new DefaultAttributes
                        {
                            ContentType = Model.DefAttrContentType,
                            ContentEncoding = Model.DefAttrContentEncoding,
                            ContentLanguage = Model.DefAttrContentLanguage,
                            CacheControl = Model.DefAttrCacheControl,
                            ContentDisposition = Model.DefAttrContentDisposition
                        });
                        Model.SetDefAttrContentType(Model.DefAttrContentType);
                        Model.SetDefAttrContentEncoding(Model.DefAttrContentEncoding);
                        Model.SetDefAttrContentLanguage(Model.DefAttrContentLanguage);
                        Model.SetDefAttrCacheControl(Model.DefAttrCacheControl);
                        Model.SetDefAttrContentDisposition(Model.DefAttrContentDisposition);
                    }

                    if (Model.PropertiesModified || Model.AclModified)
                    {
                        await Task.Run(async delegate
                        {
                            var objects = new List<S3Object>();
                            foreach (var folder in folders)
                            {
                                objects.AddRange((await folder.ListObjectsAsync(false, true)).OfType<S3Object>());
                                if (Model.AclModified)
                                {
                                    // The placeholder carries the folder's own ACL.
                                    objects.Add(folder.Bucket.GetObjectReference(folder.Prefix));
                                }
                            }
                            objects = objects.Distinct().ToList();

                            context.Send(delegate
                            {
                                dialog.TotalCount = (ulong)objects.Count;
                                dialog.TotalValue = 100;
                                dialog.Mode = OperationMode.Run;
                                if (TaskDialogMessageBox.Show(dialog.Handle, Resources.ApplyAttributesObjects, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                                    token.Cancel();
                            }, null);
                            token.Token.ThrowIfCancellationRequested();

                            await ParallelHelper.ForEachAsync(Enumerable.Range(0, objects.Count), TaskHelper.Dop, async delegate (int index)
                            {
                                var obj = objects[index];
                                context.Send(delegate
                                {
                                    dialog.ItemPath = string.Format("{0}:{1}", parent.Name, obj.Path);
                                    dialog.Value = dialog.Count * 100 / (ulong)objects.Count;
                                    dialog.Count++;
                                    if (dialog.IsCancelled)
                                        token.Cancel();
                                }, null);
                                token.Token.ThrowIfCancellationRequested();

                                if (Model.PropertiesModified && !obj.IsPlaceholder)
                                {
                                    await obj.GetPropertiesAsync();
                                    var properties = new ObjectProperties("properties")
                                    {
                                        ContentType = Model.ContentTypeModified ? Model.ContentType : obj.Properties.ContentType,
                                        ContentEncoding = Model.ContentEncodingModified ? Model.ContentEncoding : obj.Properties.ContentEncoding,
                                        ContentLanguage = Model.ContentLanguageModified ? Model.ContentLanguage : obj.Properties.ContentLanguage,
                                        CacheControl = Model.CacheControlModified ? Model.CacheControl : obj.Properties.CacheControl,
                                        ContentDisposition = Model.ContentDispositionModified ? Model.ContentDisposition : obj.Properties.ContentDisposition,
                                        Metadata = obj.Properties.Metadata
                                    };
                                    await obj.SetPropertiesAsync(properties);
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(obj));
                                }
                                if (Model.AclModified && (!obj.IsPlaceholder || await obj.ExistsAsync()))
                                {
                                    await obj.SetAclAsync(Model.Acl);
                                }
                            }, token.Token);

                            if (Model.PropertiesModified)
                                Model.ResetProperties();
                            if (Model.AclModified)
                                Model.SetAcl(Model.Acl);
                        }, token.Token);
                    }
                }
                finally
                {
                    if (token.IsCancellationRequested)
                        canceled = true;

                    token.Dispose();
                }
                Model.IsModified = false;
            }

            return canceled;
        }
    }
}
