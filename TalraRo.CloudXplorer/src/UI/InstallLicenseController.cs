/*
 * Installs a license key through LicenseHelper, passing isUserLicense along, and reloads the
 * license only when installation succeeds; the return value reports that success.
 */
using TalraRo.Licensing.Helpers;

namespace TalraRo.CloudXplorer.UI
{
    class InstallLicenseController
    {
        public InstallLicenseController()
        {

        }

        public bool InstallLicense(string licenseKey, bool isUserLicense)
        {
            if (LicenseHelper.InstallLicense(isUserLicense, licenseKey))
            {
                LicenseHelper.ReloadLicense();
                return true;
            }
            return false;
        }
    }
}
