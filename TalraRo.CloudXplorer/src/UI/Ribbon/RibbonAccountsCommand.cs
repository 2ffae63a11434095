/*
 * Ribbon command that opens the accounts dialog on the account list held by the resolved
 * AccountManager. Only when the user confirms with OK is the edited list loaded back into that
 * manager; Cancel leaves the current accounts untouched.
 */
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Infrastructure;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    # region Class Declarations

    # region RibbonAccountsCommand Class

    internal class RibbonAccountsCommand : RibbonCommand
    {
        # region RibbonAccountsCommand Constructor

        public override RibbonCommandKind Kind
        {
            get { return RibbonCommandKind.cmdButtonAccounts; }
        }

        # endregion

        # region RibbonAccountsCommand Methods

        public override bool CanExecute()
        {
            return true;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                using (var form = new AccountsForm(IoC.Resolve<AccountManager>().Accounts))
                {
                    if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // The edited list comes from the form's controller model, not from the
                        // list passed to the constructor. It is loaded with false as the second
                        // argument, where the import command passes true.
                        var accounts = form.Controller.Model.Accounts;
                        IoC.Resolve<AccountManager>().Load(accounts, false);
                    }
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
