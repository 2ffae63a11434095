// What the folder properties form shows for the selected folders (and files beside them).
using System.Linq;
using TalraRo.CloudXplorer.CloudDrive.Infrastructure;
using TalraRo.CloudXplorer.CloudDrive.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    internal class FolderPropertiesModel
    {
        public ICloudItem Parent { get; private set; }

        public object[] Items { get; private set; }

        public long? CalcLength { get; set; }

        public void SetItems(ICloudItem parent, object[] items)
        {
            Parent = parent;
            Items = items;
        }

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    return ((ICloudDriveItem)Items[0]).Name;
                }

                if (Items.All(x => x is Folder))
                {
                    return string.Format(Resources.Folders, Items.Length);
                }

                return string.Format(Resources.FoldersAndFiles, Items.Count(x => x is Folder), Items.Count(x => x is File));
            }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1 && Items[0] is Folder)
                {
                    var shellInfo = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.Icon | ShellInfoAttributes.DisplayName | ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.TypeName,
                        FileAttributes = System.IO.FileAttributes.Directory,
                    };
                    ShellInfoHelper.GetShellInfo(new FolderItem((Folder)Items[0]), shellInfo);
                    return shellInfo.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Path
        {
            get
            {
                return Items.Length == 1 && Items[0] is Folder
                    ? "/" + ((Folder)Items[0]).Properties.Name.TrimEnd('/')
                    : Resources.NotApplicable;
            }
        }

        public string Length
        {
            get { return CalcLength == null ? Resources.Calculating : FormatHelper.FormatSizeEx(CalcLength.Value); }
        }
    }
}
