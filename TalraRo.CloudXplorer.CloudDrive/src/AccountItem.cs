/*
 * Wraps a storage account as the root node of the cloud-item tree. It has no parent, no size, no
 * type and no modification time, and it shows the account's ToString as its name. Identity rests
 * wholly on the wrapped account: it is serialized under the "StorageAccount" key and compared in
 * Equals and GetHashCode, so two wrappers around equal accounts count as the same item. It also
 * supplies the context-menu commands for the account node.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.CloudDrive.Commands;
using TalraRo.CloudXplorer.CloudDrive.Properties;

namespace TalraRo.CloudXplorer.CloudDrive
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        public AccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        /// <summary>
        /// Deserialization restores only the account, and it must read the same key that
        /// GetObjectData writes.
        /// </summary>
        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("StorageAccount", StorageAccount);
        }

        public IStorageAccount StorageAccount { get; private set; }

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return StorageAccount.ToString(); }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        public bool IsGhost
        {
            get { return false; }
        }

        public bool IsLink
        {
            get { return false; }
        }

        /// <summary>
        /// Three cases apply. A null items array yields a null entry followed by the sign-out
        /// command. An empty array yields upload and new-folder commands, with null entries before
        /// and between them. Any non-empty selection yields an empty array, so no account-level
        /// commands are offered for selected items.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<LogoutCommand>{Text = Menus.Signout}
                };
            }

            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<UploadCommand>{Text = Menus.Upload},
                    null,
                    new MenuItemCommand<NewFolderCommand> {Text = Menus.NewFolder, CanHide = true}
                };
            }

            return new MenuItemCommandBase[0];
        }

        public override bool Equals(object obj)
        {
            // Any object that is not an AccountItem, null included, falls through to the reference
            // comparison and so compares unequal.
            if (obj is AccountItem) return Equals((AccountItem) obj);

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the account in the same way Equals compares it, so equal items land in the same
        /// hash bucket.
        /// </summary>
        public override int GetHashCode()
        {
            return StorageAccount.GetHashCode();
        }

        public bool Equals(AccountItem other)
        {
            return StorageAccount.Equals(other.StorageAccount);
        }

        /// <summary>
        /// Null marks the top of the hierarchy. The parent chains of DriveItem, FolderItem and
        /// FileItem lead back to an AccountItem.
        /// </summary>
        public ICloudItem GetParent()
        {
            return null;
        }
    }
}
