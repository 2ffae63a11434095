using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Properties;

namespace TalraRo.TableXplorer.Commands
{
    /// <summary>
    /// Starts the updater found beside the executable; without it the command is disabled.
    /// </summary>
    internal class RibbonCheckUpdatesCommand : CommandBase
    {
        public const string UpdaterApp = "TalraRo.Updater.exe";

        public static string UpdaterPath
        {
            get { return Path.Combine(Application.StartupPath, UpdaterApp); }
        }

        public override bool IsEnabled(object state)
        {
            return File.Exists(UpdaterPath);
        }

        public override void Execute(object state)
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var startInfo = new ProcessStartInfo
                {
                    FileName = UpdaterPath,
                    WorkingDirectory = Application.StartupPath,
                    UseShellExecute = false
                };
                // The updater keeps running on its own; a failed start is reported.
                Process.Start(startInfo).Close();
            }
            catch (Exception exception)
            {
                TaskDialogMessageBox.Show(ApplicationHelper.Owner, (exception.InnerException ?? exception).Message, Resources.TableXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
