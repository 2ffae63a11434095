/*
 * Backs a properties view for one or more selected storage items (containers, folders and blobs)
 * and collects the user's edits. The selection comes in through SetItems. The read-only getters
 * branch on how many items there are and of what type: one item shows its own values, while
 * several show counts, summed sizes or their distinct values joined by semicolons. Editable
 * content headers keep a pending value plus a per-field flag. Metadata, the container ACL and
 * access policies each keep an original and a current reference, first set through their Set
 * methods. Any accepted edit sets Modified, which raises PropertyChanged. SetItems must be called
 * before any getter, since every getter reads Items.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using BlobService = TalraRo.AzureXplorer.Services.BlobService;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Owns the shell icon that GetShellInfo fetches lazily, and Dispose releases it.
    /// </summary>
    [Obfuscation(Feature = "properties renaming")]
    class BlobPropertiesModel : IDisposable
    {
        /// <summary>
        /// Set to true by any accepted edit below; callers can read it or reset it through
        /// Modified.
        /// </summary>
        private bool _Modified;

        /// <summary>
        /// Each header has a pending value and a flag. Once the flag is true, the getter returns
        /// the pending value instead of the item's stored one.
        /// </summary>
        private string _ContentType;
        private bool _ContentTypeModified;

        private string _ContentEncoding;
        private bool _ContentEncodingModified;

        private string _ContentLanguage;
        private bool _ContentLanguageModified;

        private string _CacheControl;
        private bool _CacheControlModified;

        /// <summary>
        /// Cached shell type name and icon, computed once on first use and shared by TypeName and
        /// Icon.
        /// </summary>
        private ShellInfo _ShellInfo;

        public BlobPropertiesModel()
        {
            // not yet calculated, only provide information upon user request
            CalcLength = -1;

            // Created once so bindings to Snapshots stay attached; SetSnapshots refills this same
            // list rather than replacing it.
            Snapshots = new BindingList<BlobProperties>();
        }

        public object[] Items { get; private set; }
        /// <summary>
        /// Every getter below reads this array, so it must be set before the view binds to the
        /// model.
        /// </summary>
        public void SetItems(object[] items)
        {
            this.Items = items;
        }

        public event EventHandler<EventArgs> PropertyChanged;

        protected void OnPropertyChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps a handler removed on another thread from
            // leaving a null between the check and the call.
            var t = PropertyChanged;
            if (t != null)
            {
                t(this, e);
            }
        }

        public void Dispose()
        {
            // Only the icon holds a resource to release; the shell info is dropped so the disposed
            // icon is not handed out again.
            if (_ShellInfo != null && _ShellInfo.Icon != null)
            {
                _ShellInfo.Icon.Dispose();
                _ShellInfo = null;
            }
        }

        #region Properties

        public bool Modified
        {
            get
            {
                return _Modified;
            }
            set
            {
                // PropertyChanged is raised on every assignment, even when the value is unchanged.
                _Modified = value;
                OnPropertyChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs the shell lookup only once. The file attributes come from the item passed in, and
        /// both callers pass Items[0], which is also the item the lookup uses.
        /// </summary>
        void GetShellInfo(object item)
        {
            if (_ShellInfo == null)
            {
                _ShellInfo = new ShellInfo
                {
                    Attributes = ShellInfoAttributes.TypeName | ShellInfoAttributes.Icon | ShellInfoAttributes.UseFileAttributes,
                    FileAttributes = item is BlobDirectory ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal,
                };

                ShellInfoHelper.GetShellInfo((IBlobItem)Items[0], _ShellInfo);
            }
        }

        /// <summary>
        /// Example: two folders and three blobs fail both All checks, reach the Any branch and
        /// format FoldersAndBlobs with 2 and 3. A mix of containers and blobs with no folder falls
        /// through to Blobs with the total count. A single item that is neither a container nor a
        /// folder is cast to Blob.
        /// </summary>
        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    var item = Items[0];
                    if (item is Container)
                    {
                        return ((Container)item).Name;
                    }

                    if (item is BlobDirectory)
                    {
                        return ((BlobDirectory)item).Name;
                    }

                    return ((Blob)item).Name;
                }

                if (Items.All(it => it is Container))
                {
                    return string.Format(CultureInfo.CurrentCulture, Resources.Containers, Items.Length);
                }

                if (Items.All(it => it is BlobDirectory))
                {
                    return string.Format(CultureInfo.CurrentCulture, Resources.Folders, Items.Length);
                }

                if (Items.Any(it => it is BlobDirectory))
                {
                    return string.Format(CultureInfo.CurrentCulture, Resources.FoldersAndBlobs,
                        Items.Count(it => it is BlobDirectory),
                        Items.Count(it => it is Blob));
                }


                return string.Format(CultureInfo.CurrentCulture, Resources.Blobs, Items.Length);
            }
        }

        public string BlobType
        {
            get
            {
                // Only a single Blob has a blob type; folders, containers and multi-selections
                // read as not applicable.
                if (Items.Length == 1 && Items[0] is Blob)
                {
                    switch (((Blob)Items[0]).Properties.BlobType)
                    {
                        case TalraRo.AzureXplorer.Services.BlobService.BlobType.PageBlob:
                            return Resources.PageBlob;
                        case TalraRo.AzureXplorer.Services.BlobService.BlobType.BlockBlob:
                            return Resources.BlockBlob;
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
                if (Items.Length == 1)
                {
                    // Containers get a fixed label; folders and blobs get the type name from the
                    // shell lookup.
                    if (Items[0] is BlobService.Container)
                    {
                        return Resources.Container;
                    }

                    GetShellInfo(Items[0]);

                    return _ShellInfo.TypeName;
                }

                return Resources.NotApplicable;
            }
        }

        public string Url
        {
            get
            {
                // Several items have no single address; past this check, Items must hold at least
                // one element.
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }

                var item = Items[0];

                if (item is BlobService.Container)
                {
                    // Percent-escapes in the stored URI are decoded for display, so %20 shows as a
                    // space.
                    return Uri.UnescapeDataString(((BlobService.Container)item).Uri);
                }

                return Uri.UnescapeDataString(((IBlobItem)item).Uri);
            }
        }

        /// <summary>
        /// -1 means not calculated, 0 means a calculation is running, and a positive value is the
        /// computed total. Length reads these states for a single folder or container.
        /// </summary>
        public long CalcLength { get; set; }
        public string Length
        {
            get
            {
                if (Items.Length == 1)
                {
                    var item = Items[0];
                    if (!(item is Blob))
                    {
                        // Example: CalcLength 0 shows "(calculating...)", 2048 is formatted by
                        // FormatSizeEx, and the initial -1 shows not applicable.
                        return CalcLength == 0 ? "(calculating...)" : (CalcLength > 0 ? BlobHelper.FormatSizeEx(CalcLength) : Resources.NotApplicable);
                    }

                    return BlobHelper.FormatSizeEx(((Blob)item).Properties.Length);
                }

                // Folders and containers add 0, so a selection with no blobs, or only empty blobs,
                // sums to 0 and shows not applicable rather than a zero size.
                long sum = Items.Sum(it => it is Blob ? ((Blob)it).Properties.Length : 0);
                return sum > 0 ? BlobHelper.FormatSizeEx(sum) : Resources.NotApplicable;
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    DateTime lm;
                    // Folders have no timestamp here and show not applicable. The stored UTC value
                    // is converted to local time and printed in the current culture's default
                    // format.
                    if (Items[0] is BlobService.Container)
                    {
                        lm = ((Container)Items[0]).Properties.LastModifiedUtc;
                    }
                    else if (Items[0] is BlobService.Blob)
                    {
                        lm = ((Blob)Items[0]).Properties.LastModifiedUtc;
                    }
                    else
                    {
                        return Resources.NotApplicable;
                    }

                    return lm.ToLocalTime().ToString();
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
                    // Only a single container or blob has an ETag; a folder falls through to not
                    // applicable.
                    if (Items[0] is BlobService.Container)
                    {
                        return ((Container)Items[0]).Properties.ETag;
                    }
                    if (Items[0] is BlobService.Blob)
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
                if (Items.Length == 1)
                {
                    // Containers show no shell icon, so callers must handle null, which
                    // multi-selection also returns.
                    if (Items[0] is BlobService.Container)
                    {
                        return null;
                    }

                    GetShellInfo(Items[0]);

                    return _ShellInfo.Icon;
                }

                return null;
            }
        }

        public string ContentType
        {
            get
            {
                // A pending edit takes precedence over the items' stored values, even when the
                // edit is null or empty.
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
                    // Example: blobs with text/plain, TEXT/PLAIN and image/png give
                    // "text/plain;image/png". Distinct keeps the first spelling of each
                    // case-insensitive group, and blanks are skipped, so an all-blank selection
                    // gives an empty string.
                    var values = Items.OfType<Blob>()
                        .Where(x => !string.IsNullOrEmpty(x.Properties.ContentType))
                        .Select(x => x.Properties.ContentType)
                        .Distinct(StringComparer.CurrentCultureIgnoreCase)
                        .ToArray();

                    return string.Join(";", values);
                }

                // Reached only for a single item that is not a blob, which has no content headers.
                return null;
            }

            set
            {
                // Compares against what the getter currently shows, so writing back the displayed
                // text, even a joined multi-value string, records no edit.
                if (ContentType != value)
                {
                    _ContentType = value;
                    _ContentTypeModified = true;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Follows the same rules as ContentType: a pending edit first, then a single blob's value,
        /// then the distinct values joined with semicolons.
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
                    var values = Items.OfType<Blob>()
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
                // Writing back the value the getter already shows leaves the flag and Modified
                // untouched.
                if (ContentEncoding != value)
                {
                    _ContentEncoding = value;
                    _ContentEncodingModified = true;
                    Modified = true;
                }
            }
        }

        /// <summary>
        /// Same pending-edit, single-item and joined-distinct rules as ContentType, applied to the
        /// language header.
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
                    var values = Items.OfType<Blob>()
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

        /// <summary>
        /// Same pending-edit, single-item and joined-distinct rules as ContentType, applied to the
        /// cache-control header.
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
                    var values = Items.OfType<Blob>()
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
        /// Checks the four pending header fields for non-null values. Modified, by contrast, also
        /// covers metadata, ACL and policy edits.
        /// </summary>
        public bool PropertiesModified
        {
            get
            {
                return (_ContentType != null || _ContentEncoding != null || _ContentLanguage != null || _CacheControl != null);
            }
        }

        /// <summary>
        /// Clears the four pending header values so PropertiesModified reads false; Modified is
        /// left as it is.
        /// </summary>
        public void ResetProperties()
        {
            _ContentType = _ContentEncoding = _ContentLanguage = _CacheControl = null;
        }

        #endregion

        #region IBlobItemMetadata Members

        private NameValueCollection _CurrentMetadata;
        private NameValueCollection _OriginalMetadata;

        /// <summary>
        /// Points both references at the same collection, so MetadataModified starts out false.
        /// Call this when loading an item, before any edit.
        /// </summary>
        public void SetMetadata(NameValueCollection metadata)
        {
            _OriginalMetadata = _CurrentMetadata = metadata;
        }

        public bool MetadataModified
        {
            get
            {
                // Detection is by reference only. Editing the collection in place leaves this
                // false; only assigning a different instance through Metadata counts as a change.
                return !object.ReferenceEquals(_CurrentMetadata, _OriginalMetadata);
            }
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
                // Modified is only ever set to true here; assigning the original instance back
                // does not clear it.
                if (MetadataModified)
                {
                    Modified = true;
                }
            }
        }

        #endregion

        #region IBlobItemAcl Members

        ContainerAccessControl _CurrentContainerAcl;
        ContainerAccessControl _OriginalContainerAcl;

        /// <summary>
        /// Both references start out equal, so ContainerAclModified reads false until ContainerAcl
        /// is assigned something else.
        /// </summary>
        public void SetContainerAcl(ContainerAccessControl acl)
        {
            _OriginalContainerAcl = _CurrentContainerAcl = acl;
        }

        public bool ContainerAclModified
        {
            get
            {
                // Uses the type's != operator, which compares references unless
                // ContainerAccessControl defines its own.
                return _OriginalContainerAcl != _CurrentContainerAcl;
            }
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

        #region IBlobItemAccessPolicy Members

        List<SharedAccessPolicy> _CurrentContainerPolicies;
        List<SharedAccessPolicy> _OriginalContainerPolicies;

        /// <summary>
        /// Both references start out equal, so ContainerPoliciesModified reads false until a
        /// different list is assigned.
        /// </summary>
        public void SetContainerPolicies(List<SharedAccessPolicy> policies)
        {
            _OriginalContainerPolicies = _CurrentContainerPolicies = policies;
        }

        public bool ContainerPoliciesModified
        {
            get
            {
                // Adding or removing policies in the same list instance does not count as a
                // change; only a new list does.
                return !object.ReferenceEquals(_OriginalContainerPolicies, _CurrentContainerPolicies);
            }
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
        
        #region IBlobItemSnapshot Members

        public BindingList<BlobProperties> Snapshots { get; private set; }

        public void SetSnapshots(List<BlobProperties> snapshots)
        {
            // Suppressing per-item notifications avoids one UI refresh per added snapshot. The
            // finally block restores them even if enumeration throws, and ResetBindings then sends
            // a single reset so bound lists redraw once.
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
                Snapshots.RaiseListChangedEvents = true;
                Snapshots.ResetBindings();
            }
        }

        #endregion
    }
}
