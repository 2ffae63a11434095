/*
 * Backs a properties view for one or more selected containers, folders and blobs. SetItems
 * supplies the selection, and the read-only getters derive display strings from it, falling back
 * to a not-applicable text when the selection doesn't fit. The five content properties keep a
 * pending value and a per-field flag. Until edited they show the loaded value, or for several
 * blobs a distinct semicolon-joined list. Metadata, container ACL, access policies and default
 * attributes are loaded through Set* methods that make original and current equal, and later
 * assignments that differ set IsModified, which raises PropertyChanged. Type name and icon come
 * from one cached shell lookup whose icon Dispose releases.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// Most getters index or enumerate Items, so SetItems has to run before anything reads them;
    /// Length and the Set*-loaded values are the exceptions.
    /// </summary>
    internal class BlobPropertiesModel : IDisposable
    {
        /// <summary>
        /// Assigned only through IsModified, so every change goes out as a PropertyChanged event.
        /// </summary>
        private bool m_isModified;

        /// <summary>
        /// Pending edits for the five content properties; each is used only while its matching
        /// *Modified flag is true, otherwise the getter falls back to the loaded blob values.
        /// </summary>
        private string m_contentType;
        private string m_contentEncoding;
        private string m_contentLanguage;
        private string m_contentDisposition;
        private string m_cacheControl;

        /// <summary>
        /// Cached shell lookup, filled lazily by GetShellInfo and read by TypeName and Icon;
        /// Dispose releases its icon.
        /// </summary>
        private ShellInfo m_shellInfo;

        /// <summary>
        /// After SetMetadata both fields hold the same instance; a Metadata assignment of any other
        /// instance makes them differ.
        /// </summary>
        private NameValueCollection m_currentMetadata;
        private NameValueCollection m_originalMetadata;

        /// <summary>
        /// Compared with ==, so whether an edited ACL counts as changed follows
        /// ContainerAccessControl's equality rather than a fixed reference check.
        /// </summary>
        private ContainerAccessControl m_currentContainerAcl;
        private ContainerAccessControl m_originalContainerAcl;

        private List<SharedAccessPolicy> m_currentContainerPolicies;
        private List<SharedAccessPolicy> m_originalContainerPolicies;

        /// <summary>
        /// Default-attribute pairs: the Set* methods load both halves, the public setters change
        /// only the current half, and DefAttrModified compares the halves by string value.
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

        public BlobPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            // Created once here and refilled in place by SetSnapshots, so anything bound to this
            // list keeps the same instance.
            Snapshots = new BindingList<BlobProperties>();
        }

        public bool IsReadOnly { get; private set; }

        public object[] Items { get; private set; }

        public void SetItems(object[] items)
        {
            // Stores the array as given; the shell-info cache and any pending edits are not
            // cleared.
            Items = items;
        }

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copies the delegate to a local first so a handler removed between the null check and
            // the call cannot leave a null to invoke.
            var handler = PropertyChanged;
            if (handler != null) handler(this, e);
        }

        public event EventHandler<EventArgs> PropertyChanged;

        public bool IsModified
        {
            get { return m_isModified; }
            set
            {
                m_isModified = value;
                // Raised on every assignment, even of an unchanged value, and with EventArgs.Empty
                // rather than a property name, so listeners must re-read whatever they show.
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        public void Dispose()
        {
            // The icon is disposed before the cache is dropped; a cached lookup that has no icon
            // is left in place.
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        /// <summary>
        /// Precondition: item is a Folder or a Blob, since anything else is cast to Blob; TypeName
        /// and Icon screen out containers before calling.
        /// </summary>
        private void GetShellInfo(object item)
        {
            // Runs the lookup only on the first call; later calls keep that first result whatever
            // item they pass.
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.SmallIcon | ShellInfoAttributes.TypeName,
                    FileAttributes = item is Folder ? FileAttributes.Directory : FileAttributes.Normal
                };

                // Wraps the raw item in its ICloudItem adapter before passing it with m_shellInfo
                // to ShellInfoHelper; TypeName and Icon then read the result from m_shellInfo.
                ICloudItem cloudItem = (item is Folder) ? (ICloudItem)new FolderItem((Folder)item) : (ICloudItem)new BlobItem((Blob)item);
                ShellInfoHelper.GetShellInfo(cloudItem, m_shellInfo);
            }
        }

        public string Name
        {
            get
            {
                // A single item shows its own name; for several, a count message is chosen in
                // order: all containers, all folders, any folder, else blobs.
                if (Items.Length == 1)
                {
                    var item = Items[0];

                    if (item is Infrastructure.Container)
                    {
                        return ((Infrastructure.Container)item).Name;
                    }
                    else if (item is Folder)
                    {
                        return ((Folder) item).Name;
                    }
                    else
                    {
                        return ((Blob)item).Name;
                    }
                }
                else if (Items.All(x => x is Container))
                {
                    return string.Format(Resources.Containers, Items.Length);
                }
                else if (Items.All(x => x is Folder))
                {
                    return string.Format(Resources.Folders, Items.Length);
                }
                else if (Items.Any(x => x is Folder))
                {
                    // Example: 3 folders and 2 blobs format FoldersAndBlobs with 3 and 2; items
                    // that are neither add to neither count.
                    return string.Format(
                        Resources.FoldersAndBlobs,
                        Items.Count(x => x is Folder),
                        Items.Count(x => x is Blob));
                }
                else
                {
                    // Reached when no item is a folder and not all are containers; Items.Length
                    // counts every item here, containers included.
                    return string.Format(Resources.Blobs, Items.Length);
                }
            }
        }

        public string LeaseStatus
        {
            get
            {
                // Only a single blob has a lease; folders, containers and multi-selections show
                // NotApplicable.
                return (
                    Items.Length == 1 && Items[0] is Blob)
                    ? ((Blob)Items[0]).Properties.LeaseStatus.ToString()
                    : Resources.NotApplicable;
            }
        }

        public string LeaseState
        {
            get
            {
                return (
                    Items.Length == 1 && Items[0] is Blob)
                    ? ((Blob)Items[0]).Properties.LeaseState.ToString()
                    : Resources.NotApplicable;
            }
        }

        public string Encryption
        {
            get
            {
                if (Items.Length == 1 && Items[0] is Blob)
                {
                    // IsServerEncrypted false maps to None and true to Server.
                    return !((Blob)Items[0]).Properties.IsServerEncrypted
                        ? Resources.None
                        : Resources.Server;
                }
                return Resources.NotApplicable;
            }
        }

        public string BlobType
        {
            get
            {
                if (Items.Length == 1 && Items[0] is Blob)
                {
                    switch (((Blob)Items[0]).Properties.BlobType)
                    {
                        case Infrastructure.BlobType.PageBlob:
                            return Resources.BlobTypePage;
                        case Infrastructure.BlobType.BlockBlob:
                            return Resources.BlobTypeBlock;
                        case Infrastructure.BlobType.AppendBlob:
                            return Resources.BlobTypeAppend;
                        // Any BlobType value other than the three named ones also shows
                        // NotApplicable.
                        default:
                            return Resources.NotApplicable;
                    }
                }

                return Resources.NotApplicable;
            }
        }

        public string TypeName
        {
            get
            {
                // Containers use a fixed resource string; folders and blobs go through the cached
                // shell lookup.
                if (Items.Length == 1)
                {
                    if (Items[0] is Infrastructure.Container)
                    {
                        return Resources.Container;
                    }
                    else
                    {
                        GetShellInfo(Items[0]);
                        return m_shellInfo.TypeName;
                    }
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
                // Only a multi-selection is ruled out; a single non-container item is read through
                // IBlobItem, so folders and blobs both supply their Uri that way.
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                var item = Items[0];
                return item is Infrastructure.Container
                    ? ((Infrastructure.Container)item).Uri
                    : ((IBlobItem)item).Uri;
            }
        }

        /// <summary>
        /// Null while the total size is still unknown; Length shows Calculating until a value is
        /// assigned from outside.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                return CalcLength.HasValue
                    ? FormatHelper.FormatSizeEx(CalcLength.Value)
                    : Resources.Calculating;
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    DateTime date;
                    var item = Items[0];

                    if (item is Infrastructure.Container)
                    {
                        date = ((Infrastructure.Container)item).Properties.LastModifiedUtc;
                    }
                    else if (item is Blob)
                    {
                        date = ((Blob)item).Properties.LastModifiedUtc;
                    }
                    else
                    {
                        return Resources.NotApplicable;
                    }

                    // DateTime.MinValue is taken as no recorded time and shows NotApplicable, as
                    // folders and multi-selections do.
                    if (date != DateTime.MinValue)
                    {
                        return date.ToLocalTime().ToString("G"); //To Local DateTime and ToStringFormat based on OS current culture.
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
                    if (Items[0] is Infrastructure.Container)
                    {
                        return ((Infrastructure.Container)Items[0]).Properties.ETag;
                    }
                    else if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ETag;
                    }
                }

                return Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                // Containers and multi-selections both return null, so callers must accept a
                // missing icon.
                if (Items.Length == 1)
                {
                    if (Items[0] is Infrastructure.Container)
                    {
                        return null;
                    }

                    GetShellInfo(Items[0]);
                    return m_shellInfo.Icon;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Set once an edit differs from the shown value and stays true until ResetProperties, even
        /// if the value is later edited back.
        /// </summary>
        public bool ContentTypeModified { get; private set; }

        public string ContentType
        {
            get
            {
                // A pending edit wins over loaded values, including an edit to null or empty.
                if (ContentTypeModified)
                {
                    return m_contentType;
                }

                // One blob shows its own value; one folder or one container falls through to null.
                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ContentType;
                    }
                }
                else
                {
                    // For several items only blob values count: empties are dropped, duplicates
                    // removed ignoring case with the first spelling kept, then joined by
                    // semicolons. Example: text/plain, TEXT/PLAIN and image/png give
                    // text/plain;image/png; no blob values give an empty string.
                    var values = Items.OfType<Blob>()
                        .Where(x => !String.IsNullOrEmpty(x.Properties.ContentType))
                        .Select(x => x.Properties.ContentType)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return String.Join(";", values);
                }

                return null;
            }
            set
            {
                // Compared with the getter's current answer, so assigning what is already shown,
                // such as the joined list for a mixed selection, changes nothing. The comparison
                // is ordinal, so a change of case alone counts as an edit.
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
            // Same order as ContentType: pending edit, then a single blob's value, then the
            // distinct joined values of several blobs.
            get
            {
                if (ContentEncodingModified)
                {
                    return m_contentEncoding;
                }

                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ContentEncoding;
                    }
                }
                else
                {
                    var values = Items.OfType<Blob>()
                        .Where(x => !String.IsNullOrEmpty(x.Properties.ContentEncoding))
                        .Select(x => x.Properties.ContentEncoding)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return String.Join(";", values);
                }

                return null;
            }
            set
            {
                // As with ContentType, an assignment equal to the shown value leaves the flags
                // untouched.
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
            // Same three-step lookup as ContentType, on ContentDisposition.
            get
            {
                if (ContentDispositionModified)
                {
                    return m_contentDisposition;
                }

                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ContentDisposition;
                    }
                }
                else
                {
                    var values = Items.OfType<Blob>()
                        .Where(x => !String.IsNullOrEmpty(x.Properties.ContentDisposition))
                        .Select(x => x.Properties.ContentDisposition)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return String.Join(";", values);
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

        public bool ContentLanguageModified { get; private set; }

        public string ContentLanguage
        {
            // Same three-step lookup as ContentType, on ContentLanguage.
            get
            {
                if (ContentLanguageModified)
                {
                    return m_contentLanguage;
                }

                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ContentLanguage;
                    }
                }
                else
                {
                    var values = Items.OfType<Blob>()
                        .Where(x => !String.IsNullOrEmpty(x.Properties.ContentLanguage))
                        .Select(x => x.Properties.ContentLanguage)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return String.Join(";", values);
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

        public bool CacheControlModified { get; private set; }

        public string CacheControl
        {
            // Same three-step lookup as ContentType, on CacheControl.
            get
            {
                if (CacheControlModified)
                {
                    return m_cacheControl;
                }

                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.CacheControl;
                    }
                }
                else
                {
                    var values = Items.OfType<Blob>()
                        .Where(x => !String.IsNullOrEmpty(x.Properties.CacheControl))
                        .Select(x => x.Properties.CacheControl)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return String.Join(";", values);
                }

                return null;
            }
            set
            {
                // Once set, CacheControlModified and IsModified stay true until cleared elsewhere;
                // editing back does not undo them.
                if (CacheControl != value)
                {
                    m_cacheControl = value;
                    CacheControlModified = true;
                    IsModified = true;
                }
            }
        }

        /// <summary>
        /// Tests the backing fields rather than the *Modified flags, so an edit back to null does
        /// not count here. ResetProperties clears both the fields and the flags, so the getters
        /// return the loaded values again.
        /// </summary>
        public bool PropertiesModified
        {
            get
            {
                return (
                    m_contentType != null ||
                    m_contentEncoding != null ||
                    m_contentLanguage != null ||
                    m_cacheControl != null ||
                    m_contentDisposition != null);
            }
        }

        /// <summary>
        /// Discards pending content edits so the getters show loaded values again; IsModified is
        /// left as it is, and metadata, ACL, policies and default attributes are untouched.
        /// </summary>
        public void ResetProperties()
        {
            m_contentType = m_contentEncoding = m_contentDisposition = m_contentLanguage = m_cacheControl = null;
            ContentTypeModified = ContentEncodingModified = ContentDispositionModified = ContentLanguageModified = CacheControlModified = false;
        }

        public void SetMetadata(NameValueCollection metadata)
        {
            // Loads the starting metadata: both fields point at one instance, so MetadataModified
            // is false and no event is raised.
            m_currentMetadata = m_originalMetadata = metadata;
        }

        public bool MetadataModified
        {
            // Reference comparison: editing the loaded collection in place does not count; only
            // assigning a different instance does, even one with equal contents.
            get { return !ReferenceEquals(m_currentMetadata, m_originalMetadata); }
        }

        public NameValueCollection Metadata
        {
            get { return m_currentMetadata; }
            set
            {
                m_currentMetadata = value;
                // IsModified is set when the new instance differs but never cleared here, so
                // assigning the original back leaves it true.
                if (MetadataModified)
                {
                    IsModified = true;
                }
            }
        }

        public void SetContainerAcl(ContainerAccessControl acl)
        {
            // Same loading pattern as SetMetadata: no change is reported and no event is raised.
            m_currentContainerAcl = m_originalContainerAcl = acl;
        }

        public bool ContainerAclModified
        {
            get { return !(m_originalContainerAcl == m_currentContainerAcl); }
        }

        public ContainerAccessControl ContainerAcl
        {
            get { return m_currentContainerAcl; }
            set
            {
                m_currentContainerAcl = value;
                if (ContainerAclModified)
                {
                    IsModified = true;
                }
            }
        }

        public void SetContainerPolicies(List<SharedAccessPolicy> policies)
        {
            m_currentContainerPolicies = m_originalContainerPolicies = policies;
        }

        public bool ContainerPoliciesModified
        {
            // Reference comparison again, so adding to or removing from the loaded list in place
            // is not detected.
            get { return !ReferenceEquals(m_currentContainerPolicies, m_originalContainerPolicies); }
        }

        public List<SharedAccessPolicy> ContainerPolicies
        {
            get { return m_currentContainerPolicies; }
            set
            {
                m_currentContainerPolicies = value;
                if (ContainerPoliciesModified)
                {
                    IsModified = true;
                }
            }
        }

        public BindingList<BlobProperties> Snapshots { get; private set; }

        public void SetSnapshots(List<BlobProperties> snapshots)
        {
            // Change notifications are suspended while clearing and refilling so bound views don't
            // react to each item; the finally restores them and sends one reset even if an Add
            // throws. A null argument leaves the list empty.
            Snapshots.RaiseListChangedEvents = false;
            try
            {
                Snapshots.Clear();

                if (snapshots != null)
                {
                    foreach (var snap in snapshots)
                    {
                        Snapshots.Add(snap);
                    }
                }
            }
            finally
            {
                Snapshots.RaiseListChangedEvents = true;
                Snapshots.ResetBindings();
            }
        }

        public bool DefAttrModified
        {
            get
            {
                // Strings compare by value here, unlike the reference checks for metadata and
                // policies, so setting a field back to its loaded text makes this false again
                // while IsModified stays set.
                return
                    m_originalDefAttrContentType != m_currentDefAttrContentType ||
                    m_originalDefAttrContentEncoding != m_currentDefAttrContentEncoding ||
                    m_originalDefAttrContentLanguage != m_currentDefAttrContentLanguage ||
                    m_originalDefAttrCacheControl != m_currentDefAttrCacheControl ||
                    m_originalDefAttrContentDisposition != m_currentDefAttrContentDisposition;
            }
        }

        public string DefAttrContentType
        {
            get { return m_currentDefAttrContentType; }
            set
            {
                m_currentDefAttrContentType = value;
                // IsModified is raised only when the new value differs from the loaded one; an
                // equal value leaves IsModified as it was.
                if (m_currentDefAttrContentType != m_originalDefAttrContentType)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentType(string value)
        {
            // Loads the starting value into both halves, so this field adds nothing to
            // DefAttrModified and no event is raised; calling it after an edit overwrites that
            // edit.
            m_originalDefAttrContentType = m_currentDefAttrContentType = value;
        }

        public string DefAttrContentDisposition
        {
            get { return m_currentDefAttrContentDisposition; }
            set
            {
                m_currentDefAttrContentDisposition = value;
                // Same rule as DefAttrContentType: only a value differing from the loaded one sets
                // IsModified.
                if (m_currentDefAttrContentDisposition != m_originalDefAttrContentDisposition)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrContentDisposition(string value)
        {
            m_originalDefAttrContentDisposition = m_currentDefAttrContentDisposition = value;
        }

        public string DefAttrContentEncoding
        {
            get { return m_currentDefAttrContentEncoding; }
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
            // Same loading rule as SetDefAttrContentType.
            m_originalDefAttrContentEncoding = m_currentDefAttrContentEncoding = value;
        }

        public string DefAttrContentLanguage
        {
            get { return m_currentDefAttrContentLanguage; }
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
            m_originalDefAttrContentLanguage = m_currentDefAttrContentLanguage = value;
        }

        public string DefAttrCacheControl
        {
            get { return m_currentDefAttrCacheControl; }
            set
            {
                m_currentDefAttrCacheControl = value;
                // Same rule as DefAttrContentType, against the loaded cache-control value.
                if (m_currentDefAttrCacheControl != m_originalDefAttrCacheControl)
                {
                    IsModified = true;
                }
            }
        }

        public void SetDefAttrCacheControl(string value)
        {
            // Same loading rule as SetDefAttrContentType; call before the view allows edits.
            m_originalDefAttrCacheControl = m_currentDefAttrCacheControl = value;
        }
    }
}
