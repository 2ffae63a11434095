// Stand-in for the Windows shell's drag-image helper (IDropTargetHelper), which draws the dragged
// item's picture under the cursor; there is no shell here, so nothing is drawn.
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.DragDrop
{
    public static class DropTargetHelper
    {
        public static void DragEnter(Control control, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
        }

        public static void DragOver(Point cursorOffset, DragDropEffects effect)
        {
        }

        public static void DragLeave()
        {
        }

        public static void Drop(IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
        }
    }
}
