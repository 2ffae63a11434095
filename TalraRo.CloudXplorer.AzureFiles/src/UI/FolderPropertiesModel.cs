/*
 * Backs a properties view for a selection of folders and files. It turns the selected items into
 * display strings and collects the user's edits to headers, default headers and metadata without
 * applying them. SetItems must be called first, since every display property reads Items and most
 * of them treat the first item as a Folder. Each editable value keeps its own record of whether it
 * changed. IsModified is a single flag that setters raise, firing PropertyChanged, and that no
 * code here clears; callers can read the per-value flags to decide what to write back.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using File = TalraRo.CloudXplorer.AzureFiles.Infrastructure.File;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class FolderPropertiesModel
    {
        public FolderPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        /// <summary>
        /// Selected objects as given; they may mix Folder and File instances, and their count
        /// decides whether single-item values or the NotApplicable text is shown.
        /// </summary>
        public object[] Items { get; private set; }
        
        /// <summary>
        /// Replaces the selection without raising PropertyChanged or resetting any edit state.
        /// </summary>
        public void SetItems(ICloudItem parent, object[] items)
        {
            Parent = parent;
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, e);
        }

        public event EventHandler<EventArgs> PropertyChanged;

        #region Modified

        private bool m_isModified;
        /// <summary>
        /// Every assignment raises PropertyChanged, even when the value is unchanged, so listeners
        /// are notified on each edit.
        /// </summary>
        public bool IsModified
        {
            get { return m_isModified; }
            set
            {
                m_isModified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Type

        public string Type
        {
            get
            {
                // With exactly one item, the shell is asked for a type name with the Directory
                // attribute supplied, so a folder type name comes back; the cast requires that
                // item to be a Folder.
                if (Items.Length == 1)
                {
                    var info = new ShellInfo
                    {
                        Attributes = ShellInfoAttributes.UseFileAttributes
                            | ShellInfoAttributes.TypeName,
                        FileAttributes = System.IO.FileAttributes.Directory,
                    };
                    ShellInfoHelper.GetShellInfo(new FolderItem((Folder)Items[0]), info);
                    return info.TypeName;
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        #endregion

        #region Name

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
                    // All returns true for an empty array, so an empty selection gives the Folders
                    // text with a count of 0.
                    if(Items.All(x => x is Folder))
                    {
                        return string.Format(Resources.Folders, Items.Length);
                    }
                    else
                    {
                        // Example: two folders and one file give FoldersAndFiles with 2 and 1;
                        // items that are neither Folder nor File count toward neither number.
                        if (Items.Any(x => x is Folder))
                        {
                            int folderCount = Items.Count(x => x is Folder);
                            int fileCount = Items.Count(x => x is File);
                            return string.Format(Resources.FoldersAndFiles, folderCount, fileCount);
                        }
                        else
                        {
                            // Reached only when no item is a Folder, so the whole array length is
                            // used as the file count.
                            return string.Format(Resources.Files, Items.Length);
                        }
                    }
                }
            }
        }

        #endregion

        #region Uri

        public string Url
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;
                // Unlike the other single-item values, this needs only IFileItem. Percent escapes
                // in the Uri are decoded for display, so "a%20b" shows as "a b".
                return Uri.UnescapeDataString(((IFileItem)Items[0]).Uri);
            }
        }

        #endregion

        #region ETag

        public string ETag
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;
                return ((Folder)Items[0]).Properties.ETag;
            }
        }

        #endregion

        #region LastModified

        public string LastModified
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;

                var folder = (Folder)Items[0];
                // Converted from UTC to local time and formatted with the current culture's "G"
                // pattern; an unknown time shows as an empty string.
                if (folder.Properties.LastModifiedUtc != null)
                    return folder.Properties.LastModifiedUtc.Value.ToLocalTime().ToString("G");
                else
                    return string.Empty;
            }
        }

        #endregion

        #region Length

        /// <summary>
        /// Filled in from outside once a size total is known; setting it raises no PropertyChanged.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                // Null means no total yet, so the placeholder text is shown instead of a size.
                if (CalcLength == null)
                    return Resources.Calculating;
                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        #endregion

        #region ContentType

        /// <summary>
        /// Set by the first setter call that changes ContentType and cleared only by
        /// ResetProperties; the other header sections follow the same pattern.
        /// </summary>
        public bool ContentTypeModified { get; private set; }

        private string m_contentType;

        public string ContentType
        {
            // Reads as null until an edit is made, so the first set compares against null.
            // Assigning null first is ignored, while assigning "text/plain" stores it, sets the
            // flag and raises IsModified.
            get { return ContentTypeModified ? m_contentType : null; }
            set
            {
                if (ContentType != value)
                {
                    m_contentType = value;
                    ContentTypeModified = true;
                    IsModified = true;
                }
            }
        }

        #endregion

        #region ContentEncoding

        public bool ContentEncodingModified { get; private set; }

        private string m_contentEncoding;

        public string ContentEncoding
        {
            get { return ContentEncodingModified ? m_contentEncoding : null; }
            set
            {
                if (ContentEncoding != value)
                {
                    m_contentEncoding = value;
                    ContentEncodingModified = true;
                    IsModified = true;
                }
            }
        }

        #endregion

        #region ContentDisposition

        public bool ContentDispositionModified { get; private set; }

        private string m_contentDisposition;

        public string ContentDisposition
        {
            get { return ContentDispositionModified ? m_contentDisposition : null; }
            set
            {
                if (ContentDisposition != value)
                {
                    m_contentDisposition = value;
                    ContentDispositionModified = true;
                    IsModified = true;
                }
            }
        }

        #endregion

        #region ContentLanguage

        public bool ContentLanguageModified { get; private set; }

        private string m_contentLanguage;

        public string ContentLanguage
        {
            get { return ContentLanguageModified ? m_contentLanguage : null; }
            set
            {
                if (ContentLanguage != value)
                {
                    m_contentLanguage = value;
                    ContentLanguageModified = true;
                    IsModified = true;
                }
            }
        }
        #endregion

        #region CacheControl

        public bool CacheControlModified { get; private set; }

        private string m_cacheControl;

        public string CacheControl
        {
            get { return CacheControlModified ? m_cacheControl : null; }
            set
            {
                if (CacheControl != value)
                {
                    m_cacheControl = value;
                    CacheControlModified = true;
                    IsModified = true;
                }
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Tests the fields rather than the Modified flags, so a header explicitly set to null does
        /// not count, and ResetProperties makes this false together with the flags.
        /// </summary>
        public bool PropertiesModified
        {
            get { return m_contentType != null || m_contentEncoding != null || m_contentLanguage != null || m_cacheControl != null || m_contentDisposition != null; }
        }

        /// <summary>
        /// Clears all five edited headers and their flags, but leaves IsModified as it was and
        /// raises no PropertyChanged.
        /// </summary>
        public void ResetProperties()
        {
            m_contentType = null;
            m_contentEncoding = null;
            m_contentDisposition = null;
            m_contentLanguage = null;
            m_cacheControl = null;
            ContentTypeModified = ContentEncodingModified = ContentDispositionModified = ContentLanguageModified = CacheControlModified = false;
        }

        #endregion

        #region DefaultProperties

        #region DefaultPropertiesModified

        /// <summary>
        /// Compares each current default value with the one last loaded, so reverting an edit makes
        /// this false again even though IsModified stays true.
        /// </summary>
        public bool DefAttrModified
        {
            get
            {
                return
                    m_originalDefAttrContentType != m_currentDefAttrContentType ||
                    m_originalDefAttrContentEncoding != m_currentDefAttrContentEncoding ||
                    m_originalDefAttrContentLanguage != m_currentDefAttrContentLanguage ||
                    m_originalDefAttrCacheControl != m_currentDefAttrCacheControl ||
                    m_originalDefAttrContentDisposition != m_currentDefAttrContentDisposition;
            }
        }

        #endregion

        #region ContentType

        private string m_originalDefAttrContentType;
        private string m_currentDefAttrContentType;

        /// <summary>
        /// String inequality compares by value, so IsModified is raised only when the new value
        /// differs from the loaded one.
        /// </summary>
        public string DefAttrContentType
        {
            get { return m_currentDefAttrContentType; }
            set
            {
                m_currentDefAttrContentType = value;
                if (m_currentDefAttrContentType != m_originalDefAttrContentType)
                    IsModified = true;
            }
        }

        /// <summary>
        /// Loads a value as both original and current, so it does not count as modified; it also
        /// overwrites any pending edit, so it belongs before user changes are accepted.
        /// </summary>
        public void SetDefAttrContentType(string value)
        {
            m_originalDefAttrContentType = m_currentDefAttrContentType = value;
        }

        #endregion

        #region ContentDisposition

        private string m_originalDefAttrContentDisposition;
        private string m_currentDefAttrContentDisposition;

        public string DefAttrContentDisposition
        {
            get { return m_currentDefAttrContentDisposition; }
            set
            {
                m_currentDefAttrContentDisposition = value;
                if (m_currentDefAttrContentDisposition != m_originalDefAttrContentDisposition)
                    IsModified = true;
            }
        }

        public void SetDefAttrContentDisposition(string value)
        {
            m_originalDefAttrContentDisposition = m_currentDefAttrContentDisposition = value;
        }

        #endregion

        #region ContentEncoding

        private string m_originalDefAttrContentEncoding;
        private string m_currentDefAttrContentEncoding;

        public string DefAttrContentEncoding
        {
            get { return m_currentDefAttrContentEncoding; }
            set
            {
                m_currentDefAttrContentEncoding = value;
                if (m_currentDefAttrContentEncoding != m_originalDefAttrContentEncoding)
                    IsModified = true;
            }
        }
        
        public void SetDefAttrContentEncoding(string value)
        {
            m_originalDefAttrContentEncoding = m_currentDefAttrContentEncoding = value;
        }

        #endregion

        #region ContentLanguage

        private string m_originalDefAttrContentLanguage;
        private string m_currentDefAttrContentLanguage;
        
        public string DefAttrContentLanguage
        {
            get { return m_currentDefAttrContentLanguage; }
            set
            {
                m_currentDefAttrContentLanguage = value;
                if (m_currentDefAttrContentLanguage != m_originalDefAttrContentLanguage)
                    IsModified = true;
            }
        }
        
        public void SetDefAttrContentLanguage(string value)
        {
            m_originalDefAttrContentLanguage = m_currentDefAttrContentLanguage = value;
        }

        #endregion

        #region CacheControl

        private string m_originalDefAttrCacheControl;
        private string m_currentDefAttrCacheControl;

        public string DefAttrCacheControl
        {
            get { return m_currentDefAttrCacheControl; }
            set
            {
                m_currentDefAttrCacheControl = value;
                if (m_currentDefAttrCacheControl != m_originalDefAttrCacheControl)
                    IsModified = true;
            }
        }

        public void SetDefAttrCacheControl(string value)
        {
            m_originalDefAttrCacheControl = m_currentDefAttrCacheControl = value;
        }

        #endregion

        #endregion

        #region Metadata

        /// <summary>
        /// These fields hold collection references, not copies of their contents.
        /// </summary>
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        /// <summary>
        /// Stores the same reference as both original and current, so nothing counts as modified
        /// until Metadata is assigned a different collection.
        /// </summary>
        public void SetMetadata(NameValueCollection metadata)
        {
            m_originalMetadata = m_currentMetadata = metadata;
        }

        /// <summary>
        /// Compares references only. Keys added to or removed from the loaded collection in place
        /// do not count; only assigning a different collection does, and assigning the loaded one
        /// back makes this false again.
        /// </summary>
        public bool MetadataModified
        {
            get { return m_currentMetadata != m_originalMetadata; }
        }
        
        public NameValueCollection Metadata
        {
            get { return m_currentMetadata; }
            set
            {
                m_currentMetadata = value;
                if (MetadataModified)
                    IsModified = true;
            }
        }
        
        #endregion
    }
}
