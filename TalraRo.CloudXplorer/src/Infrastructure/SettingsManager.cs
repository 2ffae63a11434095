/*
 * Saves Settings to an XML file under the user's roaming application-data folder and restores it,
 * with one child element of a Settings root per option. SaveSettings writes the current Settings,
 * creating a default one first if none exists. LoadSettings parses into a fresh Settings, keeps
 * defaults for each element that is missing or malformed, then swaps the result in and raises
 * Loaded. Exceptions that reach either method's outer handler are logged and not rethrown, and a
 * failed load leaves a default instance flagged IsEmpty. Element names must match between the two
 * methods: Divider holds SplitterDistance and PreventDeletion holds DisableObjectDelete.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure
{
    /// <summary>
    /// Exported to MEF under both the concrete type and IPreferenceManager, so importers of either
    /// contract can resolve it.
    /// </summary>
    [Export(typeof(SettingsManager))]
    [Export(typeof(IPreferenceManager))]
    internal class SettingsManager : IPreferenceManager
    {
        /// <summary>
        /// Relative path combined with the ApplicationData folder by both SaveSettings and
        /// LoadSettings; because it contains subfolders, saving must create the directory first.
        /// </summary>
        private const string PersistSettingsFileName = @"TalraRo Software\CloudXplorer\settings.xml";

        /// <summary>
        /// Raised only after LoadSettings has read the file and replaced Settings; saving and a
        /// failed load do not raise it.
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Null until LoadSettings or SaveSettings runs; LoadSettings always assigns it, either the
        /// parsed instance or a default marked IsEmpty.
        /// </summary>
        public Settings Settings { get;  private set; }

        /// <summary>
        /// Same object as Settings exposed through the interface, so it is also null before the
        /// first load or save.
        /// </summary>
        public IPreferences Preferences
        {
            get { return Settings; }
        }

        protected void OnLoaded(EventArgs e)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null reference.
            EventHandler handler = Loaded;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public void SaveSettings()
        {
            // Lets a save that happens before any load write the defaults instead of throwing on a
            // null Settings.
            if (Settings == null)
            {
                Settings = new Settings();
            }

            Settings preferences = Settings;

            try
            {
                string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistSettingsFileName);
                // StreamWriter does not create missing folders, so on first run the folder chain
                // is created here; it is a no-op when the folder exists.
                Directory.CreateDirectory(Path.GetDirectoryName(fileName));
                // Append is false, so each save replaces the whole file.
                using (var writer = new StreamWriter(fileName, false))
                {
                    XElement root = new XElement("Settings");
                    root.Add(new XElement("WindowState", preferences.WindowState));
                    // For any state other than Normal, geometry comes from RestoreBounds instead
                    // of Size and Location; with WindowState Maximized and RestoreBounds 800x600
                    // at (100,50), the file gets Width 800, Height 600, X 100 and Y 50, whatever
                    // Size holds.
                    root.Add(new XElement("Width", preferences.WindowState != FormWindowState.Normal ? preferences.RestoreBounds.Size.Width : preferences.Size.Width));
                    root.Add(new XElement("Height", preferences.WindowState != FormWindowState.Normal ? preferences.RestoreBounds.Size.Height : preferences.Size.Height));
                    root.Add(new XElement("X", preferences.WindowState != FormWindowState.Normal ? preferences.RestoreBounds.Location.X : preferences.Location.X));
                    root.Add(new XElement("Y", preferences.WindowState != FormWindowState.Normal ? preferences.RestoreBounds.Location.Y : preferences.Location.Y));
                    root.Add(new XElement("Divider", preferences.SplitterDistance));
                    // Enum values are written by member name, which LoadSettings checks with
                    // Enum.IsDefined.
                    root.Add(new XElement("View", preferences.View));
                    // Flags are written as "True" or "False"; the loader compares with
                    // bool.TrueString ignoring case, so any other text reads back as false.
                    root.Add(new XElement("ShowThumbnails", preferences.ShowThumbnails ? bool.TrueString : bool.FalseString));
                    root.Add(new XElement("ShowFavorites", preferences.ShowFavorites ? bool.TrueString : bool.FalseString));
                    root.Add(new XElement("ShowHiddenItems", preferences.ShowHiddenItems ? bool.TrueString : bool.FalseString));
                    root.Add(new XElement("ExpandMountPoints", preferences.ExpandMountPoints ? bool.TrueString : bool.FalseString));
                    // Each width becomes a repeated Width child in list order, and the loader
                    // appends them back in document order.
                    root.Add(new XElement("Columns", preferences.ColumnWidths.Select(w => new XElement("Width", w.ToString())).ToArray()));
                    // Each dictionary key becomes an element named after the enum member, holding
                    // its widths; the loader parses that element name back ignoring case.
                    root.Add(new XElement("CustomColumns", preferences.CustomColumns.Select(x => new XElement(
                        x.Key.ToString(),
                        x.Value.Select(y => new XElement("Width", y.ToString())))
                    )));
                    root.Add(new XElement("PreventDeletion", preferences.DisableObjectDelete ? bool.TrueString : bool.FalseString));
                    // The flag is the element text and the parallelism an attribute; the attribute
                    // is written even when the flag is False, but the loader reads it only when
                    // the flag is true.
                    root.Add(new XElement("UseMultipleThreadsForUploads", preferences.UseMultipleThreadsForUploads ? bool.TrueString : bool.FalseString, new XAttribute("DegreeOfParallelism", preferences.DegreeOfParallelismUploads)));
                    root.Add(new XElement("UseMultipleThreadsForDownloads", preferences.UseMultipleThreadsForDownloads ? bool.TrueString : bool.FalseString, new XAttribute("DegreeOfParallelism", preferences.DegreeOfParallelismDownloads)));
                    root.Save(writer);
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a folder that cannot be written, is logged and swallowed,
                // so callers never see an exception from saving.
                Log.Exception(ex);
            }
        }

        public void LoadSettings()
        {
            try
            {
                string fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), PersistSettingsFileName);
                // Filled in separately and published only after the whole file is read; if
                // anything throws outside the per-element handlers, this partial instance is
                // discarded.
                var preferences = new Settings();

                // A missing file or folder throws here, which the outer catch turns into default
                // settings flagged IsEmpty.
                using (var reader = new StreamReader(fileName))
                {
                    // XML that cannot be parsed also throws here and ends in the outer catch.
                    XDocument document = XDocument.Load(reader);

                    var windowState = document.Root.Element("WindowState");
                    // Enum.IsDefined with a string is case-sensitive and needs an exact member
                    // name, so "maximized" is rejected and WindowState keeps its default value.
                    if (windowState != null && !string.IsNullOrEmpty(windowState.Value) && Enum.IsDefined(typeof(FormWindowState), windowState.Value))
                    {
                        preferences.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), windowState.Value);
                    }

                    var x = document.Root.Element("X");
                    var y = document.Root.Element("Y");
                    var width = document.Root.Element("Width");
                    var height = document.Root.Element("Height");
                    // A missing element makes .Value throw a NullReferenceException that is
                    // swallowed here, leaving Size empty; negative values clamp to 0, so Width -8
                    // with Height 600 gives 0x600, and if either value fails neither is set.
                    try
                    {
                        preferences.Size = new Size(
                            Math.Max(0, int.Parse(width.Value)),
                            Math.Max(0, int.Parse(height.Value)));
                    }
                    catch (Exception)
                    {                        
                    }
                    // Handled the same way as Size: a window saved at X -8, Y 20 reloads at
                    // (0,20), and a missing or non-numeric coordinate leaves Location at (0,0).
                    try
                    {
                        preferences.Location = new Point(
                            Math.Max(0, int.Parse(x.Value)),
                            Math.Max(0, int.Parse(y.Value)));
                    }
                    catch (Exception)
                    {

                    }

                    // Divider holds SplitterDistance; it has no clamping, and text that is not an
                    // integer leaves it at 0.
                    var splitterDistance = document.Root.Element("Divider");
                    if (splitterDistance != null)
                    {
                        try
                        {
                            preferences.SplitterDistance = int.Parse(splitterDistance.Value);
                        }
                        catch (Exception)
                        {
                        }
                    }

                    var view = document.Root.Element("View");
                    // When the element is missing or not an exact member name, View keeps the
                    // enum's default value.
                    if (view != null && Enum.IsDefined(typeof(View), view.Value))
                    {
                        preferences.View = (View)Enum.Parse(typeof(View), view.Value);
                    }

                    var showThumbnails = document.Root.Element("ShowThumbnails");
                    if (showThumbnails != null)
                    {
                        // A missing element keeps the default false; a present one is true only
                        // for "true" in any letter case.
                        preferences.ShowThumbnails = bool.TrueString.Equals(showThumbnails.Value, StringComparison.OrdinalIgnoreCase);
                    }

                    var showFavorites = document.Root.Element("ShowFavorites");
                    if (showFavorites != null)
                    {
                        preferences.ShowFavorites = bool.TrueString.Equals(showFavorites.Value, StringComparison.OrdinalIgnoreCase);
                    }

                    var showHiddenItems = document.Root.Element("ShowHiddenItems");
                    if (showHiddenItems != null)
                    {
                        preferences.ShowHiddenItems = bool.TrueString.Equals(showHiddenItems.Value, StringComparison.OrdinalIgnoreCase);
                    }

                    var expandMountPoints = document.Root.Element("ExpandMountPoints");
                    if (expandMountPoints != null)
                    {
                        preferences.ExpandMountPoints = bool.TrueString.Equals(expandMountPoints.Value, StringComparison.OrdinalIgnoreCase);
                    }

                    var columns = document.Root.Element("Columns");
                    // Widths are appended in order inside one try, so the first non-integer ends
                    // the loop and keeps what came before it: 100, abc, 80 yields [100].
                    if (columns != null && columns.Elements("Width") != null)
                    {
                        try
                        {
                            foreach (XElement width1 in columns.Elements("Width").OfType<XElement>())
                            {
                                preferences.ColumnWidths.Add(int.Parse(width1.Value));
                            }
                        }
                        catch (Exception)
                        {
                            // Ignore bad data
                        }
                    }

                    var customColumns = document.Root.Element("CustomColumns");
                    if (customColumns != null && customColumns.Elements() != null)
                    {
                        // Each child has its own try, so one bad entry drops only that account
                        // type; a single bad width stops the assignment for that type, and for
                        // duplicate names the last one read wins through the indexer.
                        foreach (XElement customColumn in customColumns.Elements().OfType<XElement>())
                        {
                            try
                            {
                                StorageAccountType type = (StorageAccountType)Enum.Parse(typeof(StorageAccountType), customColumn.Name.LocalName, true);
                                List<int> widths = new List<int>();
                                if (customColumn.Elements("Width") != null)
                                {
                                    widths.AddRange(
                                        customColumn.Elements("Width")
                                            .OfType<XElement>()
                                            .Select(w => int.Parse(w.Value)));
                                }
                                preferences.CustomColumns[type] = widths;
                            }
                            catch (Exception)
                            {
                                // Ignore bad data
                            }
                        }
                    }

                    // When the element is missing, the constructor default of true is kept, but a
                    // present element with any text other than "true" turns the protection off.
                    var preventDeletion = document.Root.Element("PreventDeletion");
                    if (preventDeletion != null)
                    {
                        preferences.DisableObjectDelete = bool.TrueString.Equals(preventDeletion.Value, StringComparison.OrdinalIgnoreCase);
                    }

                    var multipleThreadsUploads = document.Root.Element("UseMultipleThreadsForUploads");
                    if (multipleThreadsUploads != null)
                    {
                        preferences.UseMultipleThreadsForUploads = bool.TrueString.Equals(multipleThreadsUploads.Value, StringComparison.OrdinalIgnoreCase);
                        // Parallelism is read only when the flag is true, otherwise it stays at 1;
                        // unparsable text also keeps 1, and values below 1 become 1, so 0 or -3
                        // give 1, with no upper bound.
                        if (preferences.UseMultipleThreadsForUploads)
                        {
                            var degreeOfParallelism = multipleThreadsUploads.Attribute("DegreeOfParallelism");
                            int maximumDegreeOfParallelism;
                            if (degreeOfParallelism != null && int.TryParse(degreeOfParallelism.Value, out  maximumDegreeOfParallelism))
                            {
                                preferences.DegreeOfParallelismUploads = Math.Max(1, maximumDegreeOfParallelism);
                            }
                        }
                    }

                    // Same rules as uploads: the attribute is read only when the flag is true, and
                    // parallelism is at least 1.
                    var multipleThreadsDownloads = document.Root.Element("UseMultipleThreadsForDownloads");
                    if (multipleThreadsDownloads != null)
                    {
                        preferences.UseMultipleThreadsForDownloads = bool.TrueString.Equals(multipleThreadsDownloads.Value, StringComparison.OrdinalIgnoreCase);
                        if (preferences.UseMultipleThreadsForDownloads)
                        {
                            var degreeOfParallelism = multipleThreadsDownloads.Attribute("DegreeOfParallelism");
                            int maximumDegreeOfParallelism;
                            if (degreeOfParallelism != null && int.TryParse(degreeOfParallelism.Value, out maximumDegreeOfParallelism))
                            {
                                preferences.DegreeOfParallelismDownloads = Math.Max(1, maximumDegreeOfParallelism);
                            }
                        }
                    }
                }

                // Assigned before Loaded is raised, so handlers see the new values.
                Settings = preferences;
                OnLoaded(EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
                // Reached for a missing file, unreadable XML or any other escaped exception;
                // Loaded is not raised on this path.
                Settings = new Settings() {IsEmpty = true};
            }
        }
    }
}
