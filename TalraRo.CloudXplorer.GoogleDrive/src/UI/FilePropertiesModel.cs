/*
 * Builds the display strings for a properties view of one or more Google Drive files. Each getter
 * shows the single file's own value, or a shared not-applicable text when several items are set.
 * Callers construct it with the read-only flag and call SetItems before reading any property,
 * because nearly every getter reads Items. Length is filled in from outside through CalcLength.
 * The shell icon, display name and type name are fetched once and cached, and Dispose releases
 * that cached icon.
 */
using Ionic.Zip;
using System.Collections.Generic;
using System.Drawing;
using TalraRo.CloudXplorer.Common;
using System;
using TalraRo.CloudXplorer.GoogleDrive.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleDrive.UI
{
    class FilePropertiesModel : IDisposable
    {
        public FilePropertiesModel(bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly; 
        }

        public bool IsReadOnly { get; private set; }
        public Common.Storage.ICloudItem Parent { get; private set; }
        public Infrastructure.File[] Items { get; private set; }

        public void SetItems(Common.Storage.ICloudItem parent, Infrastructure.File[] items)
        {
            this.Parent = parent;
            this.Items = items;
        }

        /// <summary>
        /// Frees the icon handle owned by the cached shell info. When no icon was loaded, the cache
        /// is left as it is.
        /// </summary>
        public void Dispose()
        {
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private ShellInfo m_shellInfo;
        /// <summary>
        /// The first call fills the cache from the given item, and every later call returns that
        /// same instance whatever item is passed. This matches the getters, which only ever pass
        /// Items[0]. The item must be an Infrastructure File, or the cast throws.
        /// </summary>
        private ShellInfo GetShellInfo(object item)
        {
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.Icon  
                        | ShellInfoAttributes.DisplayName 
                        | ShellInfoAttributes.TypeName,
                    
                    FileAttributes= System.IO.FileAttributes.Normal
                };
                ShellInfoHelper.GetShellInfo(new FileItem((File)item), m_shellInfo);
            }

            return m_shellInfo;
        }

        public string Name
        {
            get
            {
                // A single item shows its own name. Otherwise the resource format receives the
                // count, so three items give that text formatted with 3.
                if (this.Items.Length == 1)
                {
                    return Items[0].Name;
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
                    var shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.TypeName;
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }

        /// <summary>
        /// Assumes at least one item. The download URL is preferred, and when it is null or empty a
        /// root-style path is built from the name, so a file named report.txt with no URL shows
        /// "/report.txt".
        /// </summary>
        public string Path
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Properties.Resources.NotApplicable;
                }

                string path = Items[0].Properties.DownloadUrl;
                if (string.IsNullOrEmpty(path))
                {
                    path = "/" + Items[0].Properties.Name;
                }

                return path;
            }
        }

        public string Owner
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Properties.Resources.NotApplicable;
                }

                File file = Items[0];
                // A missing owner yields an empty string, while the not-applicable text is kept
                // for multi-item selections.
                if (file.Properties.Owner == null)
                {
                    return string.Empty;
                }

                return file.Properties.Owner.ToQualifiedString();
            }
        }

        public string LastModifiedBy
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Properties.Resources.NotApplicable;
                }

                File file = Items[0];
                if (file.Properties.LastModifiedBy == null)
                {
                    return string.Empty;
                }

                return file.Properties.LastModifiedBy.ToQualifiedString(); 
            }
        }

        public long? CalcLength { get; set; }
        public string Length
        {
            get
            {
                // Null means the size is not yet known, so the view shows a calculating text until
                // the controller sets a value.
                if (!CalcLength.HasValue)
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
                if (this.Items.Length == 1)
                {
                    var date = Items[0].Properties.LastModifiedUtc;
                    // DateTime.MinValue is treated like no value and falls through to the
                    // not-applicable text. A real value is converted to local time and printed in
                    // the current culture's general "G" pattern.
                    if (date.HasValue && date.Value != DateTime.MinValue)
                    {
                        return date.Value.ToLocalTime().ToString("G");
                    }
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public string ETag
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return Items[0].Properties.ETag;
                }

                return Properties.Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    var shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.Icon;
                    }
                }

                return null;
            }
        }

        public List<Infrastructure.Property> Metadata { get; set; }
    }
}
