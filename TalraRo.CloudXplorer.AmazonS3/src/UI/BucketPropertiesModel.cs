/*
 * Backs a properties view for one or more S3 buckets. Display strings are derived from Items, and
 * each editable setting keeps an original and a current value so that its Modified flag tells
 * whether the user changed it. Callers seed values through SetItems and the Set* methods, which
 * make original and current equal and raise no event. Later assignments through the matching
 * properties update only the current value and set IsModified, which fires PropertyChanged. The
 * five content strings have no original; a per-field flag instead records that a value was once
 * set.
 */
using System;
using System.Collections.Specialized;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class BucketPropertiesModel
    {
        /// <summary>
        /// Backing field for IsModified; every assignment to it goes through the setter, which
        /// raises PropertyChanged even when the value is unchanged.
        /// </summary>
        bool m_isModified;

        string m_contentType;
        string m_contentEncoding;
        string m_contentLanguage;
        string m_contentDisposition;
        string m_cacheControl;
        bool m_permissionsApplyAll;

        /// <summary>
        /// The original and current ACL are compared with != in AclModified; SetAcl makes them the
        /// same, so nothing counts as changed until a different policy is assigned.
        /// </summary>
        S3AccessControlPolicy m_currentAcl;
        S3AccessControlPolicy m_originalAcl;

        /// <summary>
        /// NameValueCollection has no equality operator, so MetadataModified compares these two
        /// fields by reference.
        /// </summary>
        NameValueCollection m_currentMetadata;
        NameValueCollection m_originalMetadata;

        bool m_currentVersioning;
        bool m_originalVersioning;

        bool m_currentMfaDelete;
        bool m_originalMfaDelete;

        bool m_currentRequesterPays;
        bool m_originalRequesterPays;

        S3WebsiteConfig m_currentWebsiteConfig;
        S3WebsiteConfig m_originalWebsiteConfig;

        S3LoggingConfig m_currentLoggingConfig;
        S3LoggingConfig m_originalLoggingConfig;
        

        /// <summary>
        /// IsReadOnly is only stored for callers to read; the setters below do not consult it.
        /// </summary>
        public BucketPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }
        
        public S3Bucket[] Items { get; private set;}
        
        /// <summary>
        /// Must be called before reading Name, Location, CreatedAt, TypeName or Url, because each
        /// of them reads Items.
        /// </summary>
        public void SetItems(ICloudItem parent, S3Bucket[] items)
        {
            Parent = parent;
            Items = items;
        }

        /// <summary>
        /// Copying the delegate to a local first means a handler removed between the null check and
        /// the call cannot cause a call on null.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e)
        {
            EventHandler<EventArgs> handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsModified
        {
            get { return m_isModified; }
            set
            { 
                m_isModified = value;
                OnPropertyChanged(EventArgs.Empty); 
            }
        }

        /// <summary>
        /// Toggling this while the ACL is unedited sets the original ACL to null. AclModified then
        /// compares the current ACL against null, so a loaded, non-null ACL now counts as modified
        /// and is saved with the new apply-to-all choice.
        /// </summary>
        public bool PermissionsApplyAll
        {
            get { return m_permissionsApplyAll; }
            set
            {
                if (m_permissionsApplyAll != value)
                {
                    m_permissionsApplyAll = value;

                    if (!AclModified)
                    {
                        m_originalAcl = null;
                    }

                    IsModified = true;
                }
            }
        }
        
        public string Name
        {
            get
            {
                // For example, three buckets format Resources.Buckets with 3 instead of showing a
                // single name.
                return Items.Length == 1 ? Items[0].Name : 
                       String.Format(Resources.Buckets, Items.Length);
            }
        }

        public string Location
        {
            get
            {
                // A value appears only for exactly one bucket whose Location is not null; every
                // other case shows NotApplicable.
                if (Items.Length == 1)
                {
                    S3Bucket item = Items[0];
                    if (item.Location != null)
                        return item.Location.ToString();
                }
                return Resources.NotApplicable;
            }
        }

        public string CreatedAt
        {
            get
            {
                if (Items.Length == 1)
                {
                    DateTime dt = Items[0].Properties.CreatedAt;
                    // The stored time is converted to local time and then formatted with the
                    // culture's "G" pattern (short date and long time).
                    dt = dt.ToLocalTime();
                    return dt.ToString("G");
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
                return Items.Length == 1 ? Resources.Bucket : Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                // A single bucket shows its own Uri, and more than one bucket shows NotApplicable.
                return Items.Length > 1 ? Resources.NotApplicable : Items[0].Uri;
            }
        }

        /// <summary>
        /// Null means the size is still being worked out; Length shows Resources.Calculating until
        /// a value is assigned.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                return CalcLength == null ? Resources.Calculating : CalcLength.Value.FormatSizeEx();
            }
        }

        
        public bool ContentTypeModified { get; private set; }

        public string ContentType
        {
            // Until the first real change, the getter returns null. Setting null first is
            // therefore a no-op, while any non-null string is stored and marks the field and the
            // model as modified. The other four content strings below follow the same pattern.
            get { return ContentTypeModified ? m_contentType : null; }
            set
            {
                // Assigning the value the field already holds leaves both flags untouched.
                if (ContentType != value)
                {
                    m_contentType = value;
                    ContentTypeModified = true;
                    IsModified = true;
                }
            }
        }

        
        public bool ContentEncodingModified { get; private set; }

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
        
        
        public bool ContentDispositionModified { get; private set; }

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

        
        public bool ContentLanguageModified { get; private set; }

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
        
        
        public bool CacheControlModified { get; private set; }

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


        public bool PropertiesModified
        {
            get
            {
                // Reads the backing strings rather than the *Modified flags. A field set to "text"
                // and then back to null keeps its flag but no longer counts here.
                return m_contentType != null || 
                       m_contentEncoding != null || 
                       m_contentLanguage != null ||
                       m_cacheControl != null ||
                       m_contentDisposition != null;
            }
        }


        /// <summary>
        /// Clears only the five strings. The *Modified flags and IsModified keep their values, so a
        /// flagged field's getter now returns null.
        /// </summary>
        public void ResetProperties()
        {
            m_cacheControl = m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = null;
        }

        /// <summary>
        /// Seeds both original and current with the loaded policy, so no change is recorded and no
        /// event fires.
        /// </summary>
        public void SetAcl(S3AccessControlPolicy acl)
        {
            m_originalAcl = m_currentAcl = acl;
        }

        public bool AclModified
        {
            get { return m_currentAcl != m_originalAcl; }
        }

        public S3AccessControlPolicy Acl
        {
            get { return m_currentAcl; }
            set
            {
                m_currentAcl = value;

                // Assigning the original policy back does not clear IsModified; the setter only
                // ever sets it to true.
                if (AclModified)
                {
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Both fields refer to the same collection. Editing that collection in place is therefore
        /// not detected, and a different collection must be assigned to Metadata before
        /// MetadataModified turns true.
        /// </summary>
        public void SetMetadata(NameValueCollection metadata)
        {
            m_originalMetadata = m_currentMetadata = metadata;
        }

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
                {
                    IsModified = true;
                }
            }
        }

        public void SetVersioning(bool enabled)
        {
            // Like the other Set* methods, this seeds the baseline without marking the model
            // modified.
            m_originalVersioning = m_currentVersioning = enabled;
        }

        public bool Versioning
        {
            get { return m_currentVersioning; }
            set
            {
                m_currentVersioning = value;

                // For example, with an original of false, setting true makes IsModified true;
                // setting false again makes VersioningModified false, but IsModified stays true.
                if (VersioningModified)
                {
                    IsModified = true;
                }
            }
        }

        public bool VersioningModified
        {
            get { return m_currentVersioning != m_originalVersioning; }
        }

        public void SetMfaDelete(bool mfaDelete)
        {
            // Seeds the MFA-delete baseline; later changes go through MfaDelete.
            m_originalMfaDelete = m_currentMfaDelete = mfaDelete;
        }

        public bool MfaDelete
        {
            get { return m_currentMfaDelete; }
            set
            {
                m_currentMfaDelete = value;

                if (MfaDeleteModified)
                {
                    IsModified = true;
                }
            }
        }

        public bool MfaDeleteModified
        {
            get { return m_originalMfaDelete != m_currentMfaDelete; }
        }

        public void SetRequesterPays(bool payment)
        {
            // Seeds the requester-pays baseline; later changes go through RequesterPays.
            m_originalRequesterPays = m_currentRequesterPays = payment;
        }

        public bool RequesterPays
        {
            get { return m_currentRequesterPays; }
            set
            {
                m_currentRequesterPays = value;

                if (RequesterPaysModified)
                {
                    IsModified = true;
                }
            }
        }

        public bool RequesterPaysModified
        {
            get { return m_originalRequesterPays != m_currentRequesterPays; }
        }
        
        public void SetWebsiteConfig(S3WebsiteConfig config)
        {
            // Seeds the website configuration; WebsiteConfigModified compares the two values with
            // !=.
            m_originalWebsiteConfig = m_currentWebsiteConfig = config;
        }

        public bool WebsiteConfigModified
        {
            get { return m_currentWebsiteConfig != m_originalWebsiteConfig; }
        }

        public S3WebsiteConfig WebsiteConfig
        {
            get { return m_currentWebsiteConfig; }
            set
            {
                m_currentWebsiteConfig = value;

                if (WebsiteConfigModified)
                {
                    IsModified = true;
                }
            }
        }

        public void SetLoggingConfig(S3LoggingConfig config)
        {
            // Seeds the logging configuration; assigning null or a different config through
            // LoggingConfig marks the model modified.
            m_originalLoggingConfig = m_currentLoggingConfig = config;
        }

        public bool LoggingConfigModified
        {
            get { return m_currentLoggingConfig != m_originalLoggingConfig; }
        }

        public S3LoggingConfig LoggingConfig
        {
            get { return m_currentLoggingConfig; }
            set
            {
                m_currentLoggingConfig = value;

                if (LoggingConfigModified)
                {
                    IsModified = true;
                }
            }
        }
    }
}
