/*
 * Turns a byte count into a readable size, first through the native StrFormatByteSize call and,
 * only when that returns a null pointer, through its own KB, MB or GB formatting.
 */
using System;
using System.Globalization;
using System.Text;

namespace TalraRo.TableXplorer.SimpleDB.Helpers
{
    internal static class FormatSizeHelper
    {
        public static string FormatSize(long size)
        {
            StringBuilder sb = new StringBuilder(256);

            if (NativeMethods.StrFormatByteSize(size, sb, sb.Capacity) != IntPtr.Zero)
            {
                return sb.ToString();
            }

            if (size < 0) size = 0;

            if (size < 1048576L)
            {
                // Kilobytes round up: 1500 gives 1 plus 1 for the remainder, so 2 KB, and any size
                // below 1024, zero included, shows as 1 KB.
                return string.Join(" ", (size / 1024L + (size < 1024L ? 1 : (size % 1024L > 0 ? 1 : 0))).ToString("N0"), Properties.Resources.KB);
            }
            else if (size < 1073741824L)
            {
                // Two decimals in the current culture, so 1572864 gives 1.50 MB.
                return string.Join(" ", (size / 1048576f).ToString("N2", CultureInfo.CurrentCulture), Properties.Resources.MB);
            }

            return string.Join(" ", (size / 1073741824f).ToString("N2", CultureInfo.CurrentCulture), Properties.Resources.GB);
        }
    }
}
