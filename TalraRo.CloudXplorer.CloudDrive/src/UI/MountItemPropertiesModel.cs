/*
 * Supplies the text and icon for a properties view of one or more mounted items. Length and stored
 * length come from values a caller sets later, and show a calculating message until then. The icon
 * and type name are read from the shell once for a single item and cached in m_shellInfo until
 * Dispose releases the icon. Properties that describe one item fall back to a not-applicable text
 * when several are selected.
 */
using TalraRo.CloudXplorer.CloudDrive.Mount;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Drawing;
using System.IO;
using System.Linq;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class MountItemPropertiesModel
    {
        /// <summary>
        /// Filled by GetShellInfo from the first item only. Items cannot change after construction,
        /// so the cache stays valid.
        /// </summary>
        private ShellInfo m_shellInfo;

        public MountItemPropertiesModel(ICloudItem[] items)
        {
            Items = items;
        }

        public long? CalcLength { get; set; }

        public long? StoredCalcLength { get; set; }

        public ICloudItem[] Items { get; private set; }

        /// <summary>
        /// Dispose the Icon
        /// </summary>
        public void Dispose()
        {
            // The cache is cleared only when it holds an icon, so a later Icon or TypeName read
            // fetches shell info again.
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private void GetShellInfo(ICloudItem item)
        {
            // Built only on first use, asking for both type name and icon in one call.
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.TypeName | ShellInfoAttributes.Icon,
                    FileAttributes = item is MountFolderItem ? FileAttributes.Directory : FileAttributes.Normal
                };

                ShellInfoHelper.GetShellInfo(item, m_shellInfo);
            }
        }

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    GetShellInfo(this.Items[0]);
                    return m_shellInfo.Icon;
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

                // All is true for an empty array, so zero items give the folders text with a count
                // of 0.
                if (Items.All(x => x is MountFolderItem))
                {
                    return string.Format(Properties.Resources.Folders, this.Items.Length);
                }

                // A mixed selection of, for example, 2 MountFolderItems and 3 MountBlobItems
                // formats as 2 folders and 3 files. Items of neither type appear in neither count.
                if (Items.Any(x => x is MountFolderItem))
                {
                    return string.Format(
                        Properties.Resources.FoldersAndFiles,
                        this.Items.Count(x => x is MountFolderItem),
                        this.Items.Count(x => x is MountBlobItem));
                }

                return string.Format(Properties.Resources.Files, this.Items.Length);
            }
        }

        public string TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    GetShellInfo(this.Items[0]);
                    return m_shellInfo.TypeName;
                }
                return Properties.Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var singleItem = this.Items[0] as IMountItem;
                    if (singleItem != null)
                    {
                        // Trailing slashes are dropped and percent-escapes decoded, so a path
                        // ending "my%20dir/" shows as "my dir".
                        return Uri.UnescapeDataString(singleItem.MountInfo.Path.TrimEnd('/'));
                    }
                }
                return Properties.Resources.NotApplicable;
            }
        }

        public string StoredLength
        {
            get
            {
                if (this.StoredCalcLength == null)
                {
                    return Properties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.StoredCalcLength.Value);
            }
        }

        public string Length
        {
            get
            {
                if (this.CalcLength == null)
                {
                    return Properties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (this.Items.Length == 1 && this.Items[0] is MountBlobItem)
                {
                    var lastModified = ((MountBlobItem)this.Items[0]).LastModifiedUtc;
                    // MinValue is treated like a missing date. Any other date prints in local time
                    // with the current culture's general date-time pattern.
                    if (lastModified != null && lastModified != DateTime.MinValue)
                    {
                        return lastModified.Value.ToLocalTime().ToString("G");
                    }
                }
                return Properties.Resources.NotApplicable;
            }
        }
    }
}
