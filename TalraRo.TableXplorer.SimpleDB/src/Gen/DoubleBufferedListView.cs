/*
 * A ListView that sets both double-buffering switches so its redraws are painted off-screen, which
 * reduces flicker.
 */
using System.Windows.Forms;

namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    internal class DoubleBufferedListView : ListView
    {
        public DoubleBufferedListView()
        {
            DoubleBuffered = true;
            SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
