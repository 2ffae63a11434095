/*
 * Derives display strings for the properties dialog from a selection of mounted items: name, shell
 * type and icon, URL, last-modified time and the two size totals. A single selection gets
 * item-specific values; larger ones get counts or the not-applicable text. The size totals are
 * null until they are set from outside, and the shell lookup is made once, for the first item, and
 * cached.
 */
using System;
using System.Drawing;
using System.Linq;
using TalraRo.CloudXplorer.AzureFiles.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using LocalProperties = TalraRo.CloudXplorer.AzureFiles.Properties;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class MountItemPropertiesModel
    {
        private ShellInfo m_shellInfo;

        public MountItemPropertiesModel(ICloudItem[] items)
        {
            this.Items = items;
        }

        /// <summary>
        /// Null means not yet calculated. The controller sets both to zero when it starts and then
        /// adds partial sums.
        /// </summary>
        public Int64? CalcLength { get; set; }
        public Int64? StoredCalcLength { get; set; }
        public ICloudItem[] Items { get; private set; }

        /// <summary>
        /// The form calls this from its own Dispose. It disposes the cached icon and drops the
        /// cache.
        /// </summary>
        public void Dispose()
        {
            if (this.m_shellInfo != null)
            {
                if (this.m_shellInfo.Icon != null)
                {
                    this.m_shellInfo.Icon.Dispose();
                    this.m_shellInfo = null;
                }
            }
        }

        private void GetShellInfo(ICloudItem item)
        {
            if (this.m_shellInfo == null)
            {
                // Folder items are looked up with the Directory attribute, so the shell is asked
                // for a folder type and icon; all other items use Normal.
                this.m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.Icon | ShellInfoAttributes.TypeName,
                    FileAttributes = item is MountFolderItem ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal
                };
                ShellInfoHelper.GetShellInfo(item, this.m_shellInfo);
            }
        }

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    // GetShellInfo fills m_shellInfo as a side effect, and the field is then read
                    // directly.
                    this.GetShellInfo(this.Items[0]);
                    return this.m_shellInfo.Icon;
                }
                return null;
            }
        }

        public String Name
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return this.Items[0].Name;
                }
                else
                {
                    // Example: 3 folders and 2 blobs use FoldersAndFiles with 3 and 2, while 4
                    // folders use Folders with 4. Items that are neither MountFolderItem nor
                    // MountBlobItem add to neither FoldersAndFiles count.
                    if (this.Items.All(x => x is MountFolderItem))
                    {
                        return String.Format(LocalProperties.Resources.Folders, this.Items.Length);
                    }
                    else if (this.Items.Any(x => x is MountFolderItem))
                    {
                        return String.Format(LocalProperties.Resources.FoldersAndFiles, this.Items.Count(x => x is MountFolderItem), this.Items.Count(x => x is MountBlobItem));
                    }
                    else
                    {
                        return String.Format(LocalProperties.Resources.Files, this.Items.Length);
                    }
                }
            }
        }

        public String TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(this.Items[0]);
                    return this.m_shellInfo.TypeName;
                }
                return LocalProperties.Resources.NotApplicable;
            }
        }

        public String Url
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var item = this.Items[0] as IMountItem;
                    if (item != null)
                    {
                        // Trailing slashes are removed before unescaping, so share/My%20Dir/
                        // becomes share/My Dir. A single item that is not an IMountItem gets the
                        // not-applicable text.
                        return Uri.UnescapeDataString((item.MountInfo.Path).TrimEnd('/'));
                    }
                }
                return LocalProperties.Resources.NotApplicable;
            }
        }

        public String StoredLength
        {
            get
            {
                if (!this.StoredCalcLength.HasValue)
                {
                    return LocalProperties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.StoredCalcLength.Value);
            }
        }

        public String Length
        {
            get
            {
                if (!this.CalcLength.HasValue)
                {
                    return LocalProperties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public String LastModified
        {
            get
            {
                // Only a single blob shows a time. Folders and multi-item selections show not
                // applicable, and both null and DateTime.MinValue count as unknown.
                if (this.Items.Length == 1 && this.Items[0] is MountBlobItem)
                {
                    DateTime? modifiedUtc = ((MountBlobItem)this.Items[0]).LastModifiedUtc;
                    if (modifiedUtc.HasValue && modifiedUtc.Value != DateTime.MinValue)
                    {
                        DateTime modified = modifiedUtc.Value;
                        modified = modified.ToLocalTime();
                        return modified.ToString("G");
                    }
                }
                return LocalProperties.Resources.NotApplicable;
            }
        }
    }
}
