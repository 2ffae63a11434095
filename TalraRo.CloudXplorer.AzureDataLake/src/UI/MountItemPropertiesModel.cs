/*
 * Holds the text shown for one or more mounted items, plus the size totals the controller fills
 * in. Icon and type name come from shell information fetched once for the first item and kept
 * until Dispose; they apply only when a single item is shown. The other properties are worked out
 * again from Items on each read, with counts or a not-applicable text when several items are
 * shown.
 */
using System;
using System.Drawing;
using System.Linq;
using TalraRo.CloudXplorer.Azure.DataLake.Mount;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Mount;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class MountItemPropertiesModel
    {
        /// <summary>
        /// Filled lazily by GetShellInfo and shared by Icon and TypeName; Dispose frees its icon.
        /// </summary>
        private ShellInfo m_shellInfo = null;

        public MountItemPropertiesModel(ICloudItem[] items)
        {
            Items = items;
        }

        //--------------------------------------------------------------
        public long? CalcLength
        {
            get;
            set;
        }

        /// <summary>
        /// Null until the controller starts counting, so StoredLength shows the calculating text
        /// until then.
        /// </summary>
        public long? StoredCalcLength
        {
            get;
            set;
        }

        public ICloudItem[] Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Releases the cached icon; the shell data is cleared only when an icon was present.
        /// </summary>
        public void Dispose()
        {
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private void GetShellInfo(ICloudItem item)
        {
            // The first call fixes the cached data, so later calls with another item still return
            // the first item's values.
            if (m_shellInfo == null)
            {
                // Folders are queried with the directory attribute and everything else as a normal
                // file, so the shell picks a matching icon and type name.
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.SmallIcon |
                                 ShellInfoAttributes.TypeName |
                                 ShellInfoAttributes.DisplayName |
                                 ShellInfoAttributes.SysIconIndex,
                    FileAttributes = item is MountFolderItem ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal
                };
                ShellInfoHelper.GetShellInfo(item, m_shellInfo);
            }
        }

        public Icon Icon
        {
            get
            {
                if (Items.Length == 1)
                {
                    GetShellInfo(Items[0]);
                    return m_shellInfo.Icon;
                }
                return null;
            }
        }

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                    return Items[0].Name;
                if (Items.All(x => x is MountFolderItem))
                    return string.Format(Resources.Folders, Items.Length);
                // Mixed selections count folders and blob items separately; a selection with no
                // folders gives a plain file count.
                if (Items.Any(x => x is MountFolderItem))
                    return string.Format(
                        Resources.FoldersAndFiles,
                        Items.Count(x => x is MountFolderItem),
                        Items.Count(x => x is MountBlobItem));
                return string.Format(Resources.Files, Items.Length);
            }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1)
                {
                    GetShellInfo(Items[0]);
                    return m_shellInfo.TypeName;
                }
                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                if (Items.Length == 1)
                {
                    var mountItem = Items[0] as IMountItem;
                    // The trailing slash is trimmed before unescaping, so a path such as
                    // dir/sub%20x/ shows as dir/sub x.
                    if (mountItem != null)
                        return Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/'));
                }
                
                return Resources.NotApplicable;
            }
        }

        public string StoredLength
        {
            get
            {
                if (StoredCalcLength == null)
                    return Resources.Calculating;
                return FormatHelper.FormatSizeEx(StoredCalcLength.Value);
            }
        }

        public string Length
        {
            get
            {
                if (CalcLength == null)
                    return Resources.Calculating;
                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1 && Items[0] is MountBlobItem)
                {
                    var dtu = ((MountBlobItem)Items[0]).LastModifiedUtc;
                    // A missing time or DateTime.MinValue counts as unknown and gives the
                    // not-applicable text. A known UTC time is shown in local time, using the
                    // culture's general date and long time format.
                    if (dtu != null && dtu.Value != DateTime.MinValue)
                    {
                        var dt = dtu.Value;
                        dt = dt.ToLocalTime();
                        return dt.ToString("G");
                    }
                }
                return Resources.NotApplicable;
            }
        }
    }
}
