using System.Globalization;
using System.Resources;

namespace TalraRo.Updater.Properties
{
    /// <summary>
    /// The updater's strings, read from Resources.resx.
    /// </summary>
    internal static class Resources
    {
        private static ResourceManager resourceManager;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager == null)
                    resourceManager = new ResourceManager("TalraRo.Updater.Properties.Resources", typeof(Resources).Assembly);
                return resourceManager;
            }
        }

        internal static CultureInfo Culture { get; set; }

        internal static string DownloadUpdate
        {
            get { return ResourceManager.GetString("DownloadUpdate", Culture); }
        }

        internal static string Error
        {
            get { return ResourceManager.GetString("Error", Culture); }
        }

        internal static string InstallUpdate
        {
            get { return ResourceManager.GetString("InstallUpdate", Culture); }
        }

        internal static string InstallingUpdate
        {
            get { return ResourceManager.GetString("InstallingUpdate", Culture); }
        }

        internal static string InvalidSetupPackage
        {
            get { return ResourceManager.GetString("InvalidSetupPackage", Culture); }
        }

        internal static string InvalidUpdateLocation
        {
            get { return ResourceManager.GetString("InvalidUpdateLocation", Culture); }
        }

        internal static string NoUpdates
        {
            get { return ResourceManager.GetString("NoUpdates", Culture); }
        }

        internal static string PackageNotFound
        {
            get { return ResourceManager.GetString("PackageNotFound", Culture); }
        }

        internal static string Update
        {
            get { return ResourceManager.GetString("Update", Culture); }
        }

        internal static string UpdateAvailable
        {
            get { return ResourceManager.GetString("UpdateAvailable", Culture); }
        }

        internal static string UpdateInstalled
        {
            get { return ResourceManager.GetString("UpdateInstalled", Culture); }
        }
    }
}
