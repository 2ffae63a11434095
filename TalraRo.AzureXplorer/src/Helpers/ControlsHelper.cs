/*
 * Centers the child within the parent's size and clamps each offset at zero, so a 140-wide child
 * in a 100-wide parent gets X 0, not -20.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.Helpers
{
    internal static class ControlsHelper
    {
        public static void CenterInParent(Control parent, Control child)
        {
            child.Location = new Point(Math.Max(0, (parent.Width - child.Width) / 2),
                Math.Max(0, (parent.Height - child.Height) / 2));
        }
    }
}
