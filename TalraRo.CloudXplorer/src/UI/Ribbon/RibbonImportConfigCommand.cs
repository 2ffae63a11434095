/*
 * Ribbon command that reads accounts from a file the user picks and loads them into the resolved
 * AccountManager. It runs only when LicenseHelper reports a valid license; without one, Execute
 * does nothing. The open dialog accepts only an existing file on an existing path. Parsing goes
 * through the static AccountManager.Load on a StreamReader, and the result is handed to the
 * instance Load with true as its second argument, where the accounts dialog passes false. Any
 * exception from the dialog, the file or the parse is reported in an error message box.
 */
using System;
using System.IO;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.UI.Properties;
using TalraRo.Licensing.Helpers;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonImportConfigCommand Class

    internal class RibbonImportConfigCommand : RibbonCommand
    {
        # region RibbonImportConfigCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonConfigImport; }
        }

        # endregion

        # region RibbonImportConfigCommand Methods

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
                    // The inner try/finally clears the wait cursor before the outer catch shows
                    // its message box, so the error appears with the normal cursor.
                    ApplicationHelper.SetWaitCursor(true);
                    try
                    {
                        using (var form = new OpenFileDialog
                                              {
                                                  Filter = Resources.AllFiles,
                                                  Title =
                                                      Resources.ImportConfiguration,
                                                  CheckFileExists = true,
                                                  CheckPathExists = true,
                                                  DefaultExt = "xml"
                                              })
                        {
                            if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                            {
                                using (var reader = new StreamReader(form.FileName))
                                {
                                    var accounts = AccountManager.Load(reader, false, false);
                                    // An empty result, such as a file with no accounts, skips the
                                    // instance Load, so the current account list stays as it is.
                                    if (accounts.Count > 0)
                                    {
                                        IoC.Resolve<AccountManager>().Load(accounts, true);
                                    }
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
                    // The inner exception's message is shown when one exists, so the user sees the
                    // wrapped cause rather than the wrapper's text.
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
