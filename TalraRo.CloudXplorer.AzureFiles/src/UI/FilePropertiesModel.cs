/*
 * Holds the state of a properties dialog for one or more File items: display strings derived from
 * the selection, plus pending edits to their content properties and metadata. Read-only display
 * properties such as TypeName, LastModified, ETag and Icon fall back to a not-applicable resource
 * string, or null, unless exactly one item is selected. Each editable property keeps an override
 * field and a *Modified flag, and its getter prefers the override once one is recorded. Every
 * effective edit sets IsModified, which fires PropertyChanged. SetItems must run before the
 * display properties are read, and Dispose releases the cached shell icon.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using LocalProperties = TalraRo.CloudXplorer.AzureFiles.Properties;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class FilePropertiesModel : IDisposable
    {
        /// <summary>
        /// Written only through the IsModified setter, so each change also raises PropertyChanged.
        /// </summary>
        private Boolean m_isModified;
        /// <summary>
        /// Override values written by the editable setters; these five fields are null until a
        /// setter records a change, and again after ResetProperties.
        /// </summary>
        private String m_contentType;
        private String m_contentEncoding;
        private String m_contentLanguage;
        private String m_contentDisposition;
        private String m_cacheControl;
        /// <summary>
        /// Shell type name and icon for the first item, fetched once by GetShellInfo and reused by
        /// TypeName and Icon.
        /// </summary>
        private ShellInfo m_shellInfo;
        /// <summary>
        /// Metadata changes are detected by reference: m_originalMetadata is the collection given
        /// to SetMetadata, and m_currentMetadata is the one last assigned through Metadata.
        /// </summary>
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        /// <summary>
        /// isReadOnly is only stored; nothing in this class checks it before accepting edits.
        /// </summary>
        public FilePropertiesModel(Boolean isReadOnly)
        {
            this.IsReadOnly = isReadOnly;
        }

        public Boolean IsReadOnly { get; private set; }
        public ICloudItem Parent { get; private set; }
        public File[] Items { get; private set; }

        /// <summary>
        /// Replaces the selection without clearing overrides, metadata or the cached shell info.
        /// The display getters index Items directly, so this has to run before they are read.
        /// </summary>
        public void SetItems(ICloudItem parent, File[] items)
        {
            this.Parent = parent;
            this.Items = items;
        }

        /// <summary>
        /// The handler is copied to a local so that a subscriber removed between the null check and
        /// the call cannot cause a null dereference.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e)
        {
            EventHandler<EventArgs> handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        public event EventHandler<EventArgs> PropertyChanged;
        public Boolean IsModified
        {
            get { return this.m_isModified; }
            // PropertyChanged is raised on every assignment, including one that leaves the value
            // unchanged.
            set
            {
                this.m_isModified = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Disposes the cached shell icon and, in that case, drops the cache so that a later
        /// TypeName or Icon read queries the shell again.
        /// </summary>
        public void Dispose()
        {
            if (this.m_shellInfo != null)
            {
                if (this.m_shellInfo.Icon != null)
                {
                    this.m_shellInfo.Icon.Dispose();
                    this.m_shellInfo = null;
                }
            }
        }

        /// <summary>
        /// Asks for the icon and type name with UseFileAttributes and Normal attributes, and casts
        /// the argument to File, so it must be one. The filled ShellInfo is cached on the first
        /// call, so later calls ignore their argument and return the same object.
        /// </summary>
        private ShellInfo GetShellInfo(Object item)
        {
            if (this.m_shellInfo == null)
            {
                this.m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.Icon | ShellInfoAttributes.TypeName,
                    FileAttributes = System.IO.FileAttributes.Normal
                };
                ShellInfoHelper.GetShellInfo(new FileItem((File)item), this.m_shellInfo);
            }

            return this.m_shellInfo;
        }

        public String Name
        {
            get
            {
                // With several items, the name is a count formatted into the Files resource; for
                // example, 3 selected files pass 3 to that format.
                if (this.Items.Length == 1)
                {
                    return this.Items[0].Name;
                }
                else
                {
                    return String.Format(LocalProperties.Resources.Files, this.Items.Length);
                }
            }
        }

        public String TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    ShellInfo shellInfo = this.GetShellInfo(this.Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.TypeName;
                    }
                }
                return LocalProperties.Resources.NotApplicable;
            }
        }

        public String Url
        {
            get
            {
                // Percent escapes are decoded for display, so a Uri ending in My%20File.txt shows
                // as My File.txt.
                if (this.Items.Length > 1)
                {
                    return LocalProperties.Resources.NotApplicable;
                }
                return Uri.UnescapeDataString(this.Items[0].Uri);
            }
        }

        /// <summary>
        /// Null means the size is still being computed, and Length then shows the Calculating text.
        /// It is set from outside this class once a total is known.
        /// </summary>
        public Int64? CalcLength { get; set; }
        public String Length
        {
            get
            {
                if (!this.CalcLength.HasValue)
                {
                    return LocalProperties.Resources.Calculating;
                }
                return FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        public String LastModified
        {
            get
            {
                // Only a single item with a known time is shown. The UTC value is converted to
                // local time and formatted with the general "G" pattern of the current culture.
                if (this.Items.Length == 1)
                {
                    if (this.Items[0].Properties.LastModifiedUtc.HasValue)
                    {
                        DateTime modified = this.Items[0].Properties.LastModifiedUtc.Value;
                        modified = modified.ToLocalTime();
                        return modified.ToString("G");
                    }
                }

                return LocalProperties.Resources.NotApplicable;
            }
        }

        public String ETag
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.ETag;
                }

                return LocalProperties.Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                // The icon belongs to the cached ShellInfo and is disposed by Dispose, so a caller
                // that needs it afterwards must make its own copy.
                if (this.Items.Length == 1)
                {
                    ShellInfo shellInfo = this.GetShellInfo(this.Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.Icon;
                    }
                }
                return null;
            }
        }

        public Boolean ContentTypeModified { get; private set; }
        public String ContentType
        {
            get
            {
                // Once modified, the override wins even when it is null. Otherwise a single item
                // shows its stored value, and a multi-item selection shows null.
                if (this.ContentTypeModified)
                {
                    return this.m_contentType;
                }
                else if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.ContentType;
                }
                return null;
            }
            set
            {
                // The comparison is against the effective value from the getter, so re-entering a
                // file's current value marks nothing; for example, an item with text/plain given
                // text/plain leaves ContentTypeModified false. The four properties below follow
                // the same pattern.
                if (this.ContentType != value)
                {
                    this.m_contentType = value;
                    this.ContentTypeModified = true;
                    this.IsModified = true;
                }
            }
        }

        public Boolean ContentEncodingModified { get; private set; }
        public String ContentEncoding
        {
            get
            {
                if (this.ContentEncodingModified)
                {
                    return this.m_contentEncoding;
                }
                else if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.ContentEncoding;
                }
                return null;
            }
            set
            {
                if (this.ContentEncoding != value)
                {
                    this.m_contentEncoding = value;
                    this.ContentEncodingModified = true;
                    this.IsModified = true;
                }
            }
        }

        public Boolean ContentDispositionModified { get; private set; }
        public String ContentDisposition
        {
            get
            {
                if (this.ContentDispositionModified)
                {
                    return this.m_contentDisposition;
                }
                else if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.ContentDisposition;
                }
                return null;
            }
            set
            {
                if (this.ContentDisposition != value)
                {
                    this.m_contentDisposition = value;
                    this.ContentDispositionModified = true;
                    this.IsModified = true;
                }
            }
        }

        public Boolean ContentLanguageModified { get; private set; }
        public String ContentLanguage
        {
            get
            {
                if (this.ContentLanguageModified)
                {
                    return this.m_contentLanguage;
                }
                else if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.ContentLanguage;
                }
                return null;
            }
            set
            {
                if (this.ContentLanguage != value)
                {
                    this.m_contentLanguage = value;
                    this.ContentLanguageModified = true;
                    this.IsModified = true;
                }
            }
        }

        public Boolean CacheControlModified { get; private set; }
        public String CacheControl
        {
            get
            {
                if (this.CacheControlModified)
                {
                    return this.m_cacheControl;
                }
                else if (this.Items.Length == 1)
                {
                    return this.Items[0].Properties.CacheControl;
                }
                return null;
            }
            set
            {
                if (this.CacheControl != value)
                {
                    this.m_cacheControl = value;
                    this.CacheControlModified = true;
                    this.IsModified = true;
                }
            }
        }

        /// <summary>
        /// Checks the override fields, not the *Modified flags, so this is true exactly when at
        /// least one override holds a non-null value. An override explicitly set to null counts as
        /// unmodified here, while its flag stays true.
        /// </summary>
        public Boolean PropertiesModified
        {
            get
            {
                return this.m_contentType != null
                    || this.m_contentEncoding != null
                    || this.m_contentLanguage != null
                    || this.m_cacheControl != null
                    || this.m_contentDisposition != null;
            }
        }

        /// <summary>
        /// The override values and the *Modified flags are cleared; IsModified keeps its
        /// state.
        /// </summary>
        public void ResetProperties()
        {
            this.m_cacheControl =
                this.m_contentType =
                this.m_contentEncoding =
                this.m_contentDisposition =
                this.m_contentLanguage = null;
            this.CacheControlModified =
                this.ContentTypeModified =
                this.ContentEncodingModified =
                this.ContentDispositionModified =
                this.ContentLanguageModified = false;
        }

        // Metadata-related
        public void SetMetadata(NameValueCollection metadata)
        {
            // Both fields point at the same collection, so MetadataModified starts false. Changes
            // made inside that collection in place do not change either reference.
            this.m_originalMetadata = this.m_currentMetadata = metadata;
        }

        public Boolean MetadataModified
        {
            get { return this.m_currentMetadata != this.m_originalMetadata; }
        }

        public NameValueCollection Metadata
        {
            get { return this.m_currentMetadata; }
            set
            {
                this.m_currentMetadata = value;
                // Assigning the original instance back clears MetadataModified but leaves
                // IsModified true, because this setter never resets IsModified.
                if (this.MetadataModified)
                {
                    this.IsModified = true;
                }
            }
        }
    }
}
