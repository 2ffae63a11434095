/*
 * Turns a selection of folder items into display strings for a properties view. SetItems must be
 * called first: every getter reads Items, and the single-item branches cast Items[0] to Folder.
 * Most getters show real values only when exactly one item is selected and otherwise return the
 * not-applicable text. Length depends on CalcLength, which some other code sets: it shows the
 * calculating text until a byte total arrives.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;
using TalraRo.CloudXplorer.GoogleDrive.Properties;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    internal class FolderPropertiesModel
    {
        #region Constructors

        public FolderPropertiesModel(bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;
        }

        #endregion

        #region Public properties

        public bool IsReadOnly { get; private set; }
        public ICloudItem Parent { get; private set; }
        public object[] Items { get; private set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Replaces both the parent and the item array together, so every getter reads the
        /// selection from this call.
        /// </summary>
        public void SetItems(ICloudItem parent, object[] items)
        {
            this.Parent = parent;
            this.Items = items;
        }

        #endregion

        #region Properties

        public string Type
        {
            get
            {
                // The shell is asked about the folder with the Directory attribute, so the type
                // name it returns is the one for a directory.
                if (this.Items.Length == 1)
                {
                    var shellInfo = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.DisplayName | ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.TypeName,
                        FileAttributes = System.IO.FileAttributes.Directory,
                    };

                    ShellInfoHelper.GetShellInfo(new FolderItem((Folder) this.Items[0]), shellInfo);

                    return shellInfo.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Name
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return ((Folder) this.Items[0]).Name;
                }

                // An empty array also takes this branch, because All is true on an empty sequence,
                // so it formats a folder count of 0. Example: three Folder items give the folder
                // text with a count of 3.
                if (this.Items.All(x => x is Folder))
                {
                    return string.Format(Resources.Folders, this.Items.Length);
                }

                // Items that are neither Folder nor File are counted in neither number, so the two
                // counts can add up to less than Items.Length.
                return string.Format(Resources.FoldersAndFiles, this.Items.Count(x => x is Folder), this.Items.Count(x => x is Infrastructure.File));
            }
        }

        public string CreatedAt
        {
            get
            {
                // Zero items fall through to Items[0], so this needs at least one item.
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                DateTime? value = ((Folder) this.Items[0]).Properties.CreatedUtc;
                // A stored UTC time is converted to local time and formatted with the current
                // culture's "G" pattern (short date plus long time), and a missing time shows the
                // none text.
                return value != null ? value.Value.ToLocalTime().ToString("G") : Resources.None;
            }
        }

        public string LastModifiedAt
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                DateTime? value = ((Folder)this.Items[0]).Properties.LastModifiedUtc;
                return value != null ? value.Value.ToLocalTime().ToString("G") : Resources.None;
            }
        }

        public string ETag
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                return ((Folder)this.Items[0]).Properties.ETag;
            }
        }

        public string Shared
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                return ((Folder)this.Items[0]).Properties.IsShared ? Resources.Yes : Resources.No;
            }
        }

        public string Path
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                object folder = this.Items[0];

                // Only trailing slashes are removed before a leading slash is added, so a
                // Properties.Name of "docs/" becomes "/docs".
                return "/" + ((Folder)folder).Properties.Name.TrimEnd('/');
            }
        }

        /// <summary>
        /// Null means no total is known yet, and Length then shows the calculating text.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                return this.CalcLength == null ? Resources.Calculating : FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public List<Property> Metadata { get; set; }

        #endregion
    }
}
