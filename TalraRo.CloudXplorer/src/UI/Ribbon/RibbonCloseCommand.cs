/*
 * Ribbon command that closes the main window by posting the close to the current synchronization
 * context instead of calling it directly. Execute returns at once, and the close runs later on the
 * UI thread.
 */
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonCloseCommand Class

    internal class RibbonCloseCommand : RibbonCommand
    {
        # region RibbonCloseCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonClose; }
        }

        # endregion

        # region RibbonCloseCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            // Post queues the delegate and returns, so Close runs only after Execute and its
            // caller have returned.
            System.Threading.SynchronizationContext.Current.Post(_ =>
                                                                 {
                                                                     // The checks skip the close when no forms remain
                                                                     // open or the main form is already disposed. Either
                                                                     // can happen if the window went away before the
                                                                     // posted delegate ran.
                                                                     if (Application.OpenForms.Count > 0 &&
                                                                         !ApplicationHelper.MainForm.IsDisposed)
                                                                     {
                                                                         ApplicationHelper.MainForm.Close();
                                                                     }
                                                                 }, null);
        }

        # endregion
    }

    # endregion

    # endregion
}
