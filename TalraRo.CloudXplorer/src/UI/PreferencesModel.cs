using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI
{
    /// <summary>
    /// The options the preferences dialog edits, copied from the settings on creation and written
    /// back by Save.
    /// </summary>
    internal class PreferencesModel
    {
        public PreferencesModel()
        {
            var settings = IoC.Resolve<SettingsManager>().Settings;
            DisableObjectDelete = settings.DisableObjectDelete;
            ExpandMountPoints = settings.ExpandMountPoints;
            UseMultipleThreadsForUploads = settings.UseMultipleThreadsForUploads;
            DegreeOfParallelismUploads = settings.DegreeOfParallelismUploads;
            UseMultipleThreadsForDownloads = settings.UseMultipleThreadsForDownloads;
            DegreeOfParallelismDownloads = settings.DegreeOfParallelismDownloads;
        }

        public bool DisableObjectDelete { get; set; }

        public bool ExpandMountPoints { get; set; }

        public bool UseMultipleThreadsForUploads { get; set; }

        public int DegreeOfParallelismUploads { get; set; }

        public bool UseMultipleThreadsForDownloads { get; set; }

        public int DegreeOfParallelismDownloads { get; set; }

        public void Save()
        {
            var settingsManager = IoC.Resolve<SettingsManager>();
            var settings = settingsManager.Settings;
            settings.DisableObjectDelete = DisableObjectDelete;
            settings.ExpandMountPoints = ExpandMountPoints;
            settings.UseMultipleThreadsForUploads = UseMultipleThreadsForUploads;
            settings.DegreeOfParallelismUploads = DegreeOfParallelismUploads;
            settings.UseMultipleThreadsForDownloads = UseMultipleThreadsForDownloads;
            settings.DegreeOfParallelismDownloads = DegreeOfParallelismDownloads;
            // The main window saves along its layout, as it does on closing.
            var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
            if (mainForm != null)
            {
                mainForm.SaveSettings();
            }
            else
            {
                settingsManager.SaveSettings();
            }
        }
    }
}
