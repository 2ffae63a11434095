/*
 * Formats strings and byte counts for display: it truncates strings with an ellipsis and formats
 * sizes through the shell formatting functions. When those functions return zero, it builds its
 * own KB, MB or GB text instead.
 */
using System;
using System.Globalization;
using System.Text;
using TalraRo.CloudXplorer.Common.Properties;

namespace TalraRo.CloudXplorer.Common
{
	public static class FormatHelper
	{
		public static string FormatEllipsis(this string value, int maxChars = 10)
		{
			if (string.IsNullOrEmpty(value))
				return string.Empty;

			if (value.Length > maxChars)
			{
				// The result keeps maxChars characters and adds "...", so "abcdefghijkl" with the
				// default of 10 becomes "abcdefghij...".
				return value.Substring(0, maxChars) + "...";
			}
			return value;
		}

		public static string FormatSizeEx(this long size)
		{
			if (size < 0)
				size = 0;
			// A negative size is shown as zero, and the exact byte count follows in brackets.
			return $"{FormatSize(size, false)} ({size.ToString("N00", CultureInfo.CurrentUICulture)} {Resources.Bytes})";
		}

		public static string FormatSize(long size, bool kbOnly)
		{
			var sb = new StringBuilder(256);
			if (kbOnly)
			{
				if (NativeMethods.StrFormatKBSize(size, sb, sb.Capacity) != IntPtr.Zero)
				{
					return sb.ToString();
				}
			}
			else
			{
				if (NativeMethods.StrFormatByteSize(size, sb, sb.Capacity) != IntPtr.Zero)
				{
					return sb.ToString();
				}
			}

			if (size < 0)
				size = 0;

			if (kbOnly || size < 1048576)
			{
				// Any partial kilobyte is rounded up: 1 byte gives 1, 2048 gives 2 and 2049 gives
				// 3.
				return string.Join(" ", (size / 1024 + (size < 1024 ? 1 : (size % 1024 > 0 ? 1 : 0))).ToString("N0"), Resources.KB);
			}
			else if (size < 1073741824)
			{
				return string.Join(" ", (size / 1048576f).ToString("N2"), Resources.MB);
			}
			else
			{
				return string.Join(" ", (size / 1073741824f).ToString("N2"), Resources.GB);
			}
		}
	}
}
