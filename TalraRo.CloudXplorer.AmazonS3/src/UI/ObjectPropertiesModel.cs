/*
 * Backs a properties view for one or more S3 objects: SetItems supplies the parent and objects,
 * and the read-only string properties turn them into display text, with a placeholder when several
 * objects are selected. Editable content headers keep a pending value plus a per-field flag, while
 * metadata and ACL keep the loaded and the current instance and count as changed when those are
 * different references. Every recorded edit sets IsModified, which raises PropertyChanged so a
 * listener can react. Shell type name and icon are looked up once for the first object and cached
 * until Dispose releases the icon.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class ObjectPropertiesModel : IDisposable
    {
        /// <summary>
        /// isReadOnly is only stored here; Versions starts empty and is filled later by
        /// SetVersions.
        /// </summary>
        public ObjectPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            Versions = new BindingList<ObjectProperties>();
        }

        /// <summary>
        /// Raised on every IsModified assignment with empty arguments, so subscribers learn that
        /// something changed but not which property.
        /// </summary>
        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        public S3Object[] Items { get; private set; }

        /// <summary>
        /// Must be called before the general properties are read, since their getters read
        /// Items.Length and index Items[0] without a null check.
        /// </summary>
        public void SetItems(ICloudItem parent, S3Object[] items)
        {
            Parent = parent;
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot cause a null invocation.
            var propertyChanged = PropertyChanged;
            if (propertyChanged != null) propertyChanged(this, e);
        }

        #region General

        private bool m_isModified;
        public bool IsModified
        {
            get { return m_isModified; }
            // The event fires on every assignment, including one that leaves the value unchanged.
            set
            {
                m_isModified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // Only dispose of stored info.
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                // Clearing the cache after disposing the icon makes a later GetShellInfo call look
                // the shell data up again instead of returning a disposed icon.
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private ShellInfo m_shellInfo;
        /// <summary>
        /// The cache is filled from the item passed on the first call only; later calls return the
        /// same ShellInfo whatever they pass, so TypeName and Icon both describe Items[0] as it was
        /// first seen. The argument is cast to S3Object.
        /// </summary>
        private ShellInfo GetShellInfo(object item)
        {
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.Icon |
                                 ShellInfoAttributes.TypeName |
                                 ShellInfoAttributes.LinkOverlay,
                    FileAttributes = System.IO.FileAttributes.Normal
                };
                ShellInfoHelper.GetShellInfo(new ObjectItem((S3Object)item), m_shellInfo);
            }
            return m_shellInfo;
        }

        #region General Properties

        public string Name
        {
            get
            {
                // Example: with three objects selected, the Objects resource format string is
                // filled with 3.
                if (Items.Length == 1)
                {
                    return Items[0].Name;
                }

                return string.Format(Resources.Objects, Items.Length);
            }
        }

        public string TypeName
        {
            get
            {
                if (Items.Length == 1)
                {
                    var shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.TypeName;
                    }
                }

                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                // Only a multi-selection gives the placeholder; for one item, percent-encoded
                // characters are unescaped, so a key stored as "a%20b" displays as "a b".
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }
                return Uri.UnescapeDataString(Items[0].Uri);
            }
        }

        public string Owner
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }
                
                var item = Items[0];
                // An object without an owner shows an empty string rather than the not-applicable
                // text.
                if (item.Properties.Owner == null)
                {
                    return string.Empty;
                }
                return item.Properties.Owner.ToQualifiedString();
                
                
            }
        }

        public string StorageClass
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                // Any other enum value is shown as Unknown.
                switch (Items[0].Properties.StorageClass)
                {
                    case S3StorageClass.Glacier:
                        return Resources.Glacier;
                    case S3StorageClass.Reduced:
                        return Resources.Reduced;
                    case S3StorageClass.Standard:
                        return Resources.Standard;
                    case S3StorageClass.StandardInfrequentAccess:
                        return Resources.StandardInfrequentAccess;
                    default:
                        return Resources.Unknown;
                }
            }
        }

        public string Expires
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }
                
                var item = Items[0];
                // DateTime.MinValue is treated like a missing value; a real date is converted to
                // local time and formatted with the general "G" pattern.
                if (item.Properties.Expires != null && item.Properties.Expires.Value != DateTime.MinValue)
                {
                    return item.Properties.Expires.Value.ToLocalTime().ToString("G");        
                }
                return Resources.NotApplicable;

            }
        }

        public string Encryption
        {
            get
            {
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                // The enum value's name is shown as is, without a resource lookup.
                return Items[0].Properties.Encryption.ToString();                
            }
        }

        /// <summary>
        /// Stays null until a caller sets the computed total size; until then Length shows the
        /// calculating text.
        /// </summary>
        public long? CalcLength { get; set; }
        public string Length
        {
            get { return CalcLength == null ? Resources.Calculating : FormatHelper.FormatSizeEx(CalcLength.Value); }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    var lastModified = Items[0].Properties.LastModified;
                    // Same MinValue rule as Expires; the Items.Length == 1 test also sends an
                    // empty selection to the placeholder.
                    if (lastModified != null && lastModified.Value != DateTime.MinValue)
                    {
                        return lastModified.Value.ToLocalTime().ToString("G");
                    }
                }
                return Resources.NotApplicable;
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
                return Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                if (Items.Length == 1)
                {
                    // The returned icon is the cached one that Dispose releases, so it is not
                    // valid after the model is disposed.
                    var shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.Icon;
                    }
                }

                return null;
            }
        }

        #endregion

        #region Content Properties

        /// <summary>
        /// The five content headers share one pattern: the getter returns the pending value once
        /// its flag is set, otherwise the single object's value, or null for a multi-selection.
        /// </summary>
        public bool ContentTypeModified { get; private set; }
        public string ContentType
        {
            get
            {
                if (ContentTypeModified) return m_contentType;
                if (Items.Length == 1)
                {
                    return Items[0].Properties.ContentType;
                }
                return null;
            }
            set
            {
                // Comparing against the getter makes assigning the value already shown a no-op:
                // for an object with ContentType "text/plain", setting "text/plain" leaves the
                // flag false, while setting "image/png" stores it, sets the flag and raises
                // IsModified.
                if (ContentType != value)
                {
                    m_contentType = value;
                    ContentTypeModified = true;
                    IsModified = true;
                }
            }
        }
        private string m_contentType;

        public bool ContentEncodingModified { get; private set; }
        public string ContentEncoding
        {
            get
            {
                if (ContentEncodingModified) return m_contentEncoding;
                if (Items.Length == 1)
                {
                    return Items[0].Properties.ContentEncoding;
                }
                return null;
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
        private string m_contentEncoding;

        public bool ContentDispositionModified { get; private set; }
        public string ContentDisposition
        {
            get
            {
                if (ContentDispositionModified) return m_contentDisposition;
                if (Items.Length == 1)
                {
                    return Items[0].Properties.ContentDisposition;
                }
                return null;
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
        private string m_contentDisposition;

        public bool ContentLanguageModified { get; private set; }
        public string ContentLanguage
        {
            get
            {
                if (ContentLanguageModified) return m_contentLanguage;
                if (Items.Length == 1)
                {
                    return Items[0].Properties.ContentLanguage;
                }
                return null;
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
        private string m_contentLanguage;

        public bool CacheControlModified { get; private set; }
        public string CacheControl
        {
            get
            {
                if (CacheControlModified) return m_cacheControl;
                if (Items.Length == 1)
                {
                    return Items[0].Properties.CacheControl;
                }
                return null;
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
        private string m_cacheControl;


        public bool PropertiesModified
        {
            get
            {
                // True when any pending content field holds a non-null value; it reads the fields,
                // not the per-field Modified flags.
                return m_contentType != null ||
                       m_contentEncoding != null ||
                       m_contentLanguage != null ||
                       m_cacheControl != null ||
                       m_contentDisposition != null;
            }
        }

        public void ResetProperties()
        {
            // Only the pending values are cleared; the per-field Modified flags and IsModified
            // keep their state, so a flagged getter now returns null.
            m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = m_cacheControl = null;
        }

        #endregion

        #region MetaData properties

        public void SetMetadata(NameValueCollection metadata)
        {
            // One instance is stored as both loaded and current, so MetadataModified reads false
            // until Metadata is assigned a different collection.
            m_originalMetadata = m_currentMetadata = metadata;
        }

        public bool MetadataModified
        {
            get
            {
                // Reference comparison: assigning a new collection with identical entries counts
                // as a change, while editing the loaded collection in place does not.
                return !ReferenceEquals(m_currentMetadata, m_originalMetadata);
            }
        }

        public NameValueCollection Metadata
        {
            get { return m_currentMetadata; }
            set
            {
                m_currentMetadata = value;
                // Assigning the original instance back does not clear IsModified; this setter only
                // ever raises the flag.
                if (MetadataModified)
                {
                    IsModified = true;
                }
            }
        }
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        #endregion

        #region Acl properties

        public void SetAcl(S3AccessControlPolicy acl)
        {
            // Same pattern as SetMetadata: both references start equal, so AclModified is false.
            m_currentAcl = m_originalAcl = acl;
        }

        public bool AclModified
        {
            get { return !ReferenceEquals(m_currentAcl, m_originalAcl); }
        }

        public S3AccessControlPolicy Acl
        {
            get { return m_currentAcl; }
            set
            {
                m_currentAcl = value;
                if (AclModified)
                {
                    IsModified = true;
                }
            }
        }
        private S3AccessControlPolicy m_currentAcl;
        private S3AccessControlPolicy m_originalAcl;

        #endregion

        #region Versions

        public BindingList<ObjectProperties> Versions { get; private set; }

        public void SetVersions(List<ObjectProperties> versions)
        {
            // Change events are switched off during the bulk fill so bound controls get a single
            // reset instead of one notification per Add; the finally block turns them back on and
            // resets bindings even if enumerating versions throws.
            Versions.RaiseListChangedEvents = false;
            try
            {
                Versions.Clear();
                foreach (var version in versions)
                {
                    Versions.Add(version);
                }
            }
            finally
            {
                Versions.RaiseListChangedEvents = true;
                Versions.ResetBindings();
            }
        }

        #endregion

        #endregion
    }
}
