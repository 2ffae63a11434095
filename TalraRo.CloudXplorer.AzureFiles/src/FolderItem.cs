/*
 * Wraps a Folder as a folder item in the explorer. Its Prefix is the folder's Properties.Name,
 * which GetRelativePath measures against a parent's name to produce paths. GetParent climbs to the
 * parent folder or, at the top, to the share. The context menu is built from the current selection
 * and can include a submenu of shared access policies. Those policies are read only from
 * SharePolicyManager's cache, so the submenu depends on that cache having been filled earlier.
 * Equality, hashing and serialization all go through the wrapped Folder alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Behaviors;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.AzureFiles.Commands;
using System.Runtime.Serialization;
using TalraRo.CloudXplorer.AzureFiles.Helpers;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;


namespace TalraRo.CloudXplorer.AzureFiles
{
    [Serializable]
    public class FolderItem : StorageItemBase, ICloudFolderItem, IEquatable<FolderItem>, ISerializable, IContextMenuBehavior
    {
        public Folder Folder { get; private set; }

        /// <summary>
        /// Null is rejected so every getter can dereference Folder.
        /// </summary>
        public FolderItem(Folder folder)
        {
            if (folder == null)
            {
                throw new ArgumentNullException("folder");
            }

            this.Folder = folder;
        }

        /// <summary>
        /// Reads the same "Folder" key that GetObjectData writes.
        /// </summary>
        protected FolderItem(SerializationInfo info, StreamingContext context)
        {
            this.Folder = (Folder)info.GetValue("Folder", typeof(Folder));
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Folder", this.Folder);
        }

        #region Properties
        /// <summary>
        /// The account is reached through the folder's share.
        /// </summary>
        public IStorageAccount StorageAccount
        {
            get { return this.Folder.Share.Account; }
        }

        /// <summary>
        /// Folders report no size, type or modification time.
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


        #endregion

        #region ICloudFolderItem

        /// <summary>
        /// GetRelativePath below and the file and folder path logic compare against this name.
        /// </summary>
        public string Prefix
        {
            get { return this.Folder.Properties.Name; }
        }

        #endregion

        #region ICloudBlobItem

        public bool IsGhost
        {
            get { return false; }
        }

        #endregion

        #region ICloudItem

        public bool IsLink
        {
            get { return false; }
        }

        #endregion ICloudItem

        #region IGetRange

        /// <summary>
        /// A null or share parent gives the whole prefix with trailing slashes removed, so "a/b/"
        /// becomes "a/b". A folder parent strips its own name first: parent "a/" and this "a/b/"
        /// give "b/" and then "b". A name that equals the parent's, or does not start with it,
        /// gives null, as does any other parent type.
        /// </summary>
        public string GetRelativePath(ICloudItem parent)
        {
            if (parent == null)
            {
                return this.Prefix.TrimEnd('/');
            }

            if (parent is ShareItem)
            {
                return this.Prefix.TrimEnd('/');
            }
            else if (parent is FolderItem)
            {
                string parentPath = ((FolderItem)parent).Folder.Properties.Name;
                if (this.Folder.Properties.Name.Length > parentPath.Length && this.Folder.Properties.Name.StartsWith(parentPath, StringComparison.CurrentCulture))
                {
                    return this.Folder.Properties.Name.Substring(parentPath.Length).TrimEnd('/');
                }

                return null;
            }

            return null;
        }

        #endregion

        #region ICloudItem Members

        #region IContextMenuBehavior

        /// <summary>
        /// With no selection, the menu holds Upload and New Folder, each preceded by a null entry.
        /// With a selection, entries are added only when every selected item is a FileItem; any
        /// folder in the selection yields an empty array.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null || items.Length == 0)
            {
                return new MenuItemCommandBase[]
                {
                    null,
                    new MenuItemCommand<UploadCommand>() { Text = Properties.Menus.Upload },
                    null,
                    new MenuItemCommand<NewFolderCommand> { Text = Properties.Menus.NewFolder, CanHide = true },
                };
            }
            else if (items != null && items.Length > 0)
            {
                var menuItems = new List<MenuItemCommandBase>();

                if (items.All(x => x is FileItem))
                {
                    menuItems.Add(null);
                    menuItems.Add(new MenuItemCommand<CopyPathCommand> { Text = Properties.Menus.CopyPath, CanHide = true });

                    // Shared access accounts get no policy submenu.
                    if (!AccountHelper.IsSharedAccess(this.Folder.Share.Account))
                    {
                        // Only reads the cache. GetPolicies returns null for a share that has no
                        // entry yet, and then the submenu is left out.
                        var policies = SharePolicyManager.GetPolicies(this.Folder.Share);
                        if (policies != null && policies.Count > 0)
                        {
                            var policyContainer = new MenuItemCommandContainer
                            {
                                Text = Properties.Menus.SharedAccessSignatureFromPolicy
                            };
                            // Each policy becomes one command whose label is its Id plus its time
                            // window in local time and "G" format, with "..." for an open end. For
                            // example, a policy with only an expiry time shows "id (...-expiry)".
                            // Tag carries the policy itself to the command.
                            policyContainer.Items.AddRange(policies.Select(x =>
                                {
                                    string policyText = x.Id;
                                    if (x.StartTime.HasValue)
                                    {
                                        if (x.ExpiryTime.HasValue)
                                        {
                                            policyText = String.Format("{0} ({1}-{2})", policyText, x.StartTime.Value.ToLocalTime().ToString("G"), x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                        }
                                        else
                                        {
                                            policyText = String.Format("{0} ({1}-...)", policyText, x.StartTime.Value.ToLocalTime().ToString("G"));
                                        }
                                    }
                                    else if (x.ExpiryTime.HasValue)
                                    {
                                        policyText = String.Format("{0} (...-{1})", policyText, x.ExpiryTime.Value.ToLocalTime().ToString("G"));
                                    }

                                    return new MenuItemCommand<SharedAccessSignatureFromPolicyCommand> { Tag = x, Text = policyText };
                                }));
                            menuItems.Add(policyContainer);
                        }
                    }
                }

                return menuItems.ToArray();
            }

            return new MenuItemCommandBase[0];
        }


        #endregion

        /// <summary>
        /// Another FolderItem is compared by its folder; any other object falls back to
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FolderItem)
            {
                return Equals((FolderItem)obj);
            }

            return base.Equals(obj);
        }

        /// <summary>
        /// Hashes the same Folder that Equals compares, keeping the two consistent.
        /// </summary>
        public override int GetHashCode()
        {
            return this.Folder.GetHashCode();
        }

        public bool Equals(FolderItem other)
        {
            return this.Folder.Equals(other.Folder);
        }

        /// <summary>
        /// A folder with a parent folder returns a new wrapper for it; a top-level folder returns
        /// its share.
        /// </summary>
        public ICloudItem GetParent()
        {
            if (this.Folder.Parent != null)
            {
                return new FolderItem(this.Folder.Parent);
            }

            return new ShareItem(this.Folder.Share);
        }

        #endregion
    }
}
