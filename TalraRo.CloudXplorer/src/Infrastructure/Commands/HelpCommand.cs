/*
 * Opens the help file stored beside the application executable through the shell. The command is
 * always enabled. A wait cursor is shown while the process starts, and start failures are logged
 * rather than shown to the user.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Logging;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class HelpCommand : CommandBase
    {
        public const string HelpFileName = "TalraRo.CloudXplorer.chm";

        public override bool CanExecute(CommandState state)
        {
            return true;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    // The path is built from Application.StartupPath, so it does not depend on the
                    // current directory.
                    Process.Start(Path.Combine(Application.StartupPath, HelpFileName));
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
                finally
                {
                    // The finally block restores the cursor even when Process.Start throws.
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
