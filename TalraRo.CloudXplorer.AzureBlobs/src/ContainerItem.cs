/*
 * Wraps a Container as a browsable cloud item and builds its context menu from the current
 * selection. Equality, hashing and serialization go to the wrapped container, which is stored
 * under the "Container" key. Size and last-modified time are always null, the type is a fixed
 * resource string, and the parent is an AccountItem for the container's account. The menu adds
 * blob-only entries, including shared access signatures built from the container's stored
 * policies, when every selected item is a blob.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.Serialization;
using System.Linq;

using TalraRo.CloudXplorer.AzureBlobs.Commands;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;

using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Serializable]
    public class ContainerItem : StorageItemBase, ICloudContainerItem, ICloudItem, IEquatable<ContainerItem>, ISerializable, IContextMenuBehavior
    {
        public Container Container { get; private set; }

        public ContainerItem(Container container)
        {
            if (container == null) throw new ArgumentNullException("container");

            Container = container;
        }

        protected ContainerItem(SerializationInfo info, StreamingContext context)
        {
            Container = (Container)info.GetValue("Container", typeof(Container));
        }

        /// <summary>
        /// A null selection and an empty selection give different menus. A null selection yields
        /// the two snapshot commands. An empty array yields the upload, create and new-folder
        /// commands. In the arrays, null entries are placed between groups of commands.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if ((items == null) || items.Length == 0)
            {
                if (items != null)
                    return new MenuItemCommandBase[]
                   {
                       new MenuItemCommand<UploadBlockBlobCommand> { Text = Properties.Menus.UploadBlockBlobs },
                       new MenuItemCommand<UploadPageBlobCommand> {Text = Properties.Menus.UploadPageBlobs},
                       null,
                       new MenuItemCommand<CreatePageBlobCommand>{ Text = Properties.Menus.CreatePageBlob },
                       new MenuItemCommand<CreateAppendBlobCommand> {Text = Properties.Menus.CreateAppendBlob},
                       null,
                       new MenuItemCommand<CreateVhdCommand>{ Text = Properties.Menus.CreateVhd },
                       null,
                       new MenuItemCommand<NewFolderCommand> { CanHide = true, Text = Properties.Menus.NewFolder }
                   };

                // Reached only when items is null, because the empty-array case returned above.
                return new MenuItemCommandBase[]
                   {
                       new MenuItemCommand<DeleteSnapshotsCommand> { CanHide = true, Text = Properties.Menus.DeleteSnapshots},
                       new MenuItemCommand<SnapshotCommand>{ CanHide = true, Text = Properties.Menus.CreateSnapshots }
                   };
            }

            // Any non-empty selection gets the VHD, snapshot and lease commands. Extra entries
            // follow if the selection holds only blobs.
            if ((items != null) && (items.Length > 0))
            {
                var menuItems = new List<MenuItemCommandBase>
                                    {
                                        null,
                                        new MenuItemCommand<ExpandVhdCommand> { CanHide = true, Text = Properties.Menus.ExpandVhd },
                                        new MenuItemCommand<ShrinkVhdCommand> { CanHide = true, Text = Properties.Menus.ShrinkVhd },
                                        null,
                                        new MenuItemCommand<DeleteSnapshotsCommand> { CanHide = true, Text = Properties.Menus.DeleteSnapshots},
                                        new MenuItemCommand<SnapshotCommand>{ CanHide = true, Text = Properties.Menus.CreateSnapshots },
                                        null,
                                        new MenuItemCommand<AcquireLeaseCommand>{ CanHide = true, Text = Properties.Menus.AcquireLease },
                                        new MenuItemCommand<BreakLeaseCommand>{ CanHide = true, Text = Properties.Menus.BreakLease }
                                    };

                // Copy-path and the policy submenu are added only when every selected item is a
                // BlobItem. A mixed selection gets just the base list.
                if (items.All(x => x is BlobItem))
                {
                    menuItems.Add(null);
                    menuItems.Add(new MenuItemCommand<CopyPathCommand> { CanHide = true, Text = Properties.Menus.CopyPath });

                    // The policy submenu is skipped for accounts that AccountHelper reports as
                    // shared access. Otherwise the container's policies are fetched each time the
                    // menu is built.
                    if (!AccountHelper.IsSharedAccess(Container.Account))
                    {
                        var policies = ContainerPolicyManager.GetPolicies(Container);
                        // With no policies, or a null result, no submenu is added.
                        if ((policies != null) && (policies.Count > 0))
                        {
                            MenuItemCommandContainer commands = new MenuItemCommandContainer();

                            commands.Text = Properties.Menus.SharedAccessSignatureFromPolicy;
                            // Creates one child command per policy. Each child's label is the
                            // policy id plus its time window.
                            commands.Items.AddRange(policies.Select(x =>
                            {
                                string text = x.Id;

                                // Times are shown in local time in "G" format. For policy "read",
                                // having both times gives "read (start-expiry)". Only a start time
                                // gives "read (start-...)", only an expiry gives "read
                                // (...-expiry)", and neither gives just "read".
                                if (x.StartTime != null)
                                {
                                    if (x.ExpiryTime != null)
                                    {
                                        text = String.Format("{0} ({1}-{2})", text, x.StartTime.Value.ToLocalTime().ToString("G"), x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                    }
                                    else
                                    {
                                        text = String.Format("{0} ({1}-...)", text, x.StartTime.Value.ToLocalTime().ToString("G"));
                                    }
                                }
                                else if (x.ExpiryTime != null)
                                {
                                    text = String.Format("{0} (...-{1})", text, x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                }

                                // Tag carries the policy object itself, so the command can tell
                                // which policy the user picked.
                                var cmd = new MenuItemCommand<SharedAccessSignatureFromPolicyCommand>
                                {
                                    Tag = x,
                                    Text = text,
                                };
                                return cmd;
                            }));

                            menuItems.Add(commands);
                        }
                    }
                }

                return menuItems.ToArray<MenuItemCommandBase>();
            }


            return new MenuItemCommandBase[0];
        }

        #region Implementation of ISerializable

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Container", Container);
        }

        #endregion

        #region ICloudItem Members

        public IStorageAccount StorageAccount
        {
            get { return Container.Account; }
        }

        public long? Size
        {
            get { return null; }
        }

        public string Name
        {
            get { return Container.Name; }
        }

        public string Type
        {
            get { return Properties.Resources.Container; }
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

        #endregion

        #region Equality members

        public override bool Equals(object obj)
        {
            if (!(obj is ContainerItem)) return base.Equals(obj);

            return Equals((ContainerItem)obj);
        }

        public override int GetHashCode()
        {
            return Container.GetHashCode();
        }

        public bool Equals(ContainerItem other)
        {
            return Container.Equals(other.Container);
        }

        #endregion

        #region ICloudItem Members

        /// <summary>
        /// Builds a new AccountItem on each call rather than returning a stored one.
        /// </summary>
        public ICloudItem GetParent()
        {
            return new AccountItem(StorageAccount);
        }

        #endregion
    }
}
