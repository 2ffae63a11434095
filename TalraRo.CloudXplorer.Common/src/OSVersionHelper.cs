using System;

namespace TalraRo.CloudXplorer.Common
{
	public static class OSVersionHelper
	{
		/// <summary>
		/// Anything older than NT 6.0 (Vista), or neither NT nor Unix (Mono), counts as unsupported.
		/// </summary>
		public static bool IsUnsupported => Environment.OSVersion.Platform != PlatformID.Unix && (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 6);

		/// <summary>
		/// Without a compatibility manifest, Windows 8.1 and later may report 6.2 here, so this
		/// check can return false on newer systems.
		/// </summary>
		public static bool IsWindows81OrLater => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 3);

		public static bool IsWindows7OrLater => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);

		public static bool IsWindowsVistaOrLater => Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 0, 6000);
	}
}
