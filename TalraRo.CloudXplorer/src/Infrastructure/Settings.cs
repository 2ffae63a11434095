/*
 * Holds the window geometry, list-view options, column widths and transfer options that
 * SettingsManager writes to and reads back from XML. A new instance starts with deletion disabled,
 * multithreaded uploads and downloads on, and a parallelism of 1 for each. ColumnWidths and
 * CustomColumns are created here and have private setters, so callers fill the existing
 * collections instead of replacing them.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure
{
    internal class Settings : IPreferences
    {
        public Rectangle RestoreBounds { get; set; }
        public FormWindowState WindowState { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public int SplitterDistance { get; set; }
        public View View { get; set; }
        public bool ShowFavorites { get; set; }
        public bool ShowThumbnails { get; set; }
        public bool ShowHiddenItems { get; set; }
        public bool ExpandMountPoints { get; set; }
        public List<int> ColumnWidths { get; private set; }
        public Dictionary<StorageAccountType, List<int>> CustomColumns { get; private set; }
        /// <summary>
        /// SettingsManager.LoadSettings sets this to true when loading fails, so the instance holds
        /// only constructor defaults.
        /// </summary>
        public bool IsEmpty { get; set; }
        public bool DisableObjectDelete { get; set; }
        public bool UseMultipleThreadsForUploads { get; set; }
        public bool UseMultipleThreadsForDownloads { get; set; }
        public int DegreeOfParallelismUploads { get; set; }
        public int DegreeOfParallelismDownloads { get; set; }

        public Settings()
        {
            ColumnWidths = new List<int>();
            CustomColumns = new Dictionary<StorageAccountType, List<int>>();
            DisableObjectDelete = true;
            UseMultipleThreadsForUploads = true;
            UseMultipleThreadsForDownloads = true;
            DegreeOfParallelismUploads = 1;
            DegreeOfParallelismDownloads = 1;
        }
    }
}
