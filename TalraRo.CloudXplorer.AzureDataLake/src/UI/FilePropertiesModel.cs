using System;
using System.Linq;
using TalraRo.CloudXplorer.Azure.DataLake.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Azure.DataLake.UI
{
    /// <summary>
    /// Display model for the properties of one or more selected files.
    /// </summary>
    internal class FilePropertiesModel
    {
        public ICloudItem Parent { get; private set; }

        public Infrastructure.File[] Items { get; private set; }

        public void SetItems(ICloudItem parent, Infrastructure.File[] items)
        {
            Parent = parent;
            Items = items;
        }

        public string Name
        {
            get { return Items.Length == 1 ? Items[0].Name : string.Format(Resources.Files, Items.Length); }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1)
                {
                    var info = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.TypeName | ShellInfoAttributes.UseFileAttributes,
                        FileAttributes = System.IO.FileAttributes.Normal
                    };
                    ShellInfoHelper.GetShellInfo(new FileItem(Items[0]), info);
                    return info.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get { return Items.Length == 1 ? Uri.UnescapeDataString(Items[0].Uri) : Resources.NotApplicable; }
        }

        public string Length
        {
            get { return FormatHelper.FormatSizeEx(Items.Sum(x => x.Properties.Length.GetValueOrDefault())); }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1 && Items[0].Properties.LastModifiedUtc != null)
                {
                    return Items[0].Properties.LastModifiedUtc.Value.ToLocalTime().ToString("G");
                }

                return Resources.NotApplicable;
            }
        }
    }
}
