/*
 * Backs a bucket properties dialog. The constructor fills a BucketPropertiesModel from the
 * selected buckets, and the Load methods fetch each group of settings (ACL, requester pays and
 * versioning, website, logging, tags) on the thread pool and store them through the model's
 * setters. CalcLength adds up object sizes in the background, and SaveModel writes the changes
 * back. Background work updates the UI, the model and the progress dialog through the
 * SynchronizationContext captured when each method starts. Both CalcLength and SaveModel use a
 * shared CancellationTokenSource to stop the work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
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
    /// Called on the UI thread: the long-running methods capture SynchronizationContext.Current and
    /// later call Send on it, so they need a context to be present.
    /// </summary>
    class BucketPropertiesController
    {
        public BucketPropertiesModel Model { get; private set; }

        /// <summary>
        /// The array must hold at least one item, and every item must be a BucketItem, or the cast
        /// in the Select throws. The first item supplies the read-only flag and is handed to the
        /// model separately from the full bucket list.
        /// </summary>
        public BucketPropertiesController(ICloudItem[] items)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }

            Model = new BucketPropertiesModel(items[0].StorageAccount.IsReadOnly);
            Model.SetItems(items[0], items.Select(x => ((BucketItem)x).Bucket).ToArray());
        }

        public async System.Threading.Tasks.Task LoadPermissionsAsync(S3Bucket bucket)
        {
            // The S3 call runs on the thread pool. The await resumes on the caller's context, so
            // Model.SetAcl runs there.
            var acl = await System.Threading.Tasks.Task.Run(async () => await bucket.GetAclAsync());                            
            Model.SetAcl(acl);
        }

        public async System.Threading.Tasks.Task LoadAdvancedPropertiesAsync(S3Bucket bucket)
        {
            // Two calls are made one after the other in a single background task, and their
            // results are joined in an anonymous object. If either call throws, nothing is written
            // to the model.
            var properties = await System.Threading.Tasks.Task.Run(async () =>
                {
                    var payment = await bucket.GetRequesterPaysAsync();
                    var mfa = await bucket.GetVersioningAsync();

                    return new { RequesterPays = payment, mfa.EnableMfaDelete, VersioningStatus = mfa.Status };
                });
                
            Model.SetRequesterPays(properties.RequesterPays);
            Model.SetMfaDelete(properties.EnableMfaDelete);                
            // Only the Enabled status counts as versioning on; any other status, including
            // Suspended, sets it to false.
            Model.SetVersioning((properties.VersioningStatus == S3VersioningStatus.Enabled));
        }

        public async System.Threading.Tasks.Task LoadWebsiteAsync(S3Bucket bucket)
        {
            var config = await System.Threading.Tasks.Task.Run(async () => await bucket.GetWebsiteAsync());                        
            Model.SetWebsiteConfig(config); 
        }
        
        /// <summary>
        /// Lists every bucket in the account along with the logging config. The list goes back to
        /// the caller and is not stored in the model.
        /// </summary>
        public async System.Threading.Tasks.Task<IEnumerable<S3Bucket>> LoadLoggingAsync(S3Bucket bucket)
        {
            var properties = await System.Threading.Tasks.Task.Run(async () =>
                {
                    var config = await bucket.GetLoggingAsync();
                    var buckets = await new S3Storage(bucket.Account).ListBucketsAsync();
                    return new { Config = config, Buckets = buckets };
                });
                                 
            Model.SetLoggingConfig(properties.Config);
            return properties.Buckets;
        }

        public async System.Threading.Tasks.Task LoadMetadataAsync(S3Bucket bucket)
        {
            var metadata = await System.Threading.Tasks.Task.Run(async () => await bucket.GetTagsAsync());            
            Model.SetMetadata(metadata);
        }

        /// <summary>
        /// Calls updateCallback once before starting and again at the end, unless the run was
        /// cancelled. Errors and cancellation are both swallowed, so the returned task always
        /// completes normally.
        /// </summary>
        public async System.Threading.Tasks.Task CalcLength(System.Action updateCallback, Func<bool> cancelCallback)
        {
            updateCallback();

            var token = new CancellationTokenSource();
            var context = SynchronizationContext.Current;
            // Takes a copy of the item reference before the work starts, so the background loop
            // iterates this array.
            var items = Model.Items;
            try
            {
                await System.Threading.Tasks.Task.Run(async () =>
                {
                    foreach (var bucket in items)
                    {
                        long length = 0;
                        // Passing false gets a flat list. Placeholder objects are skipped, and an
                        // object with no Length counts as 0.
                        var children = await bucket.ListObjectsHierarchyAsync(false);
                        foreach (var obj in children.OfType<S3Object>())
                        {
                            if (!obj.IsPlaceholder)
                            {
                                length += obj.Properties.Length ?? 0;
                            }
                        }

                        // A bucket whose total is zero makes no UI call. In that case
                        // cancelCallback is not checked for that bucket; only the token is. For
                        // example, with buckets of 100 and 0 bytes, CalcLength goes from null to
                        // 100 and stays there.
                        if (length > 0)
                        {
                            // Send blocks until the UI thread has run the delegate. The token
                            // check after it therefore sees any Cancel made inside.
                            context.Send(_ =>
                            {
                                if (!token.IsCancellationRequested)
                                {
                                    if (!cancelCallback() && Model != null)
                                    {
                                        Model.CalcLength = (Model.CalcLength ?? 0) + length;
                                    }
                                    else
                                    {
                                        token.Cancel();
                                    }
                                }
                            }, null);
                        }

                        token.Token.ThrowIfCancellationRequested();
                    }
                }, token.Token);
            }
            catch (Exception)
            {
                // Ignore any error            
            }
            finally
            {
                // This also runs after a failure that did not cancel. A bucket list whose total
                // was never added to still ends with CalcLength at 0 instead of null.
                if (!token.IsCancellationRequested)
                {
                    if (Model.CalcLength == null)
                    {
                        Model.CalcLength = 0;
                    }
                    updateCallback();
                }

                token.Dispose();
            }
        }

        /// <summary>
        /// Returns true when the token was cancelled, whether by the dialog, by the user declining
        /// the prompt, or by a ThrowIfCancellationRequested. Exceptions other than cancellation are
        /// not caught; they reach the caller after the finally block has run.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> SaveModel(OperationsProgressDialog dialog)
        {
            var canceled = false;
            if (Model.IsModified)
            {
                var buckets = Model.Items;
                var context = SynchronizationContext.Current;
                var token = new CancellationTokenSource();
                try
                {
                    await System.Threading.Tasks.Task.Run(async () =>
                   {
                       // Object-level changes come first and are applied to every non-placeholder
                       // object in every selected bucket. ACL changes reach objects only when
                       // PermissionsApplyAll is set.
                       if (Model.PropertiesModified || (Model.AclModified && Model.PermissionsApplyAll))
                       {
                           var workItems = new List<S3Object>();
                           foreach (var item in buckets)
                           {
                               var tempItems = await item.ListObjectsHierarchyAsync(false);

                               foreach (var temp in tempItems.OfType<S3Object>())
                               {
                                   if (!temp.IsPlaceholder)
                                   {
                                       workItems.Add(temp);
                                   }
                               }

                               token.Token.ThrowIfCancellationRequested();
                           }

                           context.Send(_ =>
                           {
                               dialog.TotalSize = (ulong)workItems.Sum(y => y.Properties.Length ?? 0);
                               dialog.TotalCount = (ulong)workItems.Count;
                               dialog.TotalValue = 100;
                               dialog.Mode = OperationMode.Run;
                               dialog.ShowsTimeRemaining = true;

                               // With more than one bucket selected, the user has to confirm. Any
                               // answer other than Yes cancels the whole save before a single
                               // object or bucket setting is written.
                               if ((buckets.Length > 1) && (TaskDialogMessageBox.Show(dialog.Handle, Resources.ApplyAttributesBuckets, Resources.CloudXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes))
                               {
                                   token.Cancel();
                               }
                           }, null);

                           token.Token.ThrowIfCancellationRequested();

                           // Objects are processed concurrently with degree TaskHelper.Dop. The
                           // progress calls are still serialized, because each worker goes through
                           // Send on the UI thread.
                           await ParallelHelper.ForEachAsync(Enumerable.Range(0, workItems.Count), TaskHelper.Dop, async index =>
                            {
                                var obj = workItems[index];

                                context.Send(_ =>
                                {
                                    dialog.ItemPath = string.Format("{0}:{1}", obj.Bucket.Name, obj.Path);
                                    // Value is computed before Count goes up, so it shows the
                                    // share of work already done. With 4 objects the values are 0,
                                    // 25, 50 and 75.
                                    dialog.Value = (dialog.Count * 100) / ((ulong)workItems.Count);
                                    dialog.Count++;

                                    if (dialog.IsCancelled)
                                    {
                                        token.Cancel();
                                    }
                                }, null);

                                token.Token.ThrowIfCancellationRequested();

                                // Objects that no longer exist are skipped. Each property field
                                // takes the model's value only if that field was changed, and
                                // otherwise keeps the object's current value.
                                if (Model.PropertiesModified && (await obj.ExistsAsync()))
                                {
                                    await obj.SetPropertiesAsync(new ObjectProperties("properties")
                                    {
                                        ContentType = (Model.ContentTypeModified ? Model.ContentType : obj.Properties.ContentType),
                                        ContentEncoding = (Model.ContentEncodingModified ? Model.ContentEncoding : obj.Properties.ContentEncoding),
                                        ContentLanguage = (Model.ContentLanguageModified ? Model.ContentLanguage : obj.Properties.ContentLanguage),
                                        CacheControl = (Model.CacheControlModified ? Model.CacheControl : obj.Properties.CacheControl),
                                        ContentDisposition = (Model.ContentDispositionModified ? Model.ContentDisposition : obj.Properties.ContentDisposition)
                                    });
                                }

                                if (Model.AclModified && Model.PermissionsApplyAll)
                                {
                                    await obj.SetAclAsync(Model.Acl);
                                }

                                // Every processed object raises a change notification, whether or
                                // not any setter was called for it.
                                NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, new ObjectItem(obj));
                            }, token.Token);
                       }

                       //
                       // Save changes
                       //                    
                       var bucket = Model.Items[0];

                       context.Send(_ =>
                           {
                               dialog.TotalCount = 1;
                               dialog.Mode = OperationMode.Run;
                               dialog.ItemPath = string.Format("{0}:{1}", bucket.Name, Resources.Root);

                               if (dialog.IsCancelled)
                               {
                                   token.Cancel();
                               }
                           }, null);

                       token.Token.ThrowIfCancellationRequested();

                       if (Model.AclModified)
                       {
                           await bucket.SetAclAsync(Model.Acl);
                           // Each save passes the value it just wrote back through the same setter
                           // the load methods use.
                           Model.SetAcl(Model.Acl);
                       }

                       if (Model.LoggingConfigModified)
                       {
                           //
                           // Set the bucket ACL before setting the logging because the target must explicitly
                           // be given permissions to log stuff
                           // 
                           if (Model.LoggingConfig != null)
                           {
                               var target = new S3Bucket(bucket.Account, new BucketProperties(Model.LoggingConfig.BucketName));
                               var acl = await target.GetAclAsync();
                               if (acl != null)
                               {
                                   // Each missing log-delivery grant (Write and ReadACP) is added.
                                   // The target ACL is written back only if at least one grant was
                                   // added, which avoids a request when both are already there.
                                   var modified = false;

                                   var writeGrant = new S3Grant(new S3Grantee { Uri = "http://acs.amazonaws.com/groups/s3/LogDelivery" }) { Permission = S3Permission.Write };
                                   if (!acl.Grants.Contains(writeGrant))
                                   {
                                       modified = true;
                                       acl.Grants.Add(writeGrant);
                                   }

                                   var readAcpGrant = new S3Grant(new S3Grantee { Uri = "http://acs.amazonaws.com/groups/s3/LogDelivery" }) { Permission = S3Permission.ReadACP };
                                   if (!acl.Grants.Contains(readAcpGrant))
                                   {
                                       modified = true;
                                       acl.Grants.Add(readAcpGrant);
                                   }

                                   if (modified)
                                   {
                                       await target.SetAclAsync(acl);
                                   }
                               }
                           }

                           await bucket.SetLoggingAsync(Model.LoggingConfig);
                           Model.SetLoggingConfig(Model.LoggingConfig);
                       }

                       if (Model.WebsiteConfigModified)
                       {
                           await bucket.SetWebsiteAsync(Model.WebsiteConfig);
                           Model.SetWebsiteConfig(Model.WebsiteConfig);
                       }

                       if (Model.MetadataModified)
                       {
                           await bucket.SetTagsAsync(Model.Metadata);
                           Model.SetMetadata(Model.Metadata);
                       }

                       if (Model.RequesterPaysModified)
                       {
                           await bucket.SetRequesterPaysAsync(Model.RequesterPays);
                           Model.SetRequesterPays(Model.RequesterPays);
                       }

                       if (Model.VersioningModified)
                       {
                           // MfaDelete is always sent with the versioning status. Turning
                           // versioning off sends Suspended, the only other value used here.
                           await bucket.SetVersioningAsync(new S3VersioningConfig
                               {
                                   EnableMfaDelete = Model.MfaDelete,
                                   Status = (Model.Versioning ? S3VersioningStatus.Enabled : S3VersioningStatus.Suspended)
                               });

                           Model.SetVersioning(Model.Versioning);
                       }
                   }, token.Token);

                    // Reached only when the whole background task succeeds. After a cancellation
                    // or a failure the model stays modified, so it can be saved again.
                    Model.IsModified = false;
                }
                finally
                {
                    if (token.IsCancellationRequested)
                    {
                        canceled = true;
                    }

                    token.Dispose();
                }
            }

            return canceled;
        }
    }
}
