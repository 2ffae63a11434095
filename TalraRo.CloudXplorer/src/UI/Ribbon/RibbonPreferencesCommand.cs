/*
 * Ribbon command that shows the preferences form modally over the owner window and disposes it
 * afterwards. The wait cursor stays on during the call and is cleared in finally. The dialog
 * result is discarded, so nothing is applied in this method after the form closes.
 */
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonPreferencesCommand Class

    internal class RibbonPreferencesCommand : RibbonCommand
    {
        # region RibbonPreferencesCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonPreferences; }
        }

        # endregion

        # region RibbonPreferencesCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (var form = new PreferencesForm())
                {
                    form.ShowDialog(ApplicationHelper.Owner);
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
