namespace TalraRo.AzureXplorer.UI
{
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.Licensing.Helpers;

    /// <summary>
    /// Controller to handle the Install License logic.
    /// </summary>
    internal class InstallLicenseController
    {
        /// <summary>
        /// Gets the Install License model.
        /// </summary>
        /// <value>The model.</value>
        public InstallLicenseModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallLicenseController"/> class.
        /// </summary>
        public InstallLicenseController()
        {
            this.Model = new InstallLicenseModel();
        }

        /// <summary>
        /// Installs the license.
        /// </summary>
        /// <returns>True if success, false otherwise.</returns>
        public bool InstallLicense()
        {
            // The license is reloaded only after a successful install, so the running add-in picks
            // up the new key. On failure the current license stays loaded and false is returned.
            if (LicenseHelper.InstallLicense(this.Model.LicenseKey))
            {
                LicenseHelper.ReloadLicense();
                return true;
            }

            return false;
        }
    }
}
