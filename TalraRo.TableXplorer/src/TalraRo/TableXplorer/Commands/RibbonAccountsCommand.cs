using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Commands;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.UI;

namespace TalraRo.TableXplorer.Commands
{
    /// <summary>
    /// Opens the account list (add, edit, remove, group); OK replaces the configured accounts.
    /// </summary>
    internal class RibbonAccountsCommand : CommandBase
    {
        public override void Execute(object state)
        {
            var accountManager = IoC.Resolve<AccountManager>();
            using (var form = new AccountsForm(accountManager.Accounts))
            {
                if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                {
                    accountManager.Load(form.Model.Accounts, false);
                }
            }
        }
    }
}
