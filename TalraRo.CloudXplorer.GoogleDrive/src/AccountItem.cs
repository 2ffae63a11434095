/*
 * Represents a storage account as the top item of the browsing tree: it has no parent, its name
 * comes from the account's ToString, and its size, type and modified date are always null.
 * Serialization stores only the account, under the key "StorageAccount". The context menu offered
 * depends on the items argument, and equality and hashing are delegated to the wrapped account.
 */
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Commands;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// A null account is rejected here because Name, Equals and GetHashCode all dereference
        /// StorageAccount without checking it.
        /// </summary>
        public AccountItem(IStorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            StorageAccount = account;
        }

        /// <summary>
        /// Reads the same "StorageAccount" key that GetObjectData writes, so both names must be
        /// changed together or deserialization fails.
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
        /// Chooses one of three fixed menus from the items argument, and null elements in each
        /// array sit between command groups.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // A null argument gives the account-level commands: sign out and trash.
            if (items == null)
            {
                return new MenuItemCommandBase[]
                           {
                               null,
                               new MenuItemCommand<LogoutCommand>
                               {
                                   Text = Menus.Signout,
                                   CanHide = true,
                               },
                               null,
                               new MenuItemCommand<TrashCommand>
                               {
                                   Text = Menus.Trash,
                                   CanHide = true,
                               }
                           };
            }

            // An empty array gives the commands for creating content, upload and new folder, where
            // upload has no CanHide flag.
            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                           {
                               new MenuItemCommand<UploadCommand>
                               {
                                   Text = Menus.Upload
                               },
                               null,
                               new MenuItemCommand<NewFolderCommand>
                               {
                                   Text = Menus.NewFolder,
                                   CanHide = true,
                               }
                           };
            }

            // Any non-empty selection gives the sharing and revisions commands, whatever the items
            // are.
            return new MenuItemCommandBase[]
                       {
                           null,
                           new MenuItemCommand<PermissionsCommand>
                               {
                                   Text = Menus.Sharing,
                                   CanHide = true
                               },
                           new MenuItemCommand<RevisionsCommand>
                               {
                                   Text = Menus.Revisions,
                                   CanHide = true,
                               }
                       };
        }

        /// <summary>
        /// Two items are equal when their accounts are equal, so separate wrappers of one account
        /// match.
        /// </summary>
        public bool Equals(AccountItem other)
        {
            return StorageAccount.Equals(other.StorageAccount);
        }

        /// <summary>
        /// The account is the root of the hierarchy, so there is no parent.
        /// </summary>
        public ICloudItem GetParent()
        {
            return null;
        }

        public override bool Equals(object obj)
        {
            if (obj is AccountItem)
            {
                return Equals((AccountItem)obj);
            }

            // Any other object falls back to the base class comparison.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // Uses the same account that Equals compares, which keeps equal items with equal
            // hashes in dictionaries and sets.
            return StorageAccount.GetHashCode();
        }
    }
}
