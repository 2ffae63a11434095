/*
 * Supplies the text for a properties view over a set of folder and file items. SetItems stores the
 * parent and the items, and each text property works out its value from them on every read. With
 * one item the properties show that folder's details; with several they show counts or a
 * not-applicable text. Length shows a calculating text until a caller assigns CalcLength.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    internal class FolderPropertiesModel
    {
        public FolderPropertiesModel()
        {
        }

        //--------------------------------------------------------------
        public ICloudItem Parent
        {
            get;
            private set;
        }

        public object[] Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Must run before any text property is read, because each of them reads Items.
        /// </summary>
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
                    // The directory attribute makes the shell report a folder type name for the
                    // single item, which is cast to a folder.
                    var info = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.SmallIcon |
                            ShellInfoAttributes.TypeName |
                            ShellInfoAttributes.DisplayName |
                            ShellInfoAttributes.SysIconIndex,
                        FileAttributes = System.IO.FileAttributes.Directory
                    };
                    var folderItem = new FolderItem((Infrastructure.Folder)Items[0]);
                    ShellInfoHelper.GetShellInfo(folderItem, info);
                    return info.TypeName;
                }
                return Resources.NotApplicable;
            }
        }

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                    return ((Infrastructure.Folder)Items[0]).Name;
                // With several items, all folders gives a folder count; otherwise folders and
                // files are counted separately. For example, two folders and one file fill
                // FoldersAndFiles with 2 and 1, and items of neither type are left out of both
                // counts.
                if (Items.All(x => x is Infrastructure.Folder))
                    return string.Format(Resources.Folders, Items.Length);
                return string.Format(
                    Resources.FoldersAndFiles,
                    Items.Count(x => x is Infrastructure.Folder),
                    Items.Count(x => x is Infrastructure.File));
            }
        }

        public string Url
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;
                // Unescapes percent-encoded characters, so a %20 in the folder Uri shows as a
                // space.
                return Uri.UnescapeDataString(((Infrastructure.Folder)Items[0]).Uri);
            }
        }

        //--------------------------------------------------------------
        public long? CalcLength
        {
            get;
            set;
        }

        public string Length
        {
            get
            {
                // A null CalcLength means no size has been set yet, so the calculating text is
                // shown instead of a number.
                if (CalcLength == null)
                    return Resources.Calculating;
                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }
    }
}
