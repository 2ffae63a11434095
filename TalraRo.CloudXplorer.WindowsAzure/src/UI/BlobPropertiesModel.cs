/*
 * Presents the properties of a selected set of containers, blob folders and blobs for display and
 * editing. SetItems must be called before any item property is read, because every getter reads
 * Items. Read-only getters either describe a single item or summarise several. Editable values
 * (HTTP headers, metadata, container ACL, shared access policies and default attributes) keep a
 * baseline from their Set… method beside the edited value. Each edit that differs from its
 * baseline sets Modified, which raises PropertyChanged so a bound view can enable saving.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using FileAttributes = System.IO.FileAttributes;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class BlobPropertiesModel : IDisposable
    {
        /// <summary>
        /// CalcLength starts at -1, which Length shows as not applicable until a folder or
        /// container size is calculated.
        /// </summary>
        public BlobPropertiesModel()
        {
            CalcLength = -1;
            Snapshots = new BindingList<BlobProperties>();
        }

        public object[] Items { get; private set; }

        /// <summary>
        /// Replaces the selection only; cached shell info, pending header edits and baselines are
        /// left as they are.
        /// </summary>
        public void SetItems(object[] items)
        {
            Items = items;
        }

        /// <summary>
        /// Raised on every write to Modified, including writes that do not change its value.
        /// </summary>
        protected void OnPropertyChanged(EventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        public event EventHandler<EventArgs> PropertyChanged;

        #region Modified state

        private bool _Modified;
        /// <summary>
        /// Only set to true by the setters below, never cleared by them; a caller resets it by
        /// assigning false.
        /// </summary>
        public bool Modified
        {
            get
            {
                return _Modified;
            }
            set
            {
                _Modified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        #endregion

        #region Disposal

        /// <summary>
        /// Releases the cached shell icon and drops the cache so a later read builds it again.
        /// </summary>
        public void Dispose()
        {
            if (_ShellInfo != null && _ShellInfo.Icon != null)
            {
                _ShellInfo.Icon.Dispose();
                _ShellInfo = null;
            }
        }

        #endregion

        private ShellInfo _ShellInfo;
        /// <summary>
        /// Fills the shell type name and icon on first use and reuses them on later calls, so they
        /// describe whichever item was passed first. Folders are queried with the directory
        /// attribute and everything else as a normal file, so the shell answers from the attributes
        /// rather than an existing file.
        /// </summary>
        private void GetShellInfo(object item)
        {
            if (_ShellInfo == null)
            {
                _ShellInfo = new ShellInfo
                                 {
                                     Attributes = ShellInfoAttributes.Standard,
                                     FileAttributes =
                                         item is BlobDirectory ? FileAttributes.Directory : FileAttributes.Normal
                                 };

                ShellInfoHelper.GetShellInfo(item is BlobDirectory
                                                 ? (ICloudItem)new DirectoryItem((BlobDirectory)item)
                                                 : new BlobItem((Blob)item), _ShellInfo);
            }
        }

        #region Item properties

        /// <summary>
        /// For several items, the first matching rule wins: all containers, all folders, any folder
        /// mixed with blobs, otherwise blobs. For example, two folders and three blobs give
        /// FoldersAndBlobs with 2 and 3. An empty selection counts as all containers, giving a
        /// count of 0.
        /// </summary>
        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    object item = Items[0];
                    if (item is Container)
                    {
                        return ((Container)item).Name;
                    }
                    if (item is BlobDirectory)
                    {
                        return ((BlobDirectory)item).Name;
                    }
                    // Anything that is neither a container nor a folder is cast to Blob, so other
                    // item types throw here.
                    return ((Blob)item).Name;
                }
                if (Items.All(x => x is Container))
                {
                    return string.Format(Properties.Resources.Containers, Items.Length);
                }
                if (Items.All(x => x is BlobDirectory))
                {
                    return string.Format(Properties.Resources.Folders, Items.Length);
                }
                if (Items.Any(x => x is BlobDirectory))
                {
                    return string.Format(Properties.Resources.FoldersAndBlobs,
                                        Items.Count(x => x is BlobDirectory),
                                        Items.Count(x => x is Blob));
                }
                return string.Format(Properties.Resources.Blobs, Items.Length);
            }
        }

        public string BlobType
        {
            get
            {
                // Other blob types, folders, containers and multiple selections all fall through
                // to not applicable.
                if (Items.Length == 1 && Items[0] is Blob)
                {
                    switch (((Blob)Items[0]).Properties.BlobType)
                    {
                        case BlobService.BlobType.PageBlob:
                            return Properties.Resources.BlobTypePage;
                        case BlobService.BlobType.BlockBlob:
                            return Properties.Resources.BlobTypeBlock;
                    }
                }
                return Properties.Resources.NotApplicable;
            }
        }

        public string TypeName
        {
            get
            {
                // Containers get a fixed resource string; folders and blobs ask the shell, which
                // caches the result.
                if (Items.Length == 1)
                {
                    if (Items[0] is Container)
                    {
                        return Properties.Resources.Container;
                    }
                    GetShellInfo(Items[0]);
                    return _ShellInfo.TypeName;
                }
                return Properties.Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                // Reads Items[0] for any count other than more than one, so an empty selection
                // throws.
                if (Items.Length > 1)
                {
                    return Properties.Resources.NotApplicable;
                }
                object item = Items[0];
                if (item is Container)
                {
                    return Uri.UnescapeDataString(((Container)item).Uri);
                }
                // Folders and blobs are both read through IBlobItem; the URI is shown unescaped,
                // so %20 appears as a space.
                return Uri.UnescapeDataString(((IBlobItem)item).Uri);
            }
        }

        public long CalcLength { get; set; }

        /// <summary>
        /// For one folder or container the value depends on CalcLength: 0 shows the calculating
        /// text, a negative value shows not applicable, and for example 2048 is formatted as a
        /// size. For several items only blob lengths are added, so a selection of folders alone
        /// sums to 0 and shows not applicable.
        /// </summary>
        public string Length
        {
            get
            {
                if (Items.Length == 1)
                {
                    object item = Items[0];
                    if (!(item is Blob))
                    {
                        if (CalcLength == 0)
                        {
                            return Properties.Resources.Calculating;
                        }
                        return CalcLength <= 0 ? Properties.Resources.NotApplicable : FormatHelper.FormatSizeEx(CalcLength);
                    }
                    return FormatHelper.FormatSizeEx(((Blob)item).Properties.Length);
                }
                var bytes = Items.Sum(x => x is Blob ? ((Blob)x).Properties.Length : 0L);
                return bytes <= 0 ? Properties.Resources.NotApplicable : FormatHelper.FormatSizeEx(bytes);
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length != 1)
                {
                    return Properties.Resources.NotApplicable;
                }
                DateTime time;
                if (Items[0] is Container)
                {
                    time = ((Container)Items[0]).Properties.LastModifiedUtc;
                }
                else if (Items[0] is Blob)
                {
                    time = ((Blob)Items[0]).Properties.LastModifiedUtc;
                }
                else
                {
                    return Properties.Resources.NotApplicable;
                }
                // Stored times are UTC and are shown in local time using the current culture's
                // format.
                return time.ToLocalTime().ToString();
            }
        }

        public string ETag
        {
            get
            {
                if (Items.Length == 1)
                {
                    if (Items[0] is Container)
                    {
                        return ((Container)Items[0]).Properties.ETag;
                    }
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ETag;
                    }
                }
                return Properties.Resources.NotApplicable;
            }
        }

        public Icon Icon
        {
            get
            {
                // Containers have no shell icon, so null is returned for them as for multiple
                // selections.
                if (Items.Length == 1)
                {
                    if (Items[0] is Container)
                    {
                        return null;
                    }
                    GetShellInfo(Items[0]);
                    return _ShellInfo.Icon;
                }
                return null;
            }
        }

        private string _ContentType;
        private bool _ContentTypeModified;
        /// <summary>
        /// A pending edit takes priority over stored values. For one item, a blob's value is
        /// returned and anything else gives null. For several items, non-empty values of the blobs
        /// are de-duplicated ignoring case, keeping the first spelling, and joined with semicolons:
        /// "text/plain", "TEXT/PLAIN", "image/png" gives "text/plain;image/png".
        /// </summary>
        public string ContentType
        {
            get
            {
                if (_ContentTypeModified)
                {
                    return _ContentType;
                }
                if (Items.Length == 1)
                {
                    if (Items[0] is Blob)
                    {
                        return ((Blob)Items[0]).Properties.ContentType;
                    }
                }
                else
                {
                    var values = Items
                        .OfType<Blob>()
                        .Where(x => !string.IsNullOrEmpty(x.Properties.ContentType))
                        .Select(x => x.Properties.ContentType)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return string.Join(";", values);
                }
                return null;
            }
            set
            {
                // Compares against the getter, so writing back the displayed value, including a
                // joined multi-item value, records no edit.
                if (ContentType != value)
                {
                    _ContentType = value;
                    _ContentTypeModified = true;
                    Modified = true;
                }
            }
        }

        private string _ContentEncoding;
        private bool _ContentEncodingModified;
        /// <summary>
        /// Follows the same rules as ContentType: pending edit first, then the single blob's value,
        /// or distinct case-insensitive values joined with semicolons.
        /// </summary>
        public string ContentEncoding
        {
            get
            {
                if (_ContentEncodingModified)
                {
                    return _ContentEncoding;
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
                    var values = Items
                        .OfType<Blob>()
                        .Where(x => !string.IsNullOrEmpty(x.Properties.ContentEncoding))
                        .Select(x => x.Properties.ContentEncoding)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return string.Join(";", values);
                }
                return null;
            }
            set
            {
                if (ContentEncoding != value)
                {
                    _ContentEncoding = value;
                    _ContentEncodingModified = true;
                    Modified = true;
                }
            }
        }

        private string _ContentLanguage;
        private bool _ContentLanguageModified;
        /// <summary>
        /// Follows the same pending-edit, single-blob and semicolon-joined rules as ContentType.
        /// </summary>
        public string ContentLanguage
        {
            get
            {
                if (_ContentLanguageModified)
                {
                    return _ContentLanguage;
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
                    var values = Items
                        .OfType<Blob>()
                        .Where(x => !string.IsNullOrEmpty(x.Properties.ContentLanguage))
                        .Select(x => x.Properties.ContentLanguage)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return string.Join(";", values);
                }
                return null;
            }
            set
            {
                if (ContentLanguage != value)
                {
                    _ContentLanguage = value;
                    _ContentLanguageModified = true;                    
                    Modified = true;                    
                }
            }
        }

        private string _CacheControl;
        private bool _CacheControlModified;
        /// <summary>
        /// Follows the same pending-edit, single-blob and semicolon-joined rules as ContentType.
        /// </summary>
        public string CacheControl
        {
            get
            {
                if (_CacheControlModified)
                {
                    return _CacheControl;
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
                    var values = Items
                        .OfType<Blob>()
                        .Where(x => !string.IsNullOrEmpty(x.Properties.CacheControl))
                        .Select(x => x.Properties.CacheControl)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();
                    return string.Join(";", values);
                }
                return null;
            }
            set
            {
                if (CacheControl != value)
                {
                    _CacheControl = value;
                    _CacheControlModified = true;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// True when any pending header value is non-null; the _…Modified flags are not consulted.
        /// </summary>
        public bool PropertiesModified
        {
            get
            {
                return _ContentType != null 
                    || _ContentEncoding != null 
                    || _ContentLanguage != null 
                    || _CacheControl != null;
            }
        }

        /// <summary>
        /// Clears the pending values only, so the _…Modified flags stay set and the getters keep
        /// returning the now-null values.
        /// </summary>
        public void ResetProperties()
        {
            _ContentType = _ContentEncoding = _ContentLanguage = _CacheControl = null;
        }

        #endregion
        
        #region Metadata

        /// <summary>
        /// Both fields start as the same reference, and only that shared reference marks the value
        /// as unchanged.
        /// </summary>
        private NameValueCollection _CurrentMetadata, _OriginalMetadata;

        public void SetMetadata(NameValueCollection metadata)
        {
            // Sets the baseline and current value together, so the value counts as unmodified
            // until a different instance is assigned.
            _CurrentMetadata = _OriginalMetadata = metadata;
        }

        public bool MetadataModified
        {
            // Compares references, so assigning a new collection with identical entries counts as
            // a change, while editing the same instance in place does not.
            get { return !ReferenceEquals(_CurrentMetadata, _OriginalMetadata); }
        }

        public NameValueCollection Metadata
        {
            get
            {
                return _CurrentMetadata;
            }
            set
            {
                _CurrentMetadata = value;
                if (MetadataModified)
                {
                    Modified = true;
                }
            }
        }
        #endregion

        #region Container ACL

        /// <summary>
        /// Tracked the same way as metadata: a baseline and a current value that start out equal.
        /// </summary>
        private ContainerAccessControl _CurrentContainerAcl, _OriginalContainerAcl;

        public void SetContainerAcl(ContainerAccessControl acl)
        {
            _CurrentContainerAcl = _OriginalContainerAcl = acl;
        }

        public bool ContainerAclModified
        {
            // Uses the != operator, so what counts as a change depends on how
            // ContainerAccessControl defines equality.
            get { return _OriginalContainerAcl != _CurrentContainerAcl; }
        }

        public ContainerAccessControl ContainerAcl
        {
            get
            {
                return _CurrentContainerAcl;
            }
            set
            {
                _CurrentContainerAcl = value;
                if (ContainerAclModified)
                {
                    Modified = true;
                }
            }
        }
        #endregion

        #region Container policies

        /// <summary>
        /// Policy lists are tracked by reference: editing the current list in place leaves
        /// ContainerPoliciesModified false.
        /// </summary>
        private List<SharedAccessPolicy> _CurrentContainerPolicies, _OriginalContainerPolicies;

        public void SetContainerPolicies(List<SharedAccessPolicy> policies)
        {
            _CurrentContainerPolicies = _OriginalContainerPolicies = policies;
        }

        public bool ContainerPoliciesModified
        {
            get { return !ReferenceEquals(_OriginalContainerPolicies, _CurrentContainerPolicies); }
        }

        public List<SharedAccessPolicy> ContainerPolicies
        {
            get
            {
                return _CurrentContainerPolicies;
            }
            set
            {
                _CurrentContainerPolicies = value;
                if (ContainerPoliciesModified)
                {
                    Modified = true;
                }
            }
        }
        #endregion

        #region Snapshots

        /// <summary>
        /// Created once in the constructor and refilled by SetSnapshots, so existing bindings keep
        /// the same list instance.
        /// </summary>
        public BindingList<BlobProperties> Snapshots { get; private set; }

        /// <summary>
        /// Refills without a ListChanged event per item, then raises a single reset so bound views
        /// reload once.
        /// </summary>
        public void SetSnapshots(List<BlobProperties> snapshots)
        {
            Snapshots.RaiseListChangedEvents = false;
            try
            {
                Snapshots.Clear();
                foreach (var snapshot in snapshots)
                {
                    Snapshots.Add(snapshot);   
                }
            }
            finally
            {
                // Runs in finally, so notifications come back and the reset is raised even if
                // enumerating the input throws after the list was cleared.
                Snapshots.RaiseListChangedEvents = true;
                Snapshots.ResetBindings();
            }
        }
        #endregion

        #region Default attributes

        /// <summary>
        /// Each default attribute keeps a baseline from its Set… method and an edited value.
        /// </summary>
        private string _OriginalDefAttrContentType, _CurrentDefAttrContentType;
        private string _OriginalDefAttrContentEncoding, _CurrentDefAttrContentEncoding;
        private string _OriginalDefAttrContentLanguage, _CurrentDefAttrContentLanguage;
        private string _OriginalDefAttrCacheControl, _CurrentDefAttrCacheControl;

        public bool DefAttrModified
        {
            get
            {
                // Uses ordinal comparison, where two nulls are equal, so changing only the case
                // counts as a change.
                return !string.Equals(_OriginalDefAttrContentType, _CurrentDefAttrContentType) ||
                       !string.Equals(_OriginalDefAttrContentEncoding, _CurrentDefAttrContentEncoding) ||
                       !string.Equals(_OriginalDefAttrContentLanguage, _CurrentDefAttrContentLanguage) ||
                       !string.Equals(_OriginalDefAttrCacheControl, _CurrentDefAttrCacheControl);
            }
        }

        public string DefAttrContentType
        {
            get
            {
                return _CurrentDefAttrContentType;
            }
            // Setting the value back to its baseline does not clear Modified; only a differing
            // value sets it.
            set
            {
                _CurrentDefAttrContentType = value;
                if (!string.Equals(_CurrentDefAttrContentType, _OriginalDefAttrContentType))
                {
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Sets both baseline and current value, so a loaded value is not reported as an edit.
        /// </summary>
        public void SetDefAttrContentType(string value)
        {
            _CurrentDefAttrContentType = _OriginalDefAttrContentType = value;
        }

        public string DefAttrContentEncoding
        {
            get
            {
                return _CurrentDefAttrContentEncoding;
            }
            // Marks the model modified only when the new value differs ordinally from the
            // baseline.
            set
            {
                _CurrentDefAttrContentEncoding = value;
                if (!string.Equals(_CurrentDefAttrContentEncoding, _OriginalDefAttrContentEncoding))
                {
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Resets the baseline and current value together, so DefAttrModified becomes false for
        /// this attribute.
        /// </summary>
        public void SetDefAttrContentEncoding(string value)
        {
            _CurrentDefAttrContentEncoding = _OriginalDefAttrContentEncoding = value;
        }

        public string DefAttrContentLanguage
        {
            get
            {
                return _CurrentDefAttrContentLanguage;
            }
            // Marks the model modified only when the new value differs ordinally from the
            // baseline.
            set
            {
                _CurrentDefAttrContentLanguage = value;
                if (!string.Equals(_CurrentDefAttrContentLanguage, _OriginalDefAttrContentLanguage))
                {
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Resets the baseline and current value together, so DefAttrModified becomes false for
        /// this attribute.
        /// </summary>
        public void SetDefAttrContentLanguage(string value)
        {
            _CurrentDefAttrContentLanguage = _OriginalDefAttrContentLanguage = value;
        }

        public string DefAttrCacheControl
        {
            get
            {
                return _CurrentDefAttrCacheControl;
            }
            // Marks the model modified only when the new value differs ordinally from the
            // baseline.
            set
            {
                _CurrentDefAttrCacheControl = value;
                if (!string.Equals(_CurrentDefAttrCacheControl, _OriginalDefAttrCacheControl))
                {
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Resets the baseline and current value together, so DefAttrModified becomes false for
        /// this attribute.
        /// </summary>
        public void SetDefAttrCacheControl(string value)
        {
            _CurrentDefAttrCacheControl = _OriginalDefAttrCacheControl = value;
        }

        #endregion
    }


}
