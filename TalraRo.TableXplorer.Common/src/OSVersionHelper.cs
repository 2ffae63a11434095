using System;

namespace TalraRo.TableXplorer.Common
{
    public static class OSVersionHelper
    {
        /// <summary>
        /// Windows older than XP (NT 5.1), XP before service pack 3, Vista before service pack 2
        /// and the non-NT Windows are unsupported; Unix and macOS (under Mono) run.
        /// </summary>
        public static bool IsUnsupported
        {
            get
            {
                var os = Environment.OSVersion;
                switch (os.Platform)
                {
                    case PlatformID.Unix:
                    case PlatformID.MacOSX:
                        return false;
                    case PlatformID.Win32NT:
                        return os.Version < new Version(5, 1) ||
                               (os.Version.Major == 5 && os.Version.Minor == 1 && ServicePackMajor(os) < 3) ||
                               (os.Version.Major == 6 && os.Version.Minor == 0 && ServicePackMajor(os) < 2);
                    default:
                        return true;
                }
            }
        }

        public static bool IsWindowsVistaOrLater
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 0, 6000); }
        }

        public static bool IsWindows7OrLater
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1); }
        }

        private static int ServicePackMajor(OperatingSystem os)
        {
            // ServicePack reads "Service Pack 3"; an empty string means none.
            var sp = os.ServicePack ?? string.Empty;
            int n;
            return int.TryParse(sp.Replace("Service Pack", string.Empty).Trim(), out n) ? n : 0;
        }
    }
}
