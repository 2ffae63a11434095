/*
 * Draws a centered message, optionally preceded by an error icon, onto a grid control's surface
 * through DevExpress drawing objects. The Win32 horizontal scroll state of the control is read
 * first so the message is centered over the whole scrollable width and moves with the scroll
 * position. The text is placed at a fixed vertical offset of 100 pixels.
 */
namespace TalraRo.TableXplorer.Azure.Helpers
{
    using System;
    using System.Drawing;
    using System.Runtime.InteropServices;

    using DevExpress.Utils;
    using DevExpress.Utils.Drawing;

    using Properties;

    internal static class GridHelper
    {
        public static void PaintMessage(HandleRef control, Graphics graphics, AppearanceObject appearance, GraphicsCache cache, Rectangle bounds, string message, bool isError)
        {
            NativeMethods.SCROLLINFO scrollInfo = new NativeMethods.SCROLLINFO();
            scrollInfo.cbSize = (uint)Marshal.SizeOf(scrollInfo);
            scrollInfo.fMask = (uint)(NativeMethods.ScrollInfoMask.SIF_RANGE | NativeMethods.ScrollInfoMask.SIF_POS);
            // When scroll info is available, the area spans the full scroll range and is shifted
            // left by the position: with nMin 0, nMax 1200 and nPos 300 it starts at x = -300 and
            // is 1200 wide.
            if (NativeMethods.GetScrollInfo(control, NativeMethods.ScrollBarDirection.SB_HORZ, ref scrollInfo))
            {
                bounds = new Rectangle(-scrollInfo.nPos, bounds.Top, Math.Max(scrollInfo.nMax - scrollInfo.nMin, bounds.Width), bounds.Height);
            }

            // Inflate with a negative amount trims the icon's width twice from each side, leaving
            // margin so the icon fits beside wrapped text.
            bounds.Inflate(-2 * Resources.error.Width, 0);

            // Measures with wrapping at the trimmed width, so long messages grow taller rather
            // than wider than the area.
            SizeF size = graphics.MeasureString(message, appearance.Font, bounds.Width, StringFormat.GenericDefault);
            bounds = new Rectangle((int)(bounds.Left + bounds.Width / 2 - size.Width / 2), 100, (int)size.Width + 1, (int)size.Height + 1);
            if (isError)
            {
                // The icon sits 8 pixels left of the text and is raised by a quarter of its height
                // to line up with the first text line.
                graphics.DrawIcon(Resources.error, bounds.Left - Resources.error.Width - 8, 100 - Resources.error.Height / 4);
            }

            graphics.DrawString(message, appearance.Font, appearance.GetForeBrush(cache), bounds, StringFormat.GenericDefault);
        }
    }
}
