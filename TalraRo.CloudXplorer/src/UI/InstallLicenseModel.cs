/*
 * Carries a single license key string that can be read and set.
 */
using System.Reflection;

namespace TalraRo.CloudXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class InstallLicenseModel
    {
        public string LicenseKey { get; set; }
    }
}
