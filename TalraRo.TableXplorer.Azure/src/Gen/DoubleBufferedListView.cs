/*
 * A ListView that turns on double buffering when constructed, so repaints are drawn off-screen
 * first and flicker less.
 */
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Azure.Gen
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
