/*
 * Plain property bag for saved window layout (size, location, splitter, restore bounds, state),
 * the theme choice, a table-deletion guard flag and an IsEmpty flag. It holds no logic.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Infrastructure
{
    internal class Settings
    {
        public Size Size { get; set; }
        public Point Location { get; set; }
        public int SplitterDistance { get; set; }
        public Rectangle RestoreBounds { get; set; }
        public FormWindowState WindowState { get; set; }
        public string Theme { get; set; }
        public bool PreventTableDeletion { get; set; }
        public bool IsEmpty { get; set; }
    }
}
