/*
 * Handles the Google Storage manager's property, creation and drag-and-drop requests, mostly by
 * choosing which form or storage operation fits the items involved. ShowProperties and the
 * CreateNew methods only open dialogs, and account edits are saved when the account dialog closes.
 * GetDragDropEffects decides whether a drop onto a target is allowed. Drag packages dragged items
 * into clipboard formats, and DropAsync reads those formats back to run copy, move or upload.
 * GetContainer and GetChild build bucket and folder item wrappers from a parent-child path without
 * contacting storage.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.UI;
using IoC = TalraRo.CloudXplorer.Common.IoC;
using IDataObject = System.Windows.Forms.IDataObject;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    public partial class GsStorageManager : IStorageManager
    {
        #region IStorageProvider Members

        public void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            // Nothing opens unless every selected item passes CanShowProperties, so one
            // unsupported item blocks the whole selection.
            if (items == null || items.Length == 0 || !items.All(x => CanShowProperties(x)))
            {
                return;
            }

            // Only the first item is checked for being an account; if it is, the account dialog
            // opens and any other selected items are ignored.
            var accountItem = items[0] as AccountItem;

            if (accountItem != null)
            {
                var form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo) { ShowInTaskbar = true };
                
                // The handler is attached before the form is shown, so the close is always seen;
                // cancelling or closing without OK leaves the account unchanged.
                form.FormClosed += (sender, e) =>
                  {
                      if (form.DialogResult == DialogResult.OK)
                      {
                          var accountInfo = form.Controller.Model.ToStorageAccountInfo();

                          if (accountInfo != null)
                          {
                              var account = new StorageAccount(accountInfo, StorageAccountType.GoogleStorage);

                              // The old account is replaced by a newly built one, and listeners
                              // are told the old AccountItem changed into a new one wrapping it.
                              IoC.Resolve<IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, account);
                              NotificationManager.ChangeNotify(NotificationEvent.ItemChanged, accountItem, new AccountItem(account));
                          }
                      }
                  };

                FormHelper.ShowForm(ApplicationHelper.HandleRef, form);

                return;
            }

            // The checks run in a fixed order, so a mixed selection takes the first match: a
            // folder plus an object opens the folder form, and any mount item wins over all.
            if (items.Any(x => x is IMountItem))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new MountItemPropertiesForm(items));

                return;
            }

            if (items.Any(x => x is FolderItem))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new FolderPropertiesForm(items));

                return;
            }

            if (items.Any(x => x is BucketItem))
            {
                FormHelper.ShowForm(ApplicationHelper.HandleRef, new BucketPropertiesForm(items));

                return;
            }

            // Reached only when the selection holds no account first item, mount item, folder or
            // bucket.
            FormHelper.ShowForm(ApplicationHelper.HandleRef, new ObjectPropertiesForm(items));
        }

        public void CreateNewContainer(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            FormHelper.ShowForm(owner, new CreateNewBucketForm(parent));
        }

        public void CreateNewFolder(HandleRef owner, ICloudItem parent)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            FormHelper.ShowForm(owner, new CreateNewFolderForm(parent));
        }

        /// <summary>
        /// Refuses a drop by returning None; otherwise returns Move or Copy, limited to the effects
        /// the source allows.
        /// </summary>
        public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
        {
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }

            // Accounts, read-only accounts, read-only mount points and items inside read-only
            // mount points never accept drops.
            if (target == null || target is AccountItem)
            {
                return DragDropEffects.None;
            }

            if (target.StorageAccount.IsReadOnly)
            {
                return DragDropEffects.None;
            }

            if (target is IMountPoint)
            {
                if (((IMountPoint)target).IsReadOnly)
                {
                    return DragDropEffects.None;
                }
            }

            if (target is IMountItem)
            {
                if (((IMountItem)target).GetMountPoint().IsReadOnly)
                {
                    return DragDropEffects.None;
                }
            }

            // Drag adds this format when mount items are dragged, so they cannot be dropped back
            // into storage.
            if (data.GetDataPresent(CFSTR_DOWNLOADONLY))
            {
                return DragDropEffects.None;
            }

            if (data.GetDataPresent(typeof(ICloudItem[])))
            {
                var sourceItems = data.GetData(typeof(ICloudItem[])) as ICloudItem[];

                if (sourceItems != null && sourceItems.Length != 0)
                {
                    // Only the first source item's account is compared, so a selection is treated
                    // as coming from one account.
                    if (target.StorageAccount.Type != sourceItems[0].StorageAccount.Type)
                    {
                        return DragDropEffects.None;
                    }

                    if (target.StorageAccount.Equals(sourceItems[0].StorageAccount))
                    {
                        if (target.Equals(sourceItems[0].GetParent()))
                        {
                            // Source parent is same as target - only Blobs are allowed because they can be created.

                            if (sourceItems.Any(x => !(x is ICloudBlobItem)))
                            {
                                return DragDropEffects.None;
                            }
                        }

                        // Move ALL items to a parent-root is not allowed.

                        var parents = new List<ICloudItem>(new[] { target });
                        ICloudItem parent = target.GetParent();

                        while (parent != null)
                        {
                            parents.Add(parent);
                            parent = parent.GetParent();
                        }

                        foreach (var item in sourceItems)
                        {
                            if (!(item is StorageItemBase))
                            {
                                // Mostly this should not happen, except, the tree view allows multiple selection, and can include non-storage items
                                return DragDropEffects.None;
                            }

                            // A non-blob item may not be dropped onto itself or any of its
                            // descendants: dragging folder a/ onto a/b/ finds a/ among the parents
                            // and returns None.
                            if (!(item is ICloudBlobItem) && parents.Contains(item))
                            {
                                return DragDropEffects.None;
                            }
                        }
                    }
                }
                else
                {
                    return DragDropEffects.None;
                } 
            }
            else if (!data.GetDataPresent(DataFormats.FileDrop))
            {
                // Virtual file streams are accepted only if the source supports asynchronous
                // transfer; any other format without FileDrop is refused.
                if (data.GetDataPresent("FileGroupDescriptorW"))
                {
                    if (!DragDropHelper.IsAsync(data))
                    {
                        // Async support required
                        return DragDropEffects.None;
                    }
                }
                else
                {
                    return DragDropEffects.None;
                }
            }

            // Bit 4 of the key state is the Shift key: Shift asks for Move, otherwise Copy. If
            // Shift is held but only Copy is allowed, the AND gives None.
            return allowedEffects & ((keyState & 4) == 4 ? DragDropEffects.Move : DragDropEffects.Copy);
        }

        /// <summary>
        /// Returns null, meaning nothing to drag, for an empty selection or one containing any
        /// account or bucket.
        /// </summary>
        public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
        {
            if (items == null || items.Length == 0 || items.Any(x => x is AccountItem || x is BucketItem))
            {
                // Account and bucket drag and drop is silently ignored.

                return null;
            }

            // The items travel under their array type's name so that GetDragDropEffects and
            // DropAsync can read them back with typeof(ICloudItem[]). The effect values are 4-byte
            // integers, 1 being copy, and the FileDrop paths are each item's name joined to
            // hdropTarget.
            var dragData = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),

                new KeyValuePair<string, object>(CFSTR_PREFERREDDROPEFFECT, new MemoryStream(BitConverter.GetBytes(1))),
                new KeyValuePair<string, object>(CFSTR_DROPEFFECT, new MemoryStream(BitConverter.GetBytes(1))),
                new KeyValuePair<string, object>(DataFormats.FileDrop, items.Select(x => Path.Combine(hdropTarget, x.Name)).ToArray())
            };

            if (items.Any(x => x is IMountItem))
            {
                // Marks mount-item drags as download-only, which GetDragDropEffects later refuses.
                dragData.Add(new KeyValuePair<string, object>(CFSTR_DOWNLOADONLY, new MemoryStream(BitConverter.GetBytes(1))));
            }

            return dragData.ToArray();
        }

        /// <summary>
        /// Formats are tried in order: cloud items first, then file paths, then virtual file
        /// streams; a data object with none of them does nothing.
        /// </summary>
        public async Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
        {
            if (dataObj == null)
            {
                throw new ArgumentNullException("dataObj");
            }

            if (dataObj.GetDataPresent(typeof(ICloudItem[])))
            {
                // Move or copy cloud items

                var items = dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[];

                if (items != null && items.Length != 0)
                {
                    // Any Move flag in the effects makes this a move; otherwise the items are
                    // copied.
                    await CopyMoveAsync(owner, items, target, effects.HasFlag(DragDropEffects.Move) ? StorageOperationType.Move : StorageOperationType.Copy);
                }
            }
            else if (dataObj.GetDataPresent(DataFormats.FileDrop))
            {
                // Upload or copy files and folders

                var fileList = dataObj.GetData(DataFormats.FileDrop) as string[];

                if (fileList != null && fileList.Length != 0)
                {
                    var behavior = UploadBehavior.None;

                    // For an asynchronous source the upload is flagged asynchronous and the source
                    // is told the operation has started before uploading begins.
                    if (DragDropHelper.IsAsync(dataObj))
                    {
                        behavior |= UploadBehavior.Asynchronous;

                        var iAsync = DragDropHelper.GetAsync(dataObj);

                        if (iAsync != null)
                        {
                            iAsync.StartOperation(IntPtr.Zero);
                        }
                    }

                    if (effects.HasFlag(DragDropEffects.Move))
                    {
                        behavior |= UploadBehavior.Move;
                    }

                    // A Move effect adds the Move behavior to the upload.
                    await UploadAsync(owner, fileList, target, behavior, false);
                }
            }
            else if (dataObj.GetDataPresent("FileGroupDescriptorW"))
            {
                // Handle 'paste' and 'drop' of file streams.

                try
                {
                    var data = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;

                    if (data != null)
                    {
                        // Only descriptors whose attributes value is above zero are uploaded; if
                        // none remain, nothing happens.
                        var descriptors = DragDropHelper.EnumDescriptors(data).Where(x => x.FileAttributes > 0).ToArray();

                        if (descriptors.Length != 0)
                        {
                            // The async operation is started before uploading to avoid premature cleanup.

                            var async = DragDropHelper.GetAsync(dataObj);

                            // Without an asynchronous interface the streams are not uploaded at
                            // all.
                            if (async != null)
                            {
                                async.StartOperation(IntPtr.Zero);

                                await UploadAsync(owner, dataObj, descriptors, target);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Failures are logged and not rethrown, so the returned task still completes
                    // normally.
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Finds the bucket an item belongs to: null for an account, the item itself for a bucket,
        /// and a new BucketItem for a folder or object.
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
                return new BucketItem(((FolderItem)item).Folder.Bucket);
            }

            // Any item that is not an account, container or folder is cast to ObjectItem, and the
            // cast throws for any other type.
            return new BucketItem(((ObjectItem)item).Object.Bucket);
        }

        /// <summary>
        /// Builds a child item from its name alone: a bucket under an account, or a folder under a
        /// bucket or folder; any other parent gives null.
        /// </summary>
        public ICloudItem GetChild(ICloudItem parent, string name)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("item");
            }

            if (parent is ICloudAccountItem)
            {
                return new BucketItem(new GsBucket(((AccountItem)parent).StorageAccount, new BucketProperties(name)));
            }

            if (parent is ICloudContainerItem)
            {
                // TrimEnd removes every trailing slash and one is added back, so "photos//" and
                // "photos" both become the prefix "photos/".
                return new FolderItem(new GsFolder(((BucketItem)parent).Bucket, name.TrimEnd('/') + '/'));
            }

            if (parent is ICloudFolderItem)
            {
                GsFolder sFolder = ((FolderItem)parent).Folder;

                // A nested folder's prefix extends its parent's: parent prefix "a/" with name "b"
                // gives "a/b/", in the same bucket.
                return new FolderItem(new GsFolder(sFolder.Bucket, sFolder, sFolder.Prefix + name.TrimEnd('/') + '/'));
            }
            return null;
        }

        #endregion
    }
}
