/*
 * Backs a properties dialog for one or more GsObjects. SetItems must run before any display
 * property is read; a single item shows that object's values, while several items show a count or
 * a not-applicable text. Editable header fields keep an override only after a setter sees a real
 * change, and metadata and ACL edits are detected by comparing the current instance with the one
 * handed to SetMetadata or SetAcl. Every change path ends in IsModified, whose PropertyChanged
 * event lets the view react. The shell type name and icon are looked up once and released by
 * Dispose.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class ObjectPropertiesModel : IDisposable
    {
        /// <summary>
        /// Set to true by any setter that detects a change; nothing in this class sets it back to
        /// false.
        /// </summary>
        private bool m_isModified;

        /// <summary>
        /// Override values for the editable headers. Each one is used by its getter only while the
        /// matching *Modified flag is set, and PropertiesModified reads these fields directly.
        /// </summary>
        private string m_contentType;
        private string m_contentEncoding;
        private string m_contentLanguage;
        private string m_contentDisposition;
        private string m_cacheControl;

        /// <summary>
        /// Cached result of the shell lookup for the first item; it owns the icon that Dispose
        /// releases.
        /// </summary>
        private ShellInfo m_shellInfo;

        /// <summary>
        /// Metadata and ACL pairs are compared by reference, not by content; the original is the
        /// instance given to SetMetadata or SetAcl.
        /// </summary>
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        private GsAccessControlPolicy m_currentAcl;
        private GsAccessControlPolicy m_originalAcl;

        public ObjectPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            Versions = new BindingList<ObjectProperties>();
        }

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        public GsObject[] Items { get; private set; }

        public void SetItems(ICloudItem parent, GsObject[] items)
        {
            Parent = parent;
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            EventHandler<EventArgs> propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, e);
        }

        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsModified
        {
            get { return m_isModified; }
            // Raises PropertyChanged on every assignment, even when the value is unchanged.
            set
            {
                m_isModified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // The cache is cleared only when an icon was obtained; Icon is IDisposable, and the
            // cache owns it.
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        /// <summary>
        /// Runs the lookup on the first call only. Later calls return the cached instance whatever
        /// item is passed, which works because callers pass only Items[0]; the cast requires a
        /// GsObject.
        /// </summary>
        private ShellInfo GetShellInfo(object item)
        {
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.SmallIcon | 
                        ShellInfoAttributes.TypeName | 
                        ShellInfoAttributes.Icon | 
                        ShellInfoAttributes.UseFileAttributes,
                    FileAttributes = FileAttributes.Normal,
                };

                ShellInfoHelper.GetShellInfo(new ObjectItem((GsObject)item), m_shellInfo);
            }

            return m_shellInfo;
        }

        public string Name
        {
            get {
                // For example, three items give Resources.Objects formatted with 3.
                return Items.Length == 1 ? 
                    Items[0].Name : 
                    string.Format(CultureInfo.CurrentCulture, Resources.Objects, Items.Length);
            }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1)
                {
                    ShellInfo shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                        return shellInfo.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                // The stored Uri is percent-escaped; unescaping makes it readable, so %20 becomes
                // a space.
                return Items.Length > 1 ? 
                    Resources.NotApplicable : 
                    Uri.UnescapeDataString(Items[0].Uri);
            }
        }

        public string Owner
        {
            get
            {
                if (Items.Length > 1)
                    return Resources.NotApplicable;

                GsObject item = Items[0];
                // A missing owner shows as an empty string, not as the not-applicable text used
                // for several items.
                return item.Properties.Owner == null ? string.Empty : item.Properties.Owner.ToQualifiedString();
            }
        }

        /// <summary>
        /// Set from outside once a size calculation finishes; while it is null, Length shows the
        /// calculating text.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                return CalcLength.HasValue ? 
                    FormatHelper.FormatSizeEx(CalcLength.Value) : 
                    Resources.Calculating;
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    DateTime? lastModified = Items[0].Properties.LastModified;
                    // A missing value and DateTime.MinValue both count as no date. Otherwise the
                    // date is shown in local time with the culture's general format.
                    return lastModified != null && lastModified.Value != DateTime.MinValue ? 
                        lastModified.Value.ToLocalTime().ToString("G", CultureInfo.CurrentCulture) : 
                        Resources.NotApplicable;
                }

                return Resources.NotApplicable;
            }
        }

        public string ETag
        {
            get { return Items.Length == 1 ? Items[0].Properties.ETag : Resources.NotApplicable; }
        }

        public string Generation
        {
            get { return Items.Length == 1 ? Items[0].Properties.VersionId : Resources.NotApplicable; }
        }

        public string DeletedTime
        {
            get
            {
                if (Items.Length == 1)
                {
                    DateTime? deletedTime = Items[0].Properties.DeletedTime;
                    return deletedTime != null && deletedTime.Value != DateTime.MinValue ? 
                        deletedTime.Value.ToLocalTime().ToString("G", CultureInfo.CurrentCulture) : 
                        Resources.NotApplicable;
                }

                return Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                if (Items.Length == 1)
                {
                    ShellInfo shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                        return shellInfo.Icon;
                }

                return null;
            }
        }

        public bool ContentTypeModified { get; private set; }

        public string ContentType
        {
            get
            {
                if (ContentTypeModified)
                    return m_contentType;

                // Without an override, a selection of several items yields null rather than any
                // one object's value.
                return Items.Length == 1 ? Items[0].Properties.ContentType : null;
            }
            set
            {
                // Compares with the effective value from the getter. Assigning "text/plain" to an
                // object that already has "text/plain" leaves every flag untouched; assigning
                // "text/html" stores it and sets ContentTypeModified and IsModified.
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
            get
            {
                if (ContentEncodingModified)
                    return m_contentEncoding;

                return Items.Length == 1 ? Items[0].Properties.ContentEncoding : null;
            }
            set
            {
                // Same pattern as ContentType; once the flag is set, the getter keeps returning
                // the override, even when that override is null.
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
            get
            {
                if (ContentDispositionModified)
                    return m_contentDisposition;

                return Items.Length == 1 ? Items[0].Properties.ContentDisposition : null;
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

        public string ContentLanguage
        {
            get
            {
                if (ContentLanguageModified)
                    return m_contentLanguage;

                return Items.Length == 1 ? Items[0].Properties.ContentLanguage : null;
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

        public string CacheControl
        {
            get
            {
                if (CacheControlModified)
                    return m_cacheControl;

                return Items.Length == 1 ? Items[0].Properties.CacheControl : null;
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
            // Tests the override fields, not the flags, so a header changed to null counts as
            // unmodified here even though its flag stays set.
            get { return
                m_contentType != null ||
                m_contentEncoding != null ||
                m_contentLanguage != null ||
                m_cacheControl != null ||
                m_contentDisposition != null; }
        }


        public void ResetProperties()
        {
            // Clears only the override values; the *Modified flags and IsModified are not reset.
            m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = m_cacheControl = null;
        }

        public void SetMetadata(NameValueCollection metadata)
        {
            // Both fields point at the same instance, so MetadataModified stays false until
            // Metadata is assigned a different object.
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
                // A new collection marks the model modified even if its contents equal the
                // original. Assigning the original instance back makes MetadataModified false but
                // leaves IsModified as it was.
                m_currentMetadata = value;
                if (MetadataModified)
                    IsModified = true;
            }
        }

        public void SetAcl(GsAccessControlPolicy acl)
        {
            // Uses the same reference-based baseline as SetMetadata.
            m_currentAcl = m_originalAcl = acl;
        }

        public bool AclModified
        {
            get { return m_currentAcl != m_originalAcl; }
        }


        public GsAccessControlPolicy Acl
        {
            get { return m_currentAcl; }
            set
            {
                m_currentAcl = value;
                if (AclModified)
                    IsModified = true;
            }
        }




        /// <summary>
        /// Created once in the constructor and refilled in place, so controls bound to it keep the
        /// same list object.
        /// </summary>
        public BindingList<ObjectProperties> Versions { get; private set; }


        public void SetVersions(System.Collections.Generic.List<ObjectProperties> versions)
        {
            // Events are suppressed during the clear and refill, so bound controls see one reset
            // instead of one notification per item.
            Versions.RaiseListChangedEvents = false;

            try
            {
                Versions.Clear();
                foreach (ObjectProperties version in versions)
                    Versions.Add(version);
            }
            finally
            {
                // Runs in finally, so events are re-enabled and bindings reset even if enumerating
                // the versions throws.
                Versions.RaiseListChangedEvents = true;
                Versions.ResetBindings();
            }
        }

    }
}
