/*
 * Derives the display strings for one or more mount items. Shell information (icon and type name)
 * is fetched lazily for a single selected item and cached in one field, so Icon and TypeName share
 * a single shell query. The size texts show the calculating text until the controller fills
 * CalcLength and StoredCalcLength. Dispose releases the cached icon, and the form's Dispose calls
 * it.
 */
using System;
using System.Drawing;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Mount;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    class MountItemPropertiesModel
    {
        #region Fields

        /// <summary>
        /// Stays null until the first Icon or TypeName access on a single selection. Dispose sets
        /// it back to null.
        /// </summary>
        private ShellInfo m_shellInfo = null;

        #endregion

        #region Constructors

        public MountItemPropertiesModel(Common.Storage.ICloudItem[] items)
        {
            this.Items = items;
        }

        #endregion

        #region Public properties

        public long? CalcLength { get; set; }
        public long? StoredCalcLength { get; set; }
        public Common.Storage.ICloudItem[] Items { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Runs only when an icon was fetched. If the cached info holds no icon, the cache is kept.
        /// After a reset, a later Icon access would query the shell again.
        /// </summary>
        public void Dispose()
        {
            if ((this.m_shellInfo != null) && (this.m_shellInfo.Icon != null))
            {
                this.m_shellInfo.Icon.Dispose();
                this.m_shellInfo = null;
            }
        }

        #endregion

        #region Private methods

        private void GetShellInfo(Common.Storage.ICloudItem item)
        {
            // Only the first call queries the shell. Later calls return the cached result even if
            // a different item is passed.
            if (this.m_shellInfo == null)
            {
                // A MountFolderItem is described with the Directory attribute and anything else
                // with Normal, which decides the folder or file icon and type name the shell
                // returns.
                this.m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.DisplayName | ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.TypeName,
                    FileAttributes = (item is MountFolderItem ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal),
                };

                ShellInfoHelper.GetShellInfo(item, this.m_shellInfo);
            }
        }

        #endregion

        #region Properties

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(this.Items[0]);

                    // The returned icon belongs to the cache and is disposed by Dispose, so
                    // callers keep their own copy, as the form does with ToBitmap.
                    return this.m_shellInfo.Icon;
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

                // Example: three MountFolderItems give the folder text with a count of 3. An empty
                // array also lands here with a count of 0, because All is true on an empty
                // sequence.
                if (this.Items.All(x => x is MountFolderItem))
                {
                    return string.Format(Resources.Folders, this.Items.Length);
                }

                if (this.Items.Any(x => x is MountFolderItem))
                {
                    // Example: two MountFolderItems and one MountBlobItem format as 2 and 1. Items
                    // of neither type are left out of both counts.
                    return string.Format(Resources.FoldersAndFiles, this.Items.Count(x => x is MountFolderItem), this.Items.Count(x => x is MountBlobItem));
                }

                // With no folder present, every item is counted as a file, including items that
                // are not MountBlobItem.
                return string.Format(Resources.Files, this.Items.Length);
            }
        }

        public string TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    this.GetShellInfo(this.Items[0]);

                    return this.m_shellInfo.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var mountItem = this.Items[0] as Common.Mount.IMountItem;
                    if (mountItem != null)
                    {
                        // The trailing slash is removed before escapes are decoded, so a path of
                        // "a%20b/" shows as "a b". A single item that is not a mount item gets the
                        // not-applicable text.
                        return Uri.UnescapeDataString(mountItem.MountInfo.Path.TrimEnd('/'));
                    }
                }

                return Resources.NotApplicable;
            }
        }

        public string StoredLength
        {
            get
            {
                // The same text for the stored total: calculating while null, a formatted size
                // once a total exists.
                return this.StoredCalcLength == null ? Resources.Calculating : FormatHelper.FormatSizeEx(this.StoredCalcLength.Value);
            }
        }

        public string Length
        {
            get
            {
                return this.CalcLength == null ? Resources.Calculating : FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (this.Items.Length == 1 && this.Items[0] is MountBlobItem)
                {
                    DateTime? lastModifiedDate = ((MountBlobItem)this.Items[0]).LastModifiedUtc;

                    // DateTime.MinValue is treated like a missing time and falls through to the
                    // not-applicable text. Folders and multiple selections also get that text.
                    if ((lastModifiedDate != null) && (lastModifiedDate.Value != DateTime.MinValue))
                    {
                        return lastModifiedDate.Value.ToLocalTime().ToString("G");
                    }
                }

                return Resources.NotApplicable;
            }
        }

        #endregion
    }
}
