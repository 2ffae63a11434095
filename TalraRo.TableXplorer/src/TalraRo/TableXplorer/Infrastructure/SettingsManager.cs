/*
 * Persists the window layout and a few preferences as a small XML file under the user's roaming
 * application data folder, and is exported through MEF for resolution elsewhere. LoadSettings
 * builds a fresh Settings, fills each field that reads cleanly, publishes it and raises Loaded. If
 * the file as a whole fails, for example because it does not exist, the error is logged and an
 * empty Settings marked IsEmpty is published instead. SaveSettings writes the same element names,
 * creating the folder first, and logs failures instead of throwing them.
 */
using System;
using System.ComponentModel.Composition;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Linq;
using TalraRo.TableXplorer.Common.Logging;

namespace TalraRo.TableXplorer.Infrastructure
{
    [Export(typeof(SettingsManager))]
    internal class SettingsManager
    {
        /// <summary>
        /// A relative path, joined to the ApplicationData folder on both save and load.
        /// </summary>
        private const string PersistSettingsFileName = @"TalraRo Software\TableXplorer\settings.xml";

        public Settings Settings { get; private set; }

        public event EventHandler Loaded;

        protected void OnLoaded(EventArgs e) {
            if (this.Loaded != null) {
                this.Loaded(this, e);
            }
        }

        public void SaveSettings() {
            if (this.Settings == null) {
                this.Settings = new Settings();
            }

            Settings settings = this.Settings;
            try {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(appData, PersistSettingsFileName);
                Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                using (var fs = new StreamWriter(filePath, false)) {
                    var xdoc = new XElement("Settings");
                    xdoc.Add(new XElement("WindowState", settings.WindowState));
                    // For a maximized or minimized window the restore bounds are saved, so the
                    // normal size and position survive a restart.
                    xdoc.Add(new XElement("Width", settings.WindowState != FormWindowState.Normal ? settings.RestoreBounds.Size.Width : settings.Size.Width));
                    xdoc.Add(new XElement("Height", settings.WindowState != FormWindowState.Normal ? settings.RestoreBounds.Size.Height : settings.Size.Height));
                    xdoc.Add(new XElement("X", settings.WindowState != FormWindowState.Normal ? settings.RestoreBounds.Location.X : settings.Location.X));
                    xdoc.Add(new XElement("Y", settings.WindowState != FormWindowState.Normal ? settings.RestoreBounds.Location.Y : settings.Location.Y));
                    xdoc.Add(new XElement("Divider", settings.SplitterDistance));
                    xdoc.Add(new XElement("Theme", settings.Theme));
                    // Written as literal True or False, which LoadSettings compares against
                    // "False".
                    xdoc.Add(new XElement("PreventTableDeletion", settings.PreventTableDeletion ? "True" : "False"));
                    xdoc.Save(fs);
                }
            }
            catch (Exception ex) {
                Log.Exception(ex);
            }
        }

        public void LoadSettings() {
            try {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string filePath = Path.Combine(appData, PersistSettingsFileName);
                var settings = new Settings();
                using (var fs = new StreamReader(filePath)) {
                    // DTDs are rejected and no external resources are resolved while parsing.
                    var xdoc = XDocument.Load(XmlReader.Create(fs, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                    XElement windowState = xdoc.Root.Element("WindowState");
                    if (windowState != null &&
                        !String.IsNullOrEmpty(windowState.Value) &&
                        Enum.IsDefined(typeof(FormWindowState), windowState.Value)) {
                        settings.WindowState = (FormWindowState)Enum.Parse(typeof(FormWindowState), windowState.Value);
                    }
                    XElement xlocation = xdoc.Root.Element("X");
                    XElement ylocation = xdoc.Root.Element("Y");
                    XElement lwidth = xdoc.Root.Element("Width");
                    XElement lheight = xdoc.Root.Element("Height");
                    // A missing or non-numeric element throws and is swallowed, leaving the
                    // default size; negative values clamp to 0.
                    try { settings.Size = new Size(Math.Max(0, Int32.Parse(lwidth.Value)), Math.Max(0, Int32.Parse(lheight.Value))); }
                    catch (Exception) { }
                    // Coordinates clamp the same way, so an X of -8 loads as 0.
                    try { settings.Location = new Point(Math.Max(0, Int32.Parse(xlocation.Value)), Math.Max(0, Int32.Parse(ylocation.Value))); }
                    catch (Exception) { }
                    XElement divider = xdoc.Root.Element("Divider");
                    if (divider != null) {
                        try { settings.SplitterDistance = Int32.Parse(divider.Value); }
                        catch (Exception) { }
                    }
                    XElement theme = xdoc.Root.Element("Theme");
                    if (theme != null) {
                        settings.Theme = theme.Value;
                    }
                    XElement preventTableDeletion = xdoc.Root.Element("PreventTableDeletion");
                    if (preventTableDeletion != null) {
                        // Any value other than "False", in any case, turns protection on; for
                        // example "no" or an empty element reads as true.
                        settings.PreventTableDeletion = !String.Equals("False", preventTableDeletion.Value, StringComparison.OrdinalIgnoreCase);
                    }
                }
                this.Settings = settings;
                this.OnLoaded(EventArgs.Empty);
            }
            catch (Exception ex) {
                Log.Exception(ex);
                // On failure Loaded is not raised; IsEmpty lets callers tell that defaults are in
                // use.
                this.Settings = new Settings() { IsEmpty = true };
            }
        }
    }
}
