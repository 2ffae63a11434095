/*
 * Wraps one storage account as the top-level node of the blob tree, so it has no parent and
 * reports no size, type or date. Its context menu depends on whether child items are selected.
 * Serialization stores only the account, and equality and hashing also rest on the account alone.
 * Caching is allowed only for accounts whose info is a StorageAccountInfo that is not shared
 * access.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Commands;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AzureBlobs.Properties;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Serializable]
    public class AccountItem : StorageItemBase, ICloudAccountItem, ICloudItem, IEquatable<AccountItem>, ISerializable, IContextMenuBehavior, ICacheBehavior
    {
        public AccountItem(IStorageAccount account)
        {
            // Every other member dereferences StorageAccount, so a null account is rejected here.
            if (account == null) throw new ArgumentNullException("account");

            StorageAccount = account;
        }

        protected AccountItem(SerializationInfo info, StreamingContext context)
        {
            // The key must match the one written in GetObjectData, or deserialization fails to
            // find the value.
            StorageAccount = (IStorageAccount)info.GetValue("StorageAccount", typeof(IStorageAccount));
        }

        public MenuItemCommandBase[] GetMenuItems(
            ICloudItem[] items, Keys modifierKeys)
        {
            // With a non-empty selection the account-level bulk commands are offered. A null or
            // empty selection falls through to the four-slot menu below.
            if (items != null && items.Length != 0) 
            {
                // Indices 0, 3 and 5 are never assigned and stay null.
                var menuItems = new MenuItemCommandBase[8];

                menuItems[1] = new MenuItemCommand<DeleteSnapshotsCommand>
                        {
                            Text = Menus.DeleteSnapshots,
                            CanHide = true
                        };
                menuItems[2] = new MenuItemCommand<SnapshotCommand>
                        {
                            Text = Menus.CreateSnapshots,
                            CanHide = true
                        };

                // Only an exact Shift modifier fills slot 4. Shift together with Ctrl, for
                // example, leaves it null.
                menuItems[4] = modifierKeys == Keys.Shift ? 
                    new MenuItemCommand<DeletePlaceholdersCommand>
                        {
                            Text = Menus.DeletePlaceholders,
                            CanHide = true
                        } : null;

                menuItems[6] = new MenuItemCommand<AcquireLeaseCommand>
                        {
                            Text = Menus.AcquireLease,
                            CanHide = true
                        };
                menuItems[7] = new MenuItemCommand<BreakLeaseCommand>
                        {
                            Text = Menus.BreakLease,
                            CanHide = true
                        };

                return menuItems;
            }

            // Indices 0 and 2 stay null.
            var items2 = new MenuItemCommandBase[4];

            items2[1] = new MenuItemCommand<AccountSignaturesCommand>
                    {
                        Text = Menus.Signatures,
                        CanHide = true
                    };

            items2[3] = new MenuItemCommand<NewContainerCommand>
                    {
                        Text = Menus.NewContainer,
                        CanHide = true
                    };

            return items2;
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
            // The display name is whatever the account's ToString returns.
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

        public override bool Equals(object obj)
        {
            // Another AccountItem is compared by account. Any other object falls back to the base
            // comparison.
            if (obj is AccountItem)
            {
                return Equals((AccountItem)obj);
            }

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // This is kept consistent with Equals: two items over equal accounts produce the same
            // hash.
            return StorageAccount.GetHashCode();
        }

        public bool Equals(AccountItem other)
        {
            return StorageAccount.Equals(other.StorageAccount);
        }

        public bool IsCacheable
        {
            // An account whose info is some other type, or a StorageAccountInfo with
            // IsSharedAccess set, gives false.
            get { return (StorageAccount.AccountInfo as StorageAccountInfo) != null && !((StorageAccountInfo)StorageAccount.AccountInfo).IsSharedAccess; }
        }

        public ICloudItem GetParent()
        {
            return null; // this is the top level item
        }
    }
}
