/*
 * Backs a properties view for one or more shares. The shares passed to SetItems feed read-only
 * display strings, while header values, access policies and metadata can be edited and are tracked
 * as changes. Each header keeps its own value and Modified flag. Policies and metadata count as
 * changed only when a different collection object is assigned than the one given to
 * SetSharePolicies or SetMetadata. Any recorded change sets IsModified, whose setter raises
 * PropertyChanged. SetItems must run before any display property other than Length is read, since
 * those properties index or measure Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.AzureFiles.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class SharePropertiesModel
    {
        /// <summary>
        /// Backing field of IsModified; it is written only through the property so that listeners
        /// are notified.
        /// </summary>
        private bool m_isModified;

        /// <summary>
        /// Pending header values; each property returns its value only while the matching Modified
        /// flag is set.
        /// </summary>
        private string m_contentType;
        private string m_contentEncoding;
        private string m_contentLanguage;
        private string m_contentDisposition;
        private string m_cacheControl;

        /// <summary>
        /// Current and original policy lists; they are the same object until SharePolicies is
        /// assigned a different list.
        /// </summary>
        private List<SharedAccessPolicy> m_currentSharePolicies;
        private List<SharedAccessPolicy> m_originalSharePolicies;

        /// <summary>
        /// Same pairing for metadata: equal references mean unchanged.
        /// </summary>
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        public SharePropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public bool IsReadOnly
        {
            get;
            private set;
        }

        public ICloudItem Parent
        {
            get;
            private set;
        }

        /// <summary>
        /// With one share the properties show per-share values; with more than one they show a
        /// combined or not-applicable text.
        /// </summary>
        public Share[] Items
        {
            get;
            private set;
        }

        /// <summary>
        /// Replaces the parent and the items without raising PropertyChanged or touching
        /// IsModified.
        /// </summary>
        public void SetItems(ICloudItem parent, Share[] items)
        {
            Parent = parent;
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate to a local means a handler removed on another thread between
            // the check and the call cannot leave a null to invoke.
            var h = PropertyChanged;

            if (h != null)
            {
                h(this, e);
            }
        }

        public event EventHandler<EventArgs> PropertyChanged;

        #region Overall Parameters

        public bool IsModified
        {
            get
            {
                return this.m_isModified;
            }
            // Raises PropertyChanged on every assignment, even when the value does not change.
            set
            {
                this.m_isModified = value;
                this.OnPropertyChanged(EventArgs.Empty);
            }
        }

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
                    // With several shares the resource format receives the count; for example,
                    // three items pass 3 as its argument.
                    return String.Format(Resources.Shares, Items.Length);
                }
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    var item = Items[0];
                    if (item.Properties.LastModifiedUtc.HasValue)
                    {
                        var date = item.Properties.LastModifiedUtc.Value;
                        // The stored time is UTC; it is shown in local time using the current
                        // culture's general date-time format "G".
                        date = date.ToLocalTime();

                        return date.ToString("G");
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
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        public string Quota
        {
            get
            {
                if (Items.Length == 1)
                {
                    var item = Items[0];
                    if (item.Properties.Quota.HasValue)
                    {
                        // N0 adds group separators and no decimals, so a quota of 5120 shows as
                        // "5,120" under a culture with comma grouping, followed by the GB resource
                        // text.
                        return String.Format("{0:N0} {1}", item.Properties.Quota.Value, Resources.GB);
                    }
                    else
                    {
                        // A single share with no quota value shows the None text rather than the
                        // not-applicable text.
                        return Resources.None;
                    }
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
                if (Items.Length == 1)
                {
                    return Resources.Share;
                }
                else
                {
                    return Resources.NotApplicable;
                }
            }
        }

        public string Url
        {
            get
            {
                // Only counts above one return the not-applicable text; with no items, Items[0]
                // throws, so at least one share is expected.
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                return Items[0].Uri;
            }
        }

        /// <summary>
        /// Total size set by the caller once it is known; while it is null, Length shows the
        /// calculating text.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                if (!CalcLength.HasValue)
                {
                    return Resources.Calculating;
                }

                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        #endregion

        #region Modifiable Parameters

        #region Content Type

        /// <summary>
        /// Becomes true once ContentType accepts a different value; only ResetProperties clears it.
        /// </summary>
        public bool ContentTypeModified
        {
            get;
            private set;
        }

        /// <summary>
        /// Reads null until modified, so the setter compares against null at first. Assigning null
        /// first does nothing, while assigning "text/plain" stores it, sets the flag and sets
        /// IsModified. The four headers below follow the same pattern.
        /// </summary>
        public string ContentType
        {
            get
            {
                if (ContentTypeModified)
                {
                    return m_contentType;
                }

                return null;
            }
            set
            {
                if (ContentType != value)
                {
                    m_contentType = value;

                    this.ContentTypeModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Content Encoding

        public bool ContentEncodingModified
        {
            get;
            private set;
        }

        public string ContentEncoding
        {
            get
            {
                if (ContentEncodingModified)
                {
                    return m_contentEncoding;
                }

                return null;
            }
            set
            {
                if (ContentEncoding != value)
                {
                    m_contentEncoding = value;

                    this.ContentEncodingModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Content Disposition

        public bool ContentDispositionModified
        {
            get;
            private set;
        }

        public string ContentDisposition
        {
            get
            {
                if (ContentDispositionModified)
                {
                    return m_contentDisposition;
                }

                return null;
            }
            set
            {
                // Once the flag is set, assigning null stores null but keeps the flag set, so the
                // header still counts as modified with a null value.
                if (ContentDisposition != value)
                {
                    m_contentDisposition = value;

                    this.ContentDispositionModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Content Language

        public bool ContentLanguageModified
        {
            get;
            private set;
        }

        public string ContentLanguage
        {
            get
            {
                if (ContentLanguageModified)
                {
                    return m_contentLanguage;
                }

                return null;
            }
            set
            {
                if (ContentLanguage != value)
                {
                    m_contentLanguage = value;

                    this.ContentLanguageModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        #region Cache Control

        public bool CacheControlModified
        {
            get;
            private set;
        }

        public string CacheControl
        {
            get
            {
                if (CacheControlModified)
                {
                    return m_cacheControl;
                }

                return null;
            }
            set
            {
                if (CacheControl != value)
                {
                    m_cacheControl = value;

                    this.CacheControlModified = true;
                    this.IsModified = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Tests the stored values, not the flags, so a header that was modified and then set back
        /// to null is flagged but not counted here.
        /// </summary>
        public bool PropertiesModified
        {
            get
            {
                return m_contentType != null ||
                    m_contentEncoding != null ||
                    m_contentLanguage != null ||
                    m_cacheControl != null ||
                    m_contentDisposition != null;
            }
        }

        /// <summary>
        /// Clears the stored values and the per-header Modified flags. IsModified keeps its
        /// current state.
        /// </summary>
        public void ResetProperties()
        {
            // Afterwards every header getter reads null and PropertiesModified is false; no
            // PropertyChanged event is raised.
            m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = m_cacheControl = null;
            ContentTypeModified = ContentEncodingModified = ContentDispositionModified = ContentLanguageModified = CacheControlModified = false;
        }

        #endregion

        #region Policies

        public void SetSharePolicies(List<SharedAccessPolicy> policies)
        {
            // Both fields get the same reference, which sets the baseline that
            // SharePoliciesModified compares against; call this before assigning SharePolicies.
            m_originalSharePolicies = m_currentSharePolicies = policies;
        }

        public bool SharePoliciesModified
        {
            get
            {
                // Compares by reference, so adding or removing entries in the current list in
                // place is not detected; a new list has to be assigned.
                return !ReferenceEquals(m_originalSharePolicies, m_currentSharePolicies);
            }
        }

        public List<SharedAccessPolicy> SharePolicies
        {
            get
            {
                return m_currentSharePolicies;
            }
            set
            {
                m_currentSharePolicies = value;

                // IsModified is only ever set to true here, never cleared: assigning the original
                // list back makes SharePoliciesModified false while IsModified stays true.
                if (SharePoliciesModified)
                {
                    IsModified = true;
                }
            }
        }

        #endregion

        #region Metadata Items

        public void SetMetadata(NameValueCollection metadata)
        {
            // Sets the metadata baseline the same way SetSharePolicies does for policies.
            m_originalMetadata = m_currentMetadata = metadata;
        }

        public bool MetadataModified
        {
            get
            {
                return !ReferenceEquals(m_currentMetadata, m_originalMetadata);
            }
        }

        public NameValueCollection Metadata
        {
            get
            {
                return m_currentMetadata;
            }
            set
            {
                m_currentMetadata = value;

                // As with policies, assigning the same collection object leaves IsModified
                // untouched, while assigning a different one sets it even if its contents are
                // equal.
                if (MetadataModified)
                {
                    IsModified = true;
                }
            }
        }

        #endregion
    }
}
