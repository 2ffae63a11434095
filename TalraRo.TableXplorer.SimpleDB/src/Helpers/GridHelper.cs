/*
 * Draws a message centred across the grid's scrollable width at a fixed height of 100 pixels, with
 * an error icon to its left when isError is set. The horizontal scroll range and position are read
 * through GetScrollInfo so the text is placed against the full content width, not just the visible
 * part.
 */
namespace TalraRo.TableXplorer.SimpleDB.Helpers
{
    using System;
    using System.Drawing;
    using System.Drawing.Text;
    using System.Runtime.InteropServices;
    using DevExpress.Utils.Drawing;

    /// <summary>
    /// Grid helper class
    /// </summary>
    internal static class GridHelper
    {
        /// <summary>
        /// Paints a message box in the middle of the grid
        /// </summary>
        /// <param name="control">Grid control</param>
        /// <param name="graphics">Graphics used to draw</param>
        /// <param name="appearance">Appearance</param>
        /// <param name="cache">Graphics cache</param>
        /// <param name="bounds">Bounds</param>
        /// <param name="message">Message</param>
        public static void PaintMessage(HandleRef control, Graphics graphics,
            DevExpress.Utils.AppearanceObject appearance, GraphicsCache cache,
            Rectangle bounds, string message, bool isError)
        {
            NativeMethods.SCROLLINFO scroll = new NativeMethods.SCROLLINFO();
            scroll.cbSize = (uint)Marshal.SizeOf(scroll);
            scroll.fMask = 5u; // SIF_RANGE | SIF_POS

            // Bar 0 is SB_HORZ. If the call fails, the bounds passed in are used as they are.
            if (NativeMethods.GetScrollInfo(control, 0, ref scroll))
            {
                // The area is moved left by the scroll position and widened to the whole range.
                // With nPos 100, nMin 0, nMax 800 and width 500, it becomes Left -100 and Width
                // 800, so its centre is at 300.
                bounds = new Rectangle(-scroll.nPos, bounds.Top,
                    Math.Max(scroll.nMax - scroll.nMin, bounds.Width), bounds.Height);
            }

            // Shrinks the area by twice the icon width on each side, leaving space for the icon.
            bounds.Inflate(-2 * Properties.Resources.error.Width, 0);

            SizeF dimensions = graphics.MeasureString(message, appearance.Font, bounds.Width, StringFormat.GenericDefault);

            // The top is fixed at 100, and one pixel is added to each size so the measured text is
            // not clipped by rounding down.
            bounds = new Rectangle((int)(bounds.Left + bounds.Width / 2 - dimensions.Width / 2),
                100, 1 + (int)dimensions.Width, 1 + (int)dimensions.Height);

            if (isError)
            {
                // Drawn 8 pixels left of the text and a quarter of its height above the text's
                // top.
                graphics.DrawIcon(Properties.Resources.error,
                    bounds.Left - Properties.Resources.error.Width - 8,
                    100 - Properties.Resources.error.Height / 4);
            }

            graphics.DrawString(message, appearance.Font, appearance.GetForeBrush(cache), bounds, StringFormat.GenericDefault);
        }
    }
}
