/*
 * Shows property and creation dialogs for blob storage items, and expands selections of cloud
 * items or local paths into flat lists while reporting counts and byte totals through callbacks.
 * ShowProperties picks an account, mount or blob form based on the selection. DiscoverAsync lists
 * blobs under containers, folders and mount folders and reports each top-level item's own totals.
 * DiscoverFiles walks local paths recursively and chains callbacks so that the outermost caller
 * sees cumulative totals and can abort. ParseUri turns a blob endpoint URI into an account and a
 * path.
 */
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Mount;
using TalraRo.CloudXplorer.AzureBlobs.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Caching;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Interop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    public partial class StorageManager : IStorageManager
    {
        /// <summary>
        /// The array is static, so every StorageManager instance shares these same two ColumnHeader
        /// objects for blob type and content type.
        /// </summary>
        private static ColumnHeader[] CustomColumns =
        {
            new ColumnHeader { Width = 75, Name = "BlobType", TextAlign = HorizontalAlignment.Right, Text = Properties.Resources.ColumnBlobType },
            new ColumnHeader { Width = 110, Name = "ContentType", Text = Properties.Resources.ColumnContentType }
        };

        public virtual void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            // If even one selected item cannot show properties, the whole request is dropped
            // without any message.
            if (items == null || items.Length == 0 || !items.All(x => CanShowProperties(x)))
            {
                return;
            }

            // Only the first item is tested, so when it is an account the rest of the selection is
            // ignored.
            var accountItem = items[0] as AccountItem;
            if (accountItem != null)
            {
                var form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo) { ShowInTaskbar = true };
                // The account is updated only when the form closes with OK; a cancel or a null
                // model leaves the stored account as it is.
                form.FormClosed += (_, e) =>
                {
                    if (form.DialogResult == DialogResult.OK)
                    {
                        var accountInfo = form.Controller.Model.ToStorageAccountInfo();

                        if (accountInfo != null)
                        {
                            var account = new StorageAccount(accountInfo, StorageAccountType.AzureBlobs);
                            // The cast requires the item's account to be a StorageAccount; the old
                            // account is replaced first, then views are told to swap the old
                            // AccountItem for one wrapping the new account.
                            IoC.Resolve<IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, account);
                            NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem, new AccountItem(account));
                        }
                    }
                };

                FormHelper.ShowForm(ApplicationHelper.HandleRef, form);

                return;
            }

            // A single mount item anywhere in the selection sends the whole selection to the mount
            // properties form.
            if (items.Any(x => x is IMountItem))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new MountItemPropertiesForm(items));
            }
            else
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new BlobPropertiesForm(items));
            }
        }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            // Unlike ShowProperties, this form is parented to the caller's owner handle rather
            // than the application handle.
            FormHelper.ShowForm(owner, new CreateNewContainerForm(parent));
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        public async Task<List<ICloudItem>> DiscoverAsync(HandleRef owner, ICloudItem[] items, ListBehavior behavior, CancellationToken token, Action<ulong, ulong> callback)
        {
            // The callback gets only each top-level item's own increment, not a running total. For
            // example, a folder holding blobs of 10, 20 and 30 bytes plus one placeholder reports
            // (3, 60), yet adds four items when placeholders are kept.
            bool skipPlaceholder = behavior.HasFlag(ListBehavior.SkipPlaceholders);
            bool expandContainers = behavior.HasFlag(ListBehavior.ExpandContainers);

            var result = new List<ICloudItem>();

            foreach (var item in items)
            {
                ulong increment = 0, incrementSize = 0;

                if (item is ContainerItem)
                {
                    // Without ExpandContainers the container itself is passed through and reports
                    // (0, 0).
                    if (expandContainers)
                    {
                        foreach (var x in (await ((ContainerItem)item).Container.ListBlobsHierarchyAsync(ListInclude.None)).OfType<Blob>())
                        {
                            if (!skipPlaceholder || !x.IsPlaceholder)
                            {
                                // Special-purpose blobs are filtered out here, while the folder
                                // branch below does not test for them.
                                if (!x.IsSpecialPurpose)
                                {
                                    result.Add(new BlobItem(x));

                                    // Kept placeholders are still added to the result but are
                                    // never counted or sized.
                                    if (!x.IsPlaceholder)
                                    {
                                        increment++;
                                        incrementSize += (ulong)x.Properties.Length;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        result.Add(item);
                    }
                }
                else if (item is BlobItem)
                {
                    result.Add(item);

                    increment++;
                    incrementSize += (ulong)item.Size.GetValueOrDefault();
                }
                else if (item is FolderItem)
                {
                    foreach (var x in (await ((FolderItem)item).Folder.ListBlobsHierarchyAsync(ListInclude.None)).OfType<Blob>())
                    {
                        if (!skipPlaceholder || !x.IsPlaceholder)
                        {
                            result.Add(new BlobItem(x));

                            if (!x.IsPlaceholder)
                            {
                                increment++;
                                incrementSize += (ulong)x.Properties.Length;
                            }
                        }
                    }
                }
                else if (item is MountBlobItem)
                {
                    result.Add(item);

                    increment++;
                    // Size is read with .Value, so a mount blob item must carry a size.
                    incrementSize += (ulong)((MountBlobItem)item).MountInfo.Size.Value;
                }
                else if (item is MountFolderItem)
                {
                    var path = ((MountFolderItem)item).MountInfo.Prefix;
                    // Files plus FlattenHierarchy returns every file beneath the prefix in one
                    // list, and the token lets the mount listing itself cancel.
                    foreach (var x in await ((MountFolderItem)item).MountPoint.ListAsync(path, ListBehavior.Files | ListBehavior.FlattenHierarchy, token))
                    {
                        result.Add(x);

                        increment++;
                        incrementSize += (ulong)x.Size.GetValueOrDefault();
                    }
                }

                if (callback != null)
                {
                    callback(increment, incrementSize);
                }

                // Cancellation is checked only between top-level items, after that item's progress
                // has been reported.
                token.ThrowIfCancellationRequested();
            }

            return result;
        }

        /// <summary>
        /// Returns files and directories with each directory placed ahead of its contents. The
        /// callback receives cumulative totals and returns true to abort, in which case null is
        /// returned at every level.
        /// </summary>
        private static List<FileSystemInfo> DiscoverFiles(string[] items, Func<ulong, ulong, bool> callback)
        {
            ulong totalCount = 0, totalSize = 0;

            var result = new List<FileSystemInfo>();

            foreach (var path in items)
            {
                try
                {
                    var fileInfo = new FileInfo(path);

                    // FileSystemInfo.Attributes reads as -1 for a missing path, so missing paths
                    // fall through to the directory branch, where enumeration throws and is
                    // logged.
                    if (fileInfo.Attributes > 0 && !fileInfo.Attributes.HasFlag(FileAttributes.Directory))
                    {
                        result.Add(fileInfo);

                        totalCount++;
                        totalSize += (ulong)fileInfo.Length;

                        continue;
                    }

                    var directoryInfo = new DirectoryInfo(path);

                    // Add the current directory
                    result.Add(directoryInfo);

                    // Discovery recursive
                    ulong baseCount = totalCount, baseSize = totalSize;
                    var discovery = DiscoverFiles(directoryInfo.GetFileSystemInfos().Select(x => x.FullName).ToArray(), (count, size) =>
                        {
                            // The child call reports its own running totals, which are added to this
                            // level's totals from before the walk before asking the outer callback whether to stop.
                            totalCount = baseCount + count;
                            totalSize = baseSize + size;

                            // Stop running if a user aborted
                            return callback(totalCount, totalSize);
                        });

                    // If a user aborted, return null
                    if (discovery == null)
                    {
                        // A null result from the child means an abort, which is passed straight up
                        // without the final callback.
                        return null;
                    }

                    result.AddRange(discovery);
                }
                catch (Exception ex)
                {
                    // A failing path is logged and skipped, and the loop carries on with the next
                    // one.
                    Log.Exception(ex);
                }
            }

            // Each level reports its final totals once more, so an abort can also take effect
            // after all items are walked.
            if (callback(totalCount, totalSize))
            {
                return null;
            }

            return result;
        }

        public virtual IStorageAccount ParseUri(string value, out string path)
        {
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri))
            {
                // Only hosts under these three blob endpoint suffixes are recognised; any other
                // URI, or a relative one, yields null for both the account and the path.
                if (uri.Host.EndsWith(".blob.core.windows.net", StringComparison.OrdinalIgnoreCase) ||
                    uri.Host.EndsWith(".blob.core.chinacloudapi.cn", StringComparison.OrdinalIgnoreCase) ||
                    uri.Host.EndsWith(".blob.core.usgovcloudapi.net", StringComparison.OrdinalIgnoreCase))
                {
                    path = uri.PathAndQuery;
                    return new StorageAccount(new StorageAccountInfo(uri.Host.Split(new[] { "." }, StringSplitOptions.RemoveEmptyEntries)[0]), StorageAccountType.AzureBlobs);
                }
            }

            path = null;
            return null;
        }

        public string GetFullName(ICloudItem item)
        {
            // The full name is just the item's Name, with no parent prefix added.
            return item.Name;
        }
    }
}
