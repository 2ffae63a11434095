/*
 * Holds the data for the file properties dialog: the selected B2 files, a read-only flag, a
 * computed total length and a bindable list of file versions. Its string properties format that
 * data for display, and they fall back to not-applicable text when several files are selected.
 * Shell type name and icon come from a single shell lookup that is cached and released in Dispose.
 * SetItems must be called before any display property is read, because each of them reads Items.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TalraRo.CloudXplorer.BackBlaze.Infrastructure;
using TalraRo.CloudXplorer.BackBlaze.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.BackBlaze.UI
{
    internal class FilePropertiesModel : IDisposable
    {
        public bool IsReadOnly { get; private set; }

        public ICloudItem Parent { get; private set; }

        public B2File[] Items { get; private set; }

        public FilePropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
            Versions = new BindingList<B2File>();
        }

        /// <summary>
        /// Replaces the parent and the items. The cached shell info is not reset here.
        /// </summary>
        public void SetItems(ICloudItem parent, B2File[] items)
        {
            Parent = parent;
            Items = items;
        }

        /// <summary>
        /// Disposes the cached icon and drops the cache; if no icon was obtained, the cache is
        /// kept.
        /// </summary>
        public void Dispose()
        {
            if (m_shellInfo != null && m_shellInfo.Icon != null)
            {
                m_shellInfo.Icon.Dispose();
                m_shellInfo = null;
            }
        }

        private ShellInfo m_shellInfo;

        /// <summary>
        /// Runs the shell lookup on the first call only, asking for icon, type name and display
        /// name for an item with normal attributes. Later calls return the same object, so TypeName
        /// and Icon share one lookup.
        /// </summary>
        private ShellInfo GetShellInfo(object item)
        {
            if (m_shellInfo == null)
            {
                m_shellInfo = new ShellInfo
                              {
                                  Attributes = ShellInfoAttributes.Icon
                                               | ShellInfoAttributes.TypeName
                                               | ShellInfoAttributes.DisplayName
                                               | ShellInfoAttributes.SmallIcon,
                                  FileAttributes = System.IO.FileAttributes.Normal,
                              };

                ShellInfoHelper.GetShellInfo(new FileItem((B2File) item), m_shellInfo);
            }

            return m_shellInfo;
        }

        public string Name
        {
            get
            {
                if (Items.Length == 1)
                {
                    return Items[0].Name;
                }
                // With several files the name becomes a count message built from the Files
                // resource.
                return string.Format(Resources.Files, Items.Length);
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
                if (Items.Length > 1)
                {
                    return Resources.NotApplicable;
                }
                // The stored URI is shown with its percent-escapes decoded.
                return Uri.UnescapeDataString(Items[0].Uri);
            }
        }

        /// <summary>
        /// Stays null until the size has been computed; the form then reads the Length property.
        /// </summary>
        public long? CalcLength { get; set; }

        public string Length
        {
            get
            {
                // Null means the size is still being calculated, so the Calculating text is shown.
                if (CalcLength == null)
                {
                    return Resources.Calculating;
                }

                return FormatHelper.FormatSizeEx(CalcLength.Value);
            }
        }

        public string LastModified
        {
            get
            {
                if (Items.Length == 1)
                {
                    var lastModified = Items[0].Properties.LastModified;
                    // Both a missing time and DateTime.MinValue count as unknown.
                    if (lastModified != null && lastModified != DateTime.MinValue)
                    {
                        return lastModified.Value.ToLocalTime().ToString("G");
                    }
                }

                return Resources.NotApplicable;
            }
        }

        /// <summary>
        /// The returned icon belongs to the cached shell info and is disposed by Dispose, so
        /// callers must copy it, as the form does with ToBitmap, rather than keep it.
        /// </summary>
        public System.Drawing.Icon Icon
        {
            get
            {
                if (Items.Length == 1)
                {
                    var shellInfo = GetShellInfo(Items[0]);
                    if (shellInfo != null)
                    {
                        return shellInfo.Icon;
                    }
                }

                return null;
            }
        }

        public BindingList<B2File> Versions { get; private set; }

        /// <summary>
        /// Replaces the whole version list without raising per-item events. ResetBindings in the
        /// finally block then sends one Reset, which listeners handle by rebuilding, even if
        /// filling the list failed part way through.
        /// </summary>
        public void SetVersions(List<B2File> versions)
        {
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
    }
}
