/*
 * Ribbon command that loads the saved queries stored under a fixed key, lets the user edit them in
 * a modal dialog and, on OK, saves the edited list on a background task. A wait cursor is shown
 * for the whole run and is cleared in the finally block even if loading or the dialog throws.
 */
namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;

    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Infrastructure;
    using TalraRo.TableXplorer.Common.UI;

    internal class RibbonTableStorageManageQueriesCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// The same key is passed to both Get and Save, so the list that is loaded is the one that
        /// gets overwritten.
        /// </summary>
        public const string QueryCookie = "2986F6BC-4F88-4ED6-A215-4B9E12569754";

        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (!IsEnabled(state))
            {
                return;
            }

            ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);

            try
            {
                var queries = IoC.Resolve<IQueryManager>().Get(RibbonTableStorageManageQueriesCommand.QueryCookie);

                using (var form = new ManageQueriesForm(queries))
                {
                    if (form.ShowDialog(ApplicationHelper.Owner) == DialogResult.OK)
                    {
                        // Copies the dialog's edited queries into a new list, so the background
                        // task holds its own list rather than the model's collection.
                        queries = new List<Query>(form.Controller.Model.Queries);
                        var queryMgr = IoC.Resolve<IQueryManager>();
                        // The save runs on the default scheduler and is not awaited, so Execute
                        // returns and the wait cursor clears before saving finishes.
                        var task = Task.Factory.StartNew(() =>
                        {
                            queryMgr.Save(RibbonTableStorageManageQueriesCommand.QueryCookie, queries);
                        }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                    }
                }
            }
            finally
            {
                ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(false);
            }
        }
    }
}
