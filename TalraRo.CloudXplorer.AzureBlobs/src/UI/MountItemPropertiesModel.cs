/*
 * Supplies the display values for a properties view of one or more selected mount items. Icon and
 * type name come from a shell lookup made lazily for a single item and cached in one field, which
 * Dispose releases; with several items they fall back to null or a not-applicable text. Size texts
 * stay in a calculating state until their nullable byte totals are assigned. Name summarises a
 * multi-selection by counting folders and blobs.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using System.Drawing;
using TalraRo.CloudXplorer.AzureBlobs.Mount;
using System.IO;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class MountItemPropertiesModel
    {
        public MountItemPropertiesModel(ICloudItem[] items)
        {
            this.Items = items;
        }

        #region Dispose()

        /// <summary>
        /// Releases the cache only when it holds an icon; the ShellInfo is then cleared so a later
        /// read fetches it again.
        /// </summary>
        public void Dispose()
        {
            if (_ShellInfo != null && _ShellInfo.Icon != null)
            {
                _ShellInfo.Icon.Dispose();
                _ShellInfo = null;
            }
        }

        #endregion

        private ShellInfo _ShellInfo;

        /// <summary>
        /// The lookup runs once, for the item passed on the first call; later calls return at once,
        /// so the cache describes that item until Dispose clears it.
        /// </summary>
        private void GetShellInfo(ICloudItem item)
        {
            if (_ShellInfo == null)
            {
                _ShellInfo = new ShellInfo();
                _ShellInfo.Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.TypeName;
                // A MountFolderItem is looked up with the Directory attribute and anything else as
                // a normal file.
                _ShellInfo.FileAttributes = (item is MountFolderItem ? FileAttributes.Directory : FileAttributes.Normal);
                ShellInfoHelper.GetShellInfo(item, _ShellInfo);
            }
        }

        public ICloudItem[] Items { get; private set; }

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(Items[0]);
                    return _ShellInfo.Icon;
                }

                return null;
            }
        }

        public string Name
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return this.Items[0].Name;
                }
                else
                {
                    // With zero items All is true, so an empty selection reads as zero folders.
                    if (Items.All(x => x is MountFolderItem))
                    {
                        return string.Format(Resources.Folders, this.Items.Length);
                    }
                    else if (Items.Any(x => x is MountFolderItem))
                    {
                        // Mixed selections count folders and MountBlobItem entries separately,
                        // e.g. 3 folders and 2 blobs format as (3, 2); items of other types fall
                        // in neither count.
                        return string.Format(Resources.FoldersAndBlobs, Items.Count(x => x is MountFolderItem), Items.Count(x => x is MountBlobItem));                        
                    }
                    else
                    {
                        // No item is a folder here, and the total item count is used.
                        return string.Format(Resources.Blobs, this.Items.Length);
                    }
                }
            }
        }
        
        public string TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(Items[0]);
                    return _ShellInfo.TypeName;
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        public string Url
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var item = Items[0] as TalraRo.CloudXplorer.Common.Mount.IMountItem;
                    if (item != null)
                    {
                        // Trailing slashes are trimmed and percent escapes decoded, so a path
                        // ending in "my%20file/" shows as "my file".
                        return Uri.UnescapeDataString(item.MountInfo.Path.TrimEnd('/'));
                    }
                }
                // Several items, or a single item that is not an IMountItem, have no URL.
                return Resources.NotApplicable;
            }
        }

        /// <summary>
        /// Gets or sets the calculates total selection length in bytes.
        /// </summary>
        /// <value>The calculates total selection length in bytes.</value>
        public long? CalcLength { get; set; }

        /// <summary>
        /// Gets or sets the calculates total acual stored length in bytes.
        /// </summary>
        /// <value>The calculates total acual stored length in bytes.</value>
        public long? StoredCalcLength { get; set; }

        /// <summary>
        /// Gets the stored size formatted as a string.
        /// </summary>
        /// <value>The hosted size.</value>
        public string StoredLength
        {
            get
            {
                // A null total means the size has not been assigned yet, shown as a calculating
                // text.
                if (!this.StoredCalcLength.HasValue)
                {
                    return Resources.Calculating;
                }
                else
                {
                    return FormatHelper.FormatSizeEx(this.StoredCalcLength.Value);
                }
            }
        }

        /// <summary>
        /// Gets the total selection length formatted as a string.
        /// </summary>
        /// <value>The total selection length.</value>
        public string Length
        {
            get
            {
                // Same rule as StoredLength, applied to the selection's total length.
                if (!this.CalcLength.HasValue)
                {
                    return Resources.Calculating;
                }
                else
                {
                    return FormatHelper.FormatSizeEx(this.CalcLength.Value);
                }
            }
        }

        public string LastModified
        {
            get
            {
                // must be a single Blob item
                if (this.Items.Length == 1 && this.Items[0] is MountBlobItem)
                {
                    var modified = ((MountBlobItem)this.Items[0]).LastModifiedUtc;

                    // has a last modified time and is not the DateTime.MinValue
                    if (modified != null && modified.Value != DateTime.MinValue)
                    {
                        return modified.Value.ToLocalTime().ToString("G"); // general date/time pattern (long time)
                    }
                }

                return Resources.NotApplicable;
            }
        }
    }
}
