/*
 * Collects a license key in a model and installs it through LicenseHelper as a user license or
 * not, according to a flag. The active license is reloaded only when installation succeeds, and
 * the result is reported as a bool.
 */
using TalraRo.Licensing.Helpers;

namespace TalraRo.TableXplorer.UI
{
    internal class InstallLicenseModel
    {
        public string LicenseKey { get; set; }
    }

    internal class InstallLicenseController
    {
        public InstallLicenseModel Model { get; private set; }

        public InstallLicenseController()
        {
            Model = new InstallLicenseModel();
        }

        public bool InstallLicense(bool isUserLicense)
        {
            if (LicenseHelper.InstallLicense(isUserLicense, Model.LicenseKey))
            {
                LicenseHelper.ReloadLicense();
                return true;
            }
            return false;
        }
    }
}
