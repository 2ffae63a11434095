/*
 * Holds the selected folder and file objects and derives the display strings for a folder
 * properties view. Type, Name and Path each special-case a single selection and cast that item to
 * Folder. Larger selections get NotApplicable or a count summary. CalcLength is the running byte
 * total written by the controller, and Length formats it or reports Calculating while it is still
 * null.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.OneDrive.Infrastructure;
using TalraRo.CloudXplorer.OneDrive.Properties;

namespace TalraRo.CloudXplorer.OneDrive.UI
{
    internal class FolderPropertiesModel
    {
        public FolderPropertiesModel()
        {
        }

        public ICloudItem Parent { get; private set; }

        public object[] Items { get; private set; }

        public void SetItems(ICloudItem parent, object[] items)
        {
            Parent = parent;
            Items = items;
        }

        public string Type
        {
            get
            {
                if (Items.Length == 1)
                {
                    // The Directory file attribute asks the shell helper for a folder's type name
                    // alongside the icon and display name.
                    var shellInfo = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.DisplayName | ShellInfoAttributes.TypeName,
                        FileAttributes = System.IO.FileAttributes.Directory
                    };

                    ShellInfoHelper.GetShellInfo(new FolderItem((Folder)Items[0]), shellInfo);

                    return shellInfo.TypeName;
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    return ((Folder)Items[0]).Name;
                }
                else
                {
                    // Three folders yield the Folders format with 3. Two folders and one file
                    // yield FoldersAndFiles with 2 and 1.
                    if (Items.All(x => x is Folder))
                    {
                        return string.Format(Resources.Folders, Items.Length);
                    }
                    else
                    {
                        return string.Format(Resources.FoldersAndFiles, Items.Count(x => x is Folder), Items.Count(x => x is File));
                    }
                }
            }
        }

        public string Path
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                var obj = Items[0];

                // A slash is prepended and trailing slashes are trimmed, so a name of "a/b/" gives
                // "/a/b".
                return "/" + ((Folder)obj).Properties.Name.TrimEnd('/');
            }
        }

        /// <summary>
        /// Null means no total has been set yet.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                if (!CalcLength.HasValue)
                {
                    return Resources.Calculating;
                }

                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }
    }
}
