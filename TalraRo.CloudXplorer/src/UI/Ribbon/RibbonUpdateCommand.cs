/*
 * Ribbon command that launches the updater executable from the running program's directory and
 * returns without waiting for it. A failure to start is caught and shown in an error message box,
 * and the wait cursor is cleared in finally either way.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonUpdateCommand Class

    internal class RibbonUpdateCommand : RibbonCommand
    {
        # region RibbonUpdateCommand Constructor

        /// <summary>
        /// This holds a file name only. Execute combines it with the program's directory, so the
        /// updater must sit beside the main executable.
        /// </summary>
        public const string UpdaterApp = "TalraRo.Updater.exe";

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonUpdate; }
        }

        # endregion

        # region RibbonUpdateCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                // The first command-line argument is the running program's path, so its directory
                // is where the updater is looked for; an executable at folder\App.exe yields
                // folder.
                var location = Path.GetDirectoryName(Environment.GetCommandLineArgs()[0]);

                // With UseShellExecute false, the file is started directly as a process, and its
                // working directory is the same folder.
                var startInfo = new ProcessStartInfo
                                    {
                                        ErrorDialog = true,
                                        ErrorDialogParentHandle = ApplicationHelper.Handle,
                                        FileName = Path.Combine(location, UpdaterApp),
                                        WorkingDirectory = location,
                                        UseShellExecute = false
                                    };
                try
                {
                    // Close releases this program's handle to the updater process without stopping
                    // it.
                    Process.Start(startInfo).Close();                    
                }
                catch (Exception exception)
                {
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, 
                                              (exception.InnerException ?? exception).Message, 
                                              Resources.CloudXplorer,
                                              MessageBoxButtons.OK, 
                                              MessageBoxIcon.Error);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        # endregion
    }

    # endregion

    # endregion
}
