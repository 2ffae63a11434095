/*
 * Holds the state behind a properties view for one or more GsBucket items. A caller passes the
 * buckets to SetItems and loads each editable section through SetStorageClass, SetAcl,
 * SetVersioning, SetWebsiteConfig and SetLoggingConfig. Each of these stores the loaded value as
 * both original and current without marking anything changed. Edits then go through the property
 * setters, which set the section's own modified indicator and set IsModified, and that raises
 * PropertyChanged. Display strings are derived from Items. IsReadOnly is only stored here, and no
 * setter consults it.
 */
using System;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
    using TalraRo.CloudXplorer.GoogleStorage.Properties;

    internal class BucketPropertiesModel
    {
        /// <summary>
        /// Overall dirty flag for the whole view. It is only written through IsModified, so every
        /// change to it raises PropertyChanged.
        /// </summary>
        private bool m_isModified;

        /// <summary>
        /// Pending header values. Each stays null until its setter records a change, and
        /// PropertiesModified treats any non-null one as a pending edit.
        /// </summary>
        private string m_contentType;
        private string m_contentEncoding;
        private string m_contentLanguage;
        private string m_contentDisposition;
        private string m_cacheControl;

        private bool m_permissionsApplyAll;
        private GsStorageClass m_storageClass;
        /// <summary>
        /// Each section keeps a current and an original value. The Set method writes both, the
        /// public setter writes only the current one, and the Modified property compares the two.
        /// </summary>
        private GsAccessControlPolicy m_currentAcl;
        private GsAccessControlPolicy m_originalAcl;

        private bool m_currentVersioning;
        private bool m_originalVersioning;

        private GsWebsiteConfig m_currentWebsiteConfig;
        private GsWebsiteConfig m_originalWebsiteConfig;

        private GsLoggingConfig m_currentLoggingConfig;
        private GsLoggingConfig m_originalLoggingConfig;

        /// <summary>
        /// Only records the flag. Items stays null until SetItems is called, so the text properties
        /// must not be read before that.
        /// </summary>
        public BucketPropertiesModel(bool isReadOnly)
        {
            this.IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        public GsBucket[] Items { get; private set; }

        /// <summary>
        /// Stores the array as given. Name, CreatedAt, TypeName, StorageClass and Url all read
        /// Items, and Url reads Items[0], so at least one bucket is expected.
        /// </summary>
        public void SetItems(ICloudItem parent, GsBucket[] items)
        {
            this.Parent = parent;
            this.Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            this.PropertyChanged?.Invoke(this, e);
        }

        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsModified
        {
            get
            {
                return this.m_isModified;
            }
            set
            {
                // Every assignment raises PropertyChanged, even when the value is unchanged. The
                // section setters only ever assign true, and nothing in this class assigns false.
                this.m_isModified = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

        public bool PermissionsApplyAll
        {
            get
            {
                return this.m_permissionsApplyAll;
            }
            set
            {
                if (this.m_permissionsApplyAll != value)
                {
                    this.m_permissionsApplyAll = value;

                    // If the ACL itself was not edited, the original is dropped so that the
                    // current policy no longer compares equal to it. AclModified then reports true
                    // unless the current policy is also null.
                    if (!this.AclModified)
                    {
                        this.m_originalAcl = null;
                    }

                    this.IsModified = true;
                }
            }
        }

        #region Readonly text properties

        public string Name
        {
            get
            {
                // One bucket shows its own name. Otherwise the Buckets resource is formatted with
                // the count, so three selected buckets pass 3 as the format's first argument.
                if (this.Items.Length == 1)
                {
                    return this.Items[0].Name;
                }

                return String.Format(Resources.Buckets, this.Items.Length);
            }
        }

        public string CreatedAt
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    // The creation time is converted to local time and formatted with the general
                    // "G" pattern (short date plus long time) of the current culture.
                    return this.Items[0].Properties.CreatedAt.ToLocalTime().ToString("G");
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        public string TypeName
        {
            get
            {
                if (this.Items.Length == 1)
                {
                    return Resources.Bucket;
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        internal void SetStorageClass(GsStorageClass @class)
        {
            this.m_storageClass = @class;
        }

        public string StorageClass
        {
            get
            {
                // Only a count above one yields the not-applicable text. The switch below uses the
                // single value set by SetStorageClass, which keeps its default until that call.
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                switch (this.m_storageClass)
                {
                    case GsStorageClass.Standard:
                        return Resources.StandardStorageClass;
                    case GsStorageClass.Reduced:
                        return Resources.ReducedStorageClass;
                    case GsStorageClass.Nearline:
                        return Resources.NearlineStorageClass;
                    case GsStorageClass.Coldline:
                        return Resources.ColdlineStorageClass;
                    default:
                        return Resources.UnknownStorageClass;
                }
            }
        }

        public string Url
        {
            get
            {
                if (this.Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                // Requires at least one item, since the first bucket's Uri is read directly.
                return this.Items[0].Uri;
            }
        }

        #endregion Readonly text properties

        /// <summary>
        /// Total size supplied by the caller. Null means it is still being computed, and Length
        /// then shows the calculating text.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                if (!this.CalcLength.HasValue)
                {
                    return Resources.Calculating;
                }

                return FormatHelper.FormatSizeEx(this.CalcLength.Value);
            }
        }

        #region Properties section

        #region Content type

        public bool ContentTypeModified { get; private set; }

        public string ContentType
        {
            get
            {
                // Returns null until the setter has recorded a value, so an untouched field reads
                // as no change rather than as an empty header.
                return this.ContentTypeModified ? this.m_contentType : null;
            }
            set
            {
                // Compares with the getter, not the field. While unmodified the getter gives null,
                // so assigning null does nothing and assigning "" counts as a change.
                if (this.ContentType != value)
                {
                    this.m_contentType = value;
                    this.ContentTypeModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Content encoding

        public bool ContentEncodingModified { get; private set; }

        public string ContentEncoding
        {
            get
            {
                return this.ContentEncodingModified ? this.m_contentEncoding : null;
            }
            set
            {
                // Follows the same compare-then-flag pattern as ContentType, as do the three
                // headers below.
                if (this.ContentEncoding != value)
                {
                    this.m_contentEncoding = value;
                    this.ContentEncodingModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Content-Disposition

        public bool ContentDispositionModified { get; private set; }

        public string ContentDisposition
        {
            get
            {
                return this.ContentDispositionModified ? this.m_contentDisposition : null;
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

        #endregion

        #region Content language

        public bool ContentLanguageModified { get; private set; }

        public string ContentLanguage
        {
            get
            {
                return this.ContentLanguageModified ? this.m_contentLanguage : null;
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

        #endregion

        #region Cache control

        public bool CacheControlModified { get; private set; }

        public string CacheControl
        {
            get
            {
                return this.CacheControlModified ? this.m_cacheControl : null;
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

        #endregion

        public bool PropertiesModified
        {
            get
            {
                // Tests the backing fields rather than the Modified flags, so a header that was
                // edited to null is not counted here.
                return
                    this.m_contentType != null ||
                    this.m_contentEncoding != null ||
                    this.m_contentLanguage != null ||
                    this.m_cacheControl != null ||
                    this.m_contentDisposition != null;
            }
        }

        public void ResetProperties()
        {
            // Clears only the pending values. The Modified flags and IsModified keep their state,
            // so the getters still return the now-null fields.
            this.m_cacheControl = this.m_contentType = this.m_contentEncoding = this.m_contentDisposition =
                this.m_contentLanguage = null;
        }

        #endregion Properties section

        #region Permissions section

        public void SetAcl(GsAccessControlPolicy acl)
        {
            // Stores a freshly loaded policy as both original and current, so AclModified reads
            // false and IsModified is left untouched.
            this.m_originalAcl = this.m_currentAcl = acl;
        }

        public bool AclModified
        {
            get
            {
                // Uses the != operator of GsAccessControlPolicy, so a change is seen when Acl is
                // assigned something that operator treats as different from the loaded value.
                return this.m_originalAcl != this.m_currentAcl;
            }
        }

        public GsAccessControlPolicy Acl
        {
            get
            {
                return this.m_currentAcl;
            }
            set
            {
                this.m_currentAcl = value;

                // IsModified is only ever raised here. Assigning the original policy back leaves
                // it true.
                if (this.AclModified)
                {
                    this.IsModified = true;
                }
            }
        }

        #endregion Permissions section

        #region Versioning section

        public void SetVersioning(bool enabled)
        {
            // Stores both values so VersioningModified starts false. Call this before any edit.
            this.m_originalVersioning = this.m_currentVersioning = enabled;
        }

        public bool Versioning
        {
            get
            {
                return this.m_currentVersioning;
            }
            set
            {
                this.m_currentVersioning = value;

                // Example: loaded false, then set true, marks the view modified. Setting false
                // again makes VersioningModified false but leaves IsModified true.
                if (this.VersioningModified)
                {
                    this.IsModified = true;
                }
            }
        }

        public bool VersioningModified
        {
            get
            {
                return this.m_currentVersioning != this.m_originalVersioning;
            }
        }

        #endregion Versioning section

        #region Web site section

        public void SetWebsiteConfig(GsWebsiteConfig config)
        {
            // Same loading pattern as SetAcl. WebsiteConfigModified and LoggingConfigModified
            // below compare with != in the same way.
            this.m_originalWebsiteConfig = this.m_currentWebsiteConfig = config;
        }

        public bool WebsiteConfigModified
        {
            get
            {
                return this.m_originalWebsiteConfig != this.m_currentWebsiteConfig;
            }
        }

        public GsWebsiteConfig WebsiteConfig
        {
            get
            {
                return this.m_currentWebsiteConfig;
            }
            set
            {
                this.m_currentWebsiteConfig = value;

                if (this.WebsiteConfigModified)
                {
                    this.IsModified = true;
                }
            }
        }

        #endregion Web site section

        #region Logging section

        public void SetLoggingConfig(GsLoggingConfig config)
        {
            this.m_originalLoggingConfig = this.m_currentLoggingConfig = config;
        }

        public bool LoggingConfigModified
        {
            get
            {
                return this.m_originalLoggingConfig != this.m_currentLoggingConfig;
            }
        }

        public GsLoggingConfig LoggingConfig
        {
            get
            {
                return this.m_currentLoggingConfig;
            }
            set
            {
                this.m_currentLoggingConfig = value;

                if (this.LoggingConfigModified)
                {
                    this.IsModified = true;
                }
            }
        }

        #endregion Logging section
    }
}
