/*
 * Holds the state of a properties dialog for one or more S3 folders and objects. Read-only display
 * values (type, name, URL, size) come from Items. There are three groups of editable settings:
 * content headers that read as null until first assigned, default attributes kept as an
 * original/current pair, and an ACL kept as an original/current reference pair. The Set... methods
 * load a baseline into both halves of a pair, and the property setters change only the current
 * half. An edit that counts as a change sets IsModified, which raises PropertyChanged; SetItems
 * must run before Type, Name or Url are read, since they index Items.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    class FolderPropertiesModel
    {
        /// <summary>
        /// Raised on every assignment to IsModified, even when the value is unchanged, with empty
        /// event data.
        /// </summary>
        public event EventHandler<EventArgs> PropertyChanged;

        private bool m_isModified;

        /// <summary>
        /// Pending header values; a header counts as changed only once its setter has run, so these
        /// start null and are read through the flagged getters below.
        /// </summary>
        private string m_contentType;
        private string m_contentEncoding;
        private string m_contentLanguage;
        private string m_contentDisposition;
        private string m_cacheControl;

        /// <summary>
        /// Each default attribute has an original value loaded by its SetDefAttr method and a
        /// current value changed by its property; DefAttrModified compares each pair.
        /// </summary>
        private string m_originalDefAttrContentType;
        private string m_currentDefAttrContentType;
        private string m_originalDefAttrContentDisposition;
        private string m_currentDefAttrContentDisposition;
        private string m_originalDefAttrContentEncoding;
        private string m_currentDefAttrContentEncoding;
        private string m_originalDefAttrContentLanguage;
        private string m_currentDefAttrContentLanguage;
        private string m_originalDefAttrCacheControl;
        private string m_currentDefAttrCacheControl;

        /// <summary>
        /// Compared by reference, not by content, in AclModified.
        /// </summary>
        private S3AccessControlPolicy m_currentAcl;
        private S3AccessControlPolicy m_originalAcl;
        public FolderPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }

        public TalraRo.CloudXplorer.Common.Storage.ICloudItem Parent { get; private set; }

        public object[] Items { get; private set; }

        /// <summary>
        /// Replaces the selection without raising PropertyChanged.
        /// </summary>
        public void SetItems(TalraRo.CloudXplorer.Common.Storage.ICloudItem parent, object[] items)
        {
            Parent = parent;
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate first keeps a handler removed after the null check from turning
            // the call into a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        #region Properties

        public bool IsModified
        {
            get { return m_isModified; }
            set
            {
                // No equality check here, so assigning false raises the event as well.
                m_isModified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public string Type
        {
            get
            {
                // With exactly one item, the shell helper is asked for the type name of a
                // FolderItem wrapping it, using directory file attributes; any other count shows
                // the not-applicable text.
                if (Items.Length == 1)
                {
                    var shellInfo = new Common.ShellInfo { Attributes = Common.ShellInfoAttributes.Icon | Common.ShellInfoAttributes.DisplayName | Common.ShellInfoAttributes.UseFileAttributes | Common.ShellInfoAttributes.TypeName, FileAttributes = System.IO.FileAttributes.Directory };
                    Common.ShellInfoHelper.GetShellInfo(new FolderItem((S3Folder)Items[0]), shellInfo);
                    return shellInfo.TypeName;
                }

                return Properties.Resources.NotApplicable;
            }
        }
        public string Name
        {
            get
            {
                // One item is shown by its own name; otherwise a summary is built. For example,
                // three folders give the Folders text with 3, two folders and one object give
                // FoldersAndObjects with 2 and 1, and no folders give Objects with the total
                // count.
                if (Items.Length == 1)
                {
                    return ((S3Folder)Items[0]).Name;
                }

                if (Array.TrueForAll(Items, x => x is S3Folder))
                {
                    return String.Format(Properties.Resources.Folders, Items.Length);
                }

                if (Array.Exists(Items, x => x is S3Folder))
                {
                    // Only S3Folder and S3Object items are counted here, so items of other types
                    // appear in neither number.
                    return String.Format(Properties.Resources.FoldersAndObjects, Array.FindAll(Items, x => x is S3Folder).Length, Array.FindAll(Items, x => x is S3Object).Length);
                }

                return String.Format(Properties.Resources.Objects, Items.Length);
            }
        }

        public string Url
        {
            get
            {
                if (Items.Length > 1)
                    return Properties.Resources.NotApplicable;

                // Percent-escapes in the single item's Uri are decoded for display, so %20 is
                // shown as a space.
                return Uri.UnescapeDataString(((IS3Item)Items[0]).Uri);
            }
        }

        /// <summary>
        /// Null while the size is still being worked out; Length then shows the calculating text.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                if (CalcLength == null)
                    return Properties.Resources.Calculating;

                return Common.FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        public bool ContentTypeModified { get; private set; }

        /// <summary>
        /// Reads null until the setter first runs. The setter compares against that getter, so
        /// assigning null to an untouched header does nothing. Assigning "text/plain" stores it and
        /// sets ContentTypeModified and IsModified. The flag then stays true even if null is
        /// assigned later.
        /// </summary>
        public string ContentType
        {
            get
            {
                return ContentTypeModified ? m_contentType : null;
            }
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

        public bool ContentEncodingModified { get; private set; }

        /// <summary>
        /// Same read-null-until-set pattern as ContentType.
        /// </summary>
        public string ContentEncoding
        {
            get
            {
                return ContentEncodingModified ? m_contentEncoding : null;
            }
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

        public bool ContentDispositionModified { get; private set; }

        /// <summary>
        /// Same read-null-until-set pattern as ContentType.
        /// </summary>
        public string ContentDisposition
        {
            get
            {
                return ContentDispositionModified ? m_contentDisposition : null;
            }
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

        public bool ContentLanguageModified { get; private set; }

        /// <summary>
        /// Same read-null-until-set pattern as ContentType.
        /// </summary>
        public string ContentLanguage
        {
            get
            {
                return ContentLanguageModified ? m_contentLanguage : null;
            }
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

        public bool CacheControlModified { get; private set; }

        /// <summary>
        /// Same read-null-until-set pattern as ContentType.
        /// </summary>
        public string CacheControl
        {
            get
            {
                return CacheControlModified ? m_cacheControl : null;
            }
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

        public bool PropertiesModified
        {
            get
            {
                // Checks the stored values, not the Modified flags, so a header that was set and
                // then set back to null does not count here.
                return m_contentType != null || m_contentEncoding != null || m_contentLanguage != null || m_cacheControl != null || m_contentDisposition != null;
            }
        }

        public void ResetProperties()
        {
            // Clears only the stored values; the per-header Modified flags and IsModified keep
            // their state.
            m_cacheControl = m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = null;
        }

        #endregion

        #region Default Attributes

        public bool DefAttrModified
        {
            get
            {
                // String != compares by value, so this turns false again when every edit is
                // reverted, unlike IsModified, which stays true.
                return m_originalDefAttrContentType != m_currentDefAttrContentType
                    || m_originalDefAttrContentEncoding != m_currentDefAttrContentEncoding
                    || m_originalDefAttrContentLanguage != m_currentDefAttrContentLanguage
                    || m_originalDefAttrCacheControl != m_currentDefAttrCacheControl
                    || m_originalDefAttrContentDisposition != m_currentDefAttrContentDisposition;
            }
        }

        public string DefAttrContentType
        {
            get
            {
                return m_currentDefAttrContentType;
            }
            set
            {
                // IsModified is set only when the new value differs from the loaded original;
                // changing it back later does not clear IsModified.
                m_currentDefAttrContentType = value;
                if (m_currentDefAttrContentType != m_originalDefAttrContentType)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentType(string value)
        {
            // Loads the baseline into both halves, so DefAttrModified reads false afterwards and
            // IsModified is left untouched; calling it after an edit discards that edit.
            m_currentDefAttrContentType = m_originalDefAttrContentType = value;
        }

        public string DefAttrContentDisposition
        {
            get
            {
                return m_currentDefAttrContentDisposition;
            }
            set
            {
                m_currentDefAttrContentDisposition = value;
                if (m_currentDefAttrContentDisposition != m_originalDefAttrContentDisposition)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentDisposition(string value)
        {
            // Loads the baseline the same way as SetDefAttrContentType.
            m_currentDefAttrContentDisposition = m_originalDefAttrContentDisposition = value;
        }

        public string DefAttrContentEncoding
        {
            get
            {
                return m_currentDefAttrContentEncoding;
            }
            set
            {
                m_currentDefAttrContentEncoding = value;
                if (m_currentDefAttrContentEncoding != m_originalDefAttrContentEncoding)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentEncoding(string value)
        {
            // Loads the baseline the same way as SetDefAttrContentType.
            m_currentDefAttrContentEncoding = m_originalDefAttrContentEncoding = value;
        }

        public string DefAttrContentLanguage
        {
            get
            {
                return m_currentDefAttrContentLanguage;
            }
            set
            {
                m_currentDefAttrContentLanguage = value;
                if (m_currentDefAttrContentLanguage != m_originalDefAttrContentLanguage)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentLanguage(string value)
        {
            // Loads the baseline the same way as SetDefAttrContentType.
            m_currentDefAttrContentLanguage = m_originalDefAttrContentLanguage = value;
        }

        public string DefAttrCacheControl
        {
            get
            {
                return m_currentDefAttrCacheControl;
            }
            set
            {
                m_currentDefAttrCacheControl = value;
                if (m_currentDefAttrCacheControl != m_originalDefAttrCacheControl)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrCacheControl(string value)
        {
            // Loads the baseline the same way as SetDefAttrContentType.
            m_currentDefAttrCacheControl = m_originalDefAttrCacheControl = value;
        }
        #endregion

        #region ACL

        public void SetAcl(S3AccessControlPolicy acl)
        {
            // Both fields hold the same reference, so AclModified reads false until a different
            // instance is assigned.
            m_currentAcl = m_originalAcl = acl;
        }

        public bool AclModified
        {
            // A new policy object with the same grants still counts as modified, and assigning the
            // original instance back counts as unmodified.
            get { return !ReferenceEquals(m_currentAcl, m_originalAcl); }
        }

        public S3AccessControlPolicy Acl
        {
            get
            {
                return m_currentAcl;
            }
            set
            {
                m_currentAcl = value;
                // Raises IsModified only when the assigned instance differs from the loaded one.
                if (AclModified)
                {
                    IsModified = true;
                }
            }
        }
        #endregion
    }
}
