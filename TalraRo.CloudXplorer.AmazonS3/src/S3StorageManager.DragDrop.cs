/*
 * Handles the S3 user actions that open dialogs or move data: property dialogs chosen by item
 * kind, the create-bucket and create-folder forms, and drag and drop. GetDragDropEffects decides
 * whether a drop is allowed. Drag builds the clipboard formats for items dragged out, and
 * DropAsync sends a drop either to CopyMoveAsync or to UploadAsync, depending on the formats
 * present. Mount items dragged out carry a "#DownloadOnly" marker, which GetDragDropEffects then
 * refuses as a drop source. GetContainer and GetChild map an item to its bucket or build a child
 * bucket or folder item.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.UI;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.NativeInterfaces;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
namespace TalraRo.CloudXplorer.AmazonS3
{
	public partial class S3StorageManager : IStorageManager
	{
		public void ShowProperties(HandleRef owner, ICloudItem[] items)
		{
			// Nothing is shown unless every selected item passes CanShowProperties; one failing
			// item cancels the whole request.
			if (items == null || items.Length == 0 || !items.All((ICloudItem x) => this.CanShowProperties(x)))
			{
				return;
			}
			// Only the first item is tested, so if it is an account, the account dialog opens and
			// the rest of the selection is ignored.
			AccountItem accountItem = items[0] as AccountItem;
			if (accountItem != null)
			{
				AccountDetailsForm form = new AccountDetailsForm(accountItem.StorageAccount.AccountInfo)
				{
					ShowInTaskbar = true
				};
				// When the dialog closes with OK, a new account is built from the form's model and
				// replaces the old one in the account manager. An ItemReplaced notification then
				// carries both the old and the new AccountItem.
				form.FormClosed += delegate(object sender, FormClosedEventArgs e)
				{
					if (form.DialogResult == DialogResult.OK)
					{
						IStorageAccountInfo storageAccountInfo = form.Controller.Model.ToStorageAccountInfo();
						if (storageAccountInfo != null)
						{
							StorageAccount storageAccount = new StorageAccount(storageAccountInfo, StorageAccountType.AmazonS3);
							IoC.Resolve<TalraRo.CloudXplorer.Common.Infrastructure.IAccountManager>().Update((StorageAccount)accountItem.StorageAccount, storageAccount);
							NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, accountItem, new AccountItem(storageAccount));
						}
					}
				};
				FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
				return;
			}
			// The order of these checks picks the form for a mixed selection: mount items win over
			// folders, and folders win over buckets. Anything else falls through to the object
			// form.
			if (items.Any((ICloudItem x) => x is IMountItem))
			{
				FormHelper.ShowForm(ApplicationHelper.HandleRef, new MountItemPropertiesForm(items));
				return;
			}
			if (items.Any((ICloudItem x) => x is FolderItem))
			{
				FormHelper.ShowForm(ApplicationHelper.HandleRef, new FolderPropertiesForm(items));
				return;
			}
			if (items.Any((ICloudItem x) => x is BucketItem))
			{
				FormHelper.ShowForm(ApplicationHelper.HandleRef, new BucketPropertiesForm(items));
				return;
			}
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
		public DragDropEffects GetDragDropEffects(IDataObject data, DragDropEffects allowedEffects, ICloudItem target, int keyState)
		{
			if (data == null)
			{
				throw new ArgumentNullException("data");
			}
			// Drops are refused onto nothing, onto an account, or onto anything read-only at the
			// account, mount point or mount item level.
			if (target == null || target is AccountItem)
			{
				return DragDropEffects.None;
			}
			if (target.StorageAccount.IsReadOnly)
			{
				return DragDropEffects.None;
			}
			if (target is IMountPoint && (target as IMountPoint).IsReadOnly)
			{
				return DragDropEffects.None;
			}
			if (target is IMountItem && (target as IMountItem).GetMountPoint().IsReadOnly)
			{
				return DragDropEffects.None;
			}
			// Drag adds this marker for mount items, so they can be dragged out but never dropped
			// back into storage.
			if (data.GetDataPresent("#DownloadOnly"))
			{
				return DragDropEffects.None;
			}
			if (data.GetDataPresent(typeof(ICloudItem[])))
			{
				ICloudItem[] draggedItems = data.GetData(typeof(ICloudItem[])) as ICloudItem[];
				if (draggedItems != null && draggedItems.Length != 0)
				{
					// Only the first dragged item's account is compared, so the whole selection is
					// assumed to come from one account.
					if (target.StorageAccount.Type != draggedItems[0].StorageAccount.Type)
					{
						return DragDropEffects.None;
					}
					if (target.StorageAccount.Equals(draggedItems[0].StorageAccount))
					{
						// Dropping onto the items' own parent is refused only when the selection
						// holds a non-blob item; blobs alone may be dropped there.
						if (target.Equals(draggedItems[0].GetParent()) && 
							draggedItems.Any((ICloudItem x) => !(x is ICloudBlobItem)))
						{
							return DragDropEffects.None;
						}
						// The list holds the target and all its ancestors. A non-blob item found
						// in it means a folder would be dropped into itself or a descendant, which
						// is refused.
						List<ICloudItem> targetFolders = new List<ICloudItem>
						{
							target
						};
						for (ICloudItem parent = target.GetParent(); parent != null; parent = parent.GetParent())
						{
							targetFolders.Add(parent);
						}
						ICloudItem[] sourceItems = draggedItems;
						for (int i = 0; i < sourceItems.Length; i++)
						{
							ICloudItem item = sourceItems[i];
							if (!(item is StorageItemBase))
							{
								return DragDropEffects.None;
							}
							if (!(item is ICloudBlobItem) && targetFolders.Contains(item))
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
			else
			{
				// For outside data, a file path list is accepted, and a virtual-file descriptor is
				// accepted only when the source supports asynchronous transfer. Any other format
				// is refused.
				if (!data.GetDataPresent(DataFormats.FileDrop))
				{
					if (data.GetDataPresent("FileGroupDescriptorW"))
					{
						if (!DragDropHelper.IsAsync(data))
						{
							return DragDropEffects.None;
						}
					}
					else
					{
						return DragDropEffects.None;
					}
				}
			}
			// Bit 4 of keyState is the Shift key: Shift asks for Move, otherwise Copy, masked by
			// what the source allows. For example, with only Copy allowed and Shift held, the
			// result is None.
			return allowedEffects & (((keyState & 4) == 4) ? DragDropEffects.Move : DragDropEffects.Copy);
		}
		public KeyValuePair<string, object>[] Drag(ICloudItem source, ICloudItem[] items, DragDropEffects effects, string hdropTarget)
		{
			// Accounts and buckets cannot be dragged; returning null offers no data at all.
			if (items == null || items.Length == 0 || items.Any((ICloudItem x) => x is AccountItem || x is BucketItem))
			{
				return null;
			}
			// The 4-byte value 1 marks copy as the preferred effect. The file paths combine
			// hdropTarget with each item name, so "C:\Temp" and "a.txt" give "C:\Temp\a.txt".
			List<KeyValuePair<string, object>> formats = new List<KeyValuePair<string, object>>
			{
				new KeyValuePair<string, object>(typeof(ICloudItem[]).ToString(), items),
				new KeyValuePair<string, object>("Preferred DropEffect", new MemoryStream(BitConverter.GetBytes(1))),
				new KeyValuePair<string, object>("#DropEffect", new MemoryStream(BitConverter.GetBytes(1))),
				new KeyValuePair<string, object>(DataFormats.FileDrop, (from x in items
				select Path.Combine(hdropTarget, x.Name)).ToArray<string>())
			};
			if (items.Any((ICloudItem x) => x is IMountItem))
			{
				formats.Add(new KeyValuePair<string, object>("#DownloadOnly", new MemoryStream(BitConverter.GetBytes(1))));
			}
			return formats.ToArray();
		}
		public async System.Threading.Tasks.Task DropAsync(HandleRef owner, IDataObject dataObj, DragDropEffects effects, ICloudItem target)
		{
			if (dataObj == null)
			{
				throw new ArgumentNullException("dataObj");
			}
			if (dataObj.GetDataPresent(typeof(ICloudItem[])))
			{
				ICloudItem[] droppedItems;
				if ((droppedItems = (dataObj.GetData(typeof(ICloudItem[])) as ICloudItem[])) != null && droppedItems.Length != 0)
				{
					StorageOperationType operationType;
					// Any effect without the Move flag, including None, is treated as a copy.
					if (effects.HasFlag(DragDropEffects.Move))
					{
						operationType = S3StorageManager.StorageOperationType.Move;
					}
					else
					{
						operationType = S3StorageManager.StorageOperationType.Copy;
					}
					await this.CopyMoveAsync(owner, droppedItems, target, operationType);
				}
			}
			else
			{
				if (dataObj.GetDataPresent(DataFormats.FileDrop))
				{
					string[] paths;
					if ((paths = (dataObj.GetData(DataFormats.FileDrop) as string[])) != null && paths.Length != 0)
					{
						// The upload flags are built from the source: Asynchronous when the source
						// supports it, after telling the source the operation has started, plus
						// Move when the drop effect asks for it.
						UploadBehavior uploadBehavior = UploadBehavior.None;
						if (DragDropHelper.IsAsync(dataObj))
						{
							uploadBehavior |= UploadBehavior.Asynchronous;
							IAsyncOperation async = DragDropHelper.GetAsync(dataObj);
							if (async != null)
							{
								async.StartOperation(IntPtr.Zero);
							}
						}
						if (effects.HasFlag(DragDropEffects.Move))
						{
							uploadBehavior |= UploadBehavior.Move;
						}
						await this.UploadAsync(owner, paths, target, uploadBehavior, false);
					}
				}
				else
				{
					if (dataObj.GetDataPresent("FileGroupDescriptorW"))
					{
						try
						{
							MemoryStream memoryStream = dataObj.GetData("FileGroupDescriptorW") as MemoryStream;
							if (memoryStream != null)
							{
								// Descriptors with zero attributes are dropped. The upload runs
								// only when the source offers an async operation; otherwise the
								// drop does nothing.
								FileDescriptor[] descriptors = DragDropHelper.EnumDescriptors(memoryStream).Where((FileDescriptor x) => x.FileAttributes > (FileAttributes)0).ToArray<FileDescriptor>();
								if (descriptors.Length != 0)
								{
									IAsyncOperation operation = DragDropHelper.GetAsync(dataObj);
									if (operation != null)
									{
										operation.StartOperation(IntPtr.Zero);
										await this.UploadAsync(owner, dataObj, descriptors, target);
									}
								}
							}
						}
						catch (Exception ex)
						{
							// Errors reading the descriptors or uploading are logged and not
							// rethrown, so a failed drop ends quietly.
							Log.Exception(ex);
						}
					}
				}
			}
		}
		public ICloudItem GetContainer(ICloudItem item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// An account has no container, and a bucket is its own container. A folder maps to a
			// new item for its bucket; anything else is cast to ObjectItem for its bucket.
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
				return new BucketItem((item as FolderItem).Folder.Bucket);
			}
			return new BucketItem((item as ObjectItem).Object.Bucket);
		}
		public ICloudItem GetChild(ICloudItem parent, string name)
		{
			if (parent == null)
			{
				throw new ArgumentNullException("parent");
			}
			if (parent is ICloudAccountItem)
			{
				// Under an account, the name becomes a bucket name as given.
				return new BucketItem(new S3Bucket((parent as AccountItem).StorageAccount, new BucketProperties(name)));
			}
			if (parent is ICloudContainerItem)
			{
				// Trailing slashes are trimmed and exactly one is appended, so "docs//" becomes
				// the prefix "docs/".
				return new FolderItem(new S3Folder((parent as BucketItem).Bucket, name.TrimEnd(new char[]
				{
					'/'
				}) + "/"));
			}
			if (parent is ICloudFolderItem)
			{
				S3Folder folder = (parent as FolderItem).Folder;
				// A nested folder's prefix is the parent prefix plus the name, so parent "a/" with
				// name "b/" gives "a/b/".
				return new FolderItem(new S3Folder(folder.Bucket, folder, folder.Prefix + name.TrimEnd(new char[]
				{
					'/'
				}) + "/"));
			}
			// Parents that are not an account, bucket or folder have no children here.
			return null;
		}
	}
}
