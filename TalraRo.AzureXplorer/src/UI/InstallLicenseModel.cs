/*
 * Holds one license key string, which any caller can set and which is null until set.
 */
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class InstallLicenseModel
    {
        #region Properties

        public string LicenseKey { get; set; }

        #endregion
    }
}
