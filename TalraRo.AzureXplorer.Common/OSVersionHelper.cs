using System;

namespace TalraRo.AzureXplorer.Common
{
    public static class OSVersionHelper
    {
        public static bool IsWindowsVistaOrLater
        {
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 0, 6000); }
        }
    }
}
