/*
 * ListView that turns on double buffering in its constructor, reducing flicker while redrawing.
 */
using win = System.Windows.Forms;

namespace TalraRo.AzureXplorer.Gen {
    class DoubleBufferedListView :
        win.ListView {

        public DoubleBufferedListView() {
            DoubleBuffered = true;
            SetStyle(win.ControlStyles.OptimizedDoubleBuffer, true);
        }
    }
}
