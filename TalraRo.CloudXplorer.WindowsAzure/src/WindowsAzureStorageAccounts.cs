/*
 * Wraps a BlobDirectory as a browsable cloud directory item. It exposes the directory's name and
 * the account of its container, and it reports no size, type or modification time. Equality and
 * hashing are based on the wrapped directory. Context menu commands are chosen from the current
 * selection. Custom serialization stores only the directory, under a single key.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common.Behaviors;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.WindowsAzure.Commands;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;

namespace TalraRo.CloudXplorer.WindowsAzure
{
	[Serializable]
	public abstract class ItemBase 
	{
		protected ItemBase() { }
	}

	[Serializable]
	public class DirectoryItem : ItemBase, ICloudDirectoryItem, IEquatable<DirectoryItem>, System.Runtime.Serialization.ISerializable, IContextMenuBehavior
	{
		public BlobDirectory Directory { get; private set; }

		public DirectoryItem(BlobDirectory directory)
		{
			// Null is rejected here because Name, StorageAccount, equality and hashing all
			// dereference Directory.
			if (directory == null) throw new ArgumentNullException("directory");
			
			Directory = directory;
		}

        protected DirectoryItem(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
		{
            // This reads the key that GetObjectData writes; only Directory is restored, so Tag
            // does not survive serialization.
            Directory = (BlobDirectory) info.GetValue("Directory", typeof(BlobDirectory));
		}

		public MenuItemCommandBase[] GetMenuItems(ICloudItem[] items)
		{
            // With nothing selected, the only command offered is page blob upload.
            if (items == null || items.Length == 0)
            {
                return new MenuItemCommandBase[] {
                    new MenuItemCommand<UploadPageBlobCommand> { Text = Properties.Menus.UploadPageBlob }
                };
            }

            if (items != null && items.Length > 0)
            {
                // If any selected item is not a BlobItem, snapshot commands are offered along with
                // the lease commands; if all are BlobItems, only lease commands are offered. Null
                // entries sit between the command groups.
                if (!items.All(x => x is BlobItem))
                {
                    return new MenuItemCommandBase[] {
                        null,
                        new MenuItemCommand<DeleteSnapshotsCommand>{ Text = Properties.Menus.DeleteSnapshots, CanHide = true},
                        new MenuItemCommand<SnapshotCommand>{ Text = Properties.Menus.CreateSnapshots, CanHide = true},
                        null,
                        new MenuItemCommand<AcquireLeaseCommand>{ Text = Properties.Menus.AcquireLease, CanHide = true},
                        new MenuItemCommand<BreakLeaseCommand>{ Text = Properties.Menus.BreakLease, CanHide = true}
                    };
                }
                else
                {
                    return new MenuItemCommandBase[] {
                        null,
				        new MenuItemCommand<AcquireLeaseCommand>{ Text = Properties.Menus.AcquireLease, CanHide = true},
				        new MenuItemCommand<BreakLeaseCommand>{ Text = Properties.Menus.BreakLease, CanHide = true}
                    };
                }
            }

            return new MenuItemCommandBase[0];
		}

        public void GetObjectData(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
        {
            info.AddValue("Directory", Directory);
        }
	    #region ICloudDirectoryItem Members

		public IStorageAccount StorageAccount 
		{
			// This needs Directory.Container to be set, because the account is reached through it.
			get { return Directory.Container.Account; }
		}


		public long? Size
		{
			get { return null; }
		}

		public string Name
		{
			get { return Directory.Name; }
		}

        public string Type
		{
			get { return null; }
		}


		public DateTime? LastModifiedUtc
		{
			get { return null; }
		}


	    public object Tag
	    {
	        get;
	        set;
	    }

        #endregion

        #region IEquatable<DirectoryItem> Members

        public override bool Equals(object obj)
        {
            // A DirectoryItem compares by its wrapped directory; any other object falls back to
            // Object's reference equality.
            if (obj is DirectoryItem) return Equals((DirectoryItem)obj);

            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // The hash is taken from the directory so that it agrees with Equals.
            return Directory.GetHashCode();
        }

		public bool Equals(DirectoryItem other)
		{
			return this.Directory.Equals(other.Directory);
		}
		#endregion
	}
}
