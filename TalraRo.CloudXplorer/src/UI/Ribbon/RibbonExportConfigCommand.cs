/*
 * Ribbon command that writes the current account list to a file the user picks. It runs only when
 * LicenseHelper reports a valid license; without one, Execute does nothing. The save dialog asks
 * before overwriting and adds an .xml extension when the user types none. The accounts come from
 * the resolved AccountManager and are written through its static Save onto a StreamWriter. Any
 * exception from the dialog, the file or the save is shown in an error message box instead of
 * propagating.
 */
using System;
using System.IO;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;
using TalraRo.Licensing.Helpers;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonExportConfigCommand Class

    internal class RibbonExportConfigCommand : RibbonCommand
    {
        # region RibbonExportConfigCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonConfigExport; }
        }

        # endregion

        # region RibbonExportConfigCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    // The inner try/finally clears the wait cursor before the outer catch runs, so
                    // the error box appears with the normal cursor.
                    ApplicationHelper.SetWaitCursor(true);
                    try
                    {
                        using (var form = new SaveFileDialog
                                              {
                                                  Filter = Resources.AllFiles,
                                                  Title =
                                                      Resources.ExportConfiguration,
                                                  OverwritePrompt = true,
                                                  SupportMultiDottedExtensions = true,
                                                  DefaultExt = "xml"
                                              })
                        {
                            if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                            {
                                // The false argument makes StreamWriter overwrite an existing file
                                // instead of appending to it.
                                using (var writer = new StreamWriter(form.FileName, false))
                                {
                                    AccountManager.Save(writer, IoC.Resolve<AccountManager>().Accounts, false, false);
                                }
                            }
                        }
                    }
                    finally
                    {
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
                catch (Exception error)
                {
                    // When the error wraps another exception, the wrapped one's message is shown.
                    // For example, an exception wrapping an IOException shows the IOException's
                    // text.
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, (error.InnerException ?? error).Message,
                                              Resources.CloudXplorer,
                                              MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        # endregion
    }

    # endregion

    # endregion
}
