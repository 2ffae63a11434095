/*
 * Represents one bucket as a container node under its account, with the wrapped GsBucket as its
 * only state. The name comes from the bucket and the type label from resources. The account is
 * read from the bucket rather than stored, so GetParent can build a new AccountItem instead of
 * keeping a back reference. Equality, hashing and serialization all go through the bucket.
 * GetMenuItems picks commands by whether the selection array is null, empty or filled.
 */
using System;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Commands;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using Properties = TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage
{
    [Serializable]
    public class BucketItem : StorageItemBase, ICloudContainerItem, IEquatable<BucketItem>, System.Runtime.Serialization.ISerializable, IContextMenuBehavior
    {
        /// <summary>
        /// Assigned only in the constructors, so equality and hash code stay fixed for the item's
        /// lifetime.
        /// </summary>
        public GsBucket Bucket { get; private set; }

        /// <summary>
        /// A null bucket is refused because every member read after construction goes through
        /// Bucket.
        /// </summary>
        public BucketItem(GsBucket bucket)
        {
            if (bucket == null)
            {
                throw new ArgumentNullException("container");
            }

            Bucket = bucket;
        }

        /// <summary>
        /// Deserialization counterpart of GetObjectData. Both use the key "Bucket", so renaming one
        /// requires renaming the other.
        /// </summary>
        protected BucketItem(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            this.Bucket = (GsBucket)info.GetValue("Bucket", typeof(GsBucket));
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Bucket", Bucket);
        }

        /// <summary>
        /// Derived from the bucket rather than stored, so the bucket and its account item can't
        /// disagree.
        /// </summary>
        public IStorageAccount StorageAccount
        {
            get
            {
                return Bucket.Account;
            }
        }
        
        #region ICloudContainerItem Members

        public long? Size
        {
            get
            {
                return null;
            }
        }

        public string Name
        {
            get
            {
                return Bucket.Name;
            }
        }

        /// <summary>
        /// Account and folder items report a null type, but buckets give a resource string.
        /// </summary>
        public string Type
        {
            get
            {
                return Properties.Resources.Bucket;
            }
        }

        public DateTime? LastModifiedUtc
        {
            get
            {
                return null;
            }
        }

        public bool IsGhost
        {
            get
            {
                return false;
            }
        }

        public bool IsLink
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Three cases. A null array yields the lifecycle command, and an empty array yields upload
        /// and new-folder commands. Any non-empty selection yields restore whatever its count, so
        /// one or five selected objects get the same menu.
        /// </summary>
        public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items, Keys modifierKeys)
        {
            if (items == null)
            {
                return new MenuItemCommandBase[]
                           {
                               null,
							   new MenuItemCommand<LifecycleConfigCommand>()
                                   {
                                       Text = Properties.Menus.Lifecycle,
                                       CanHide = true
                                   }
                           };
            }

            if (items.Length == 0)
            {
                return new MenuItemCommandBase[]
                                     {
                                         new MenuItemCommand<UploadCommand>()
                                             {
                                                 Text = Properties.Menus.Upload,
                                             },
                                         null,
                                         new MenuItemCommand<NewFolderCommand>()
                                             {
                                                 Text = Properties.Menus.NewFolder,
                                                 CanHide = true
                                             },
                                     };
            }

            // Reached for one or more selected items.
            return new MenuItemCommandBase[]
                       {
                           null,
                           new MenuItemCommand<RestoreCommand>()
                               {
                                   Text = Properties.Menus.Restore,
                                   CanHide = true
                               }
                       };
        }
        
        #region Equals and GetHashCode

        public override bool Equals(object obj)
        {
            if (obj is BucketItem)
            {
                return Equals((BucketItem)obj);
            }
            return base.Equals(obj);
        }

        /// <summary>
        /// Hash and Equals both use only the bucket, so equal items hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return Bucket.GetHashCode();
        }
        
        #endregion

        #endregion

        #region IEquatable Members

        public bool Equals(BucketItem other)
        {
            return Bucket.Equals(other.Bucket);
        }

        #endregion

        /// <summary>
        /// Creates a new AccountItem on every call. Comparing parents therefore depends on
        /// AccountItem.Equals comparing accounts, not references.
        /// </summary>
        public ICloudItem GetParent()
        {
            return new AccountItem(StorageAccount);
        }
    }
}
