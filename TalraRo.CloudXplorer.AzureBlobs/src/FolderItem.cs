/*
 * Wraps a Folder, a prefix within a blob container, so it can act as a cloud item in the explorer.
 * All of its state is that one Folder. Name, Prefix, StorageAccount, equality and the parent are
 * all read from it. GetMenuItems picks a command set from the current selection, and
 * GetRelativePath strips a parent folder's prefix to name this folder relative to it.
 * Serialization stores only the Folder under the key "Folder", which the protected constructor
 * reads back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Commands;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    /// <summary>
    /// Custom serialization: GetObjectData writes the "Folder" key and the protected constructor
    /// reads it, so a rename must change both places.
    /// </summary>
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, ICloudItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// The only state of the item; it is set only by the constructors, and every other member
        /// derives its result from it.
        /// </summary>
        public Folder Folder { get; private set; }

        public FolderItem(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            this.Folder = folder;
        }

        /// <summary>
        /// Deserialization constructor; unlike the public constructor it does not check the
        /// restored Folder for null.
        /// </summary>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            this.Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        /// <summary>
        /// Builds the context menu for the current selection; null entries sit between groups of
        /// commands in every returned list.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            // With nothing selected, the menu offers commands that act on the folder itself:
            // uploads, blob creation, VHD creation and a new subfolder.
            if (items == null || items.Length == 0)
            {
                return new MenuItemCommandBase[]
                {
                    new MenuItemCommand<UploadBlockBlobCommand> { Text = Properties.Menus.UploadBlockBlobs},
                    new MenuItemCommand<UploadPageBlobCommand> { Text = Properties.Menus.UploadPageBlobs},
                    null,
                    new MenuItemCommand<CreatePageBlobCommand> { Text = Properties.Menus.CreatePageBlob},
                    new MenuItemCommand<CreateAppendBlobCommand> { Text = Properties.Menus.CreateAppendBlob},
                    null,
                    new MenuItemCommand<CreateVhdCommand>{Text = Properties.Menus.CreateVhd},
                    null,
                    new MenuItemCommand<NewFolderCommand>{Text = Properties.Menus.NewFolder, CanHide = true},
                };
            }
            if (items != null && items.Length > 0)
            {
                // Only a selection made up entirely of BlobItem instances gets the blob menu; any
                // other non-empty selection falls through to the snapshot and lease menu below.
                if (items.All(x => x is BlobItem))
                {
                    List<MenuItemCommandBase> menuItems = new List<MenuItemCommandBase>
                    {
                        null,
                        new MenuItemCommand<ExpandVhdCommand>{Text = Properties.Menus.ExpandVhd, CanHide = true},
                        new MenuItemCommand<ShrinkVhdCommand>{Text = Properties.Menus.ShrinkVhd, CanHide = true},

                        null,
                        new MenuItemCommand<AcquireLeaseCommand>{Text = Properties.Menus.AcquireLease, CanHide = true},
                        new MenuItemCommand<BreakLeaseCommand>{Text = Properties.Menus.BreakLease, CanHide = true},

                        null,
                        new MenuItemCommand<CopyPathCommand>{Text = Properties.Menus.CopyPath, CanHide = true},
                    };

                    // The policy submenu is added only when the account is not a shared-access
                    // account and the container has at least one stored policy; otherwise the blob
                    // menu ends with Copy Path.
                    if (!AccountHelper.IsSharedAccess(this.Folder.Container.Account))
                    {
                        List<SharedAccessPolicy> policies = ContainerPolicyManager.GetPolicies(this.Folder.Container);
                        if (policies != null && policies.Count > 0)
                        {
                            var container = new MenuItemCommandContainer()
                            {
                                Text = Properties.Menus.SharedAccessSignatureFromPolicy,
                            };

                            container.Items.AddRange(
                                policies.Select(x =>
                                {
                                    // The label is the policy id plus its validity window in local
                                    // time, formatted with "G"; an open end is shown as "...",
                                    // e.g. start only gives "id (start-...)".
                                    string text = x.Id;
                                    if (x.StartTime.HasValue)
                                    {
                                        if (x.ExpiryTime.HasValue)
                                        {
                                            text = string.Format("{0} ({1}-{2})", text, x.StartTime.Value.ToLocalTime().ToString("G"), x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                        }
                                        else
                                        {
                                            text = string.Format("{0} ({1}-...)", text, x.StartTime.Value.ToLocalTime().ToString("G"));
                                        }
                                    }
                                    else if (x.ExpiryTime.HasValue)
                                    {
                                        text = string.Format("{0} (...-{1})", text, x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                    }

                                    // Tag carries the policy to the command that builds the
                                    // signature from it.
                                    return new MenuItemCommand<SharedAccessSignatureFromPolicyCommand>()
                                    {
                                        Tag = x,
                                        Text = text
                                    };
                                }));

                            menuItems.Add(container);
                        }
                    }

                    return menuItems.ToArray();
                }

                // Reached for mixed or non-blob selections: snapshot and lease commands only.
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<DeleteSnapshotsCommand>{Text = Properties.Menus.DeleteSnapshots, CanHide = true},
                    new MenuItemCommand<SnapshotCommand>{Text = Properties.Menus.CreateSnapshots, CanHide = true},
                    null,
                    new MenuItemCommand<AcquireLeaseCommand>{Text = Properties.Menus.AcquireLease, CanHide = true},
                    new MenuItemCommand<BreakLeaseCommand>{Text = Properties.Menus.BreakLease, CanHide = true},
                };
            }

            return new MenuItemCommandBase[0];
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", this.Folder);
        }

        public IStorageAccount StorageAccount
        {
            get { return this.Folder.Container.Account; }
        }

        /// <summary>
        /// A folder reports no size, type or modification time, so these return null, and IsGhost
        /// and IsLink below always return false.
        /// </summary>
        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return this.Folder.Name; }
        }

        public string Type
        {
            get { return null; }
        }

        public DateTime? LastModifiedUtc
        {
            get { return null; }
        }

        public string Prefix
        {
            get { return this.Folder.Prefix; }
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
        /// Gives the path of this folder relative to parent, without a trailing slash. For a null
        /// or container parent it is the full prefix, e.g. "a/b/" gives "a/b". For a folder parent
        /// "a/" and prefix "a/b/c/" it strips "a/" and gives "b/c". It returns null when the prefix
        /// is not strictly longer than the parent's and starting with it, or when the parent is of
        /// another type.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Prefix.TrimEnd('/');
            }
            if (parent is ContainerItem)
            {
                return this.Prefix.TrimEnd('/');
            }
            if (parent is FolderItem)
            {
                string parentPrefix = ((FolderItem)parent).Folder.Prefix;
                // The length check makes a folder with the same prefix as the parent yield null
                // rather than an empty string.
                if (this.Folder.Prefix.Length > parentPrefix.Length && this.Folder.Prefix.StartsWith(parentPrefix, StringComparison.CurrentCulture))
                {
                    return this.Folder.Prefix.Substring(parentPrefix.Length).TrimEnd('/');
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Two FolderItem instances are equal when their Folders are equal; any other object goes
        /// to the base comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FolderItem)
            {
                return this.Equals((FolderItem)obj);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// The hash comes from the same Folder that Equals compares, so equal items hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Folder.GetHashCode();
        }

        #region IEquatable<FolderItem> Members

        public bool Equals(FolderItem other)
        {
            return this.Folder.Equals(other.Folder);
        }

        #endregion

        #region ICloudFolderItem Members

        /// <summary>
        /// Creates a new wrapper on each call: a FolderItem for the parent Folder, or a
        /// ContainerItem at the top level. A FolderItem result still equals an existing item for
        /// the same Folder, because equality goes through Folder.
        /// </summary>
        public ICloudItem GetParent()
        {
            ICloudItem parent;
            if (this.Folder.Parent != null)
            {
                parent = new FolderItem(this.Folder.Parent);
            }
            else
            {
                parent = new ContainerItem(this.Folder.Container);
            }
            return parent;
        }

        #endregion
    }
}
