/*
 * Holds the files whose properties are shown and formats each field for display. With one file,
 * the name, shell type, path, modification time, ETag and icon come from that file. With several
 * files, the name becomes a count and the other per-file fields show a not-applicable text. Shell
 * information is fetched lazily once and cached, and Dispose releases its icon. The length reads
 * as a calculating text until a caller sets CalcLength.
 */
using TalraRo.CloudXplorer.Common;
using System;
using System.Drawing;
using System.IO;


namespace TalraRo.CloudXplorer.CloudDrive.UI
{
    class FilePropertiesModel : IDisposable
    {
        #region Fields

        /// <summary>
        /// Filled by the first GetShellInfo call; Dispose clears it only when it holds an icon.
        /// </summary>
        private ShellInfo m_shellInfo;

        #endregion

        #region Properties

        public bool IsReadOnly { get; private set; }

        public Common.Storage.ICloudItem Parent { get; private set; }

        public Infrastructure.File[] Items { get; private set; }

        #endregion

        #region Constructors

        public FilePropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        #endregion

        #region Methods

        public void SetItems(Common.Storage.ICloudItem parent, Infrastructure.File[] items)
        {
            Parent = parent;
            Items = items;
        }

        public void Dispose()
        {
            if (m_shellInfo != null)
            {
                if (m_shellInfo.Icon != null)
                {
                    m_shellInfo.Icon.Dispose();
                    m_shellInfo = null;
                }
            }
        }

        private ShellInfo GetShellInfo(object item)
        {
            // The argument is used only on the first call; later calls return the cached result
            // whatever item is passed, which holds here because only Items[0] is ever passed.
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo()
                {
                    Attributes =
                        ShellInfoAttributes.Icon |
                        ShellInfoAttributes.TypeName,
                    FileAttributes = FileAttributes.Normal
                };

                // ShellInfoHelper takes an ICloudItem, so the raw file is wrapped in a FileItem
                // before its icon and type name are looked up.
                Common.Storage.ICloudItem cloudItem = new FileItem((Infrastructure.File)item);
                ShellInfoHelper.GetShellInfo(cloudItem, m_shellInfo);
            }

            return m_shellInfo;
        }

        #endregion

        #region Public Properties

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    return Items[0].Name;
                }
                else
                {
                    // The resource is a format string that receives the item count, for example 3
                    // for three files.
                    return string.Format(Properties.Resources.Files, Items.Length);
                }
            }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1)
                {
                    var info = GetShellInfo(Items[0]);
                    if (info != null)
                    {
                        return info.TypeName;
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public string Path
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Properties.Resources.NotApplicable;
                }
                else
                {
                    // A leading slash is added to the name from the file's properties, so
                    // "docs/a.txt" becomes "/docs/a.txt".
                    return "/" + Items[0].Properties.Name;
                }
            }
        }

        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                if (CalcLength == null)
                {
                    return Properties.Resources.Calculating;
                }

                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    var item = Items[0];
                    // A missing or DateTime.MinValue timestamp counts as unknown; otherwise the
                    // UTC time is converted to local time and shown in the general "G" format.
                    if (item.Properties.LastModifiedUtc != null &&
                        item.Properties.LastModifiedUtc != DateTime.MinValue)
                    {
                        DateTime convertedDate =
                            item.Properties.LastModifiedUtc.Value.ToLocalTime();

                        return convertedDate.ToString("G");
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public string ETag
        {
            get
            {
                if (Items.Length == 1)
                {
                    return Items[0].Properties.ETag;
                }
                else
                {
                    return Properties.Resources.NotApplicable;
                }
            }
        }

        /// <summary>
        /// The icon belongs to the cached shell info and is disposed by Dispose, so a caller that
        /// keeps an image longer copies it, as the form does with ToBitmap.
        /// </summary>
        public Icon Icon
        {
            get
            {
                if (Items.Length == 1)
                {
                    var info = GetShellInfo(Items[0]);
                    if (info != null)
                    {
                        return info.Icon;
                    }
                }

                return null;
            }
        }

        #endregion
    }
}
