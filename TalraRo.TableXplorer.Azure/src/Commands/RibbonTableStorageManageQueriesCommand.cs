/*
 * Loads the queries stored under a fixed key, lets the user edit them in a dialog, and saves the
 * edited list only when the dialog returns OK. A wait cursor is set on the command context and
 * cleared in the finally block, including on cancel.
 */
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.UI;
using System.Threading.Tasks;

namespace TalraRo.TableXplorer.Azure.Commands
{
    class RibbonTableStorageManageQueriesCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// Key passed to the query manager for both loading and saving, so both calls reach the
        /// same stored list.
        /// </summary>
        public const string QueryCookie = "2A806E82-92B8-4A33-B0BD-1B8AF3A9FA4C";

        public override bool IsEnabled(TableStorageCommandState state)
        {
            // Always enabled.
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state) == false)
            {
                return;
            }

            ((IWaitCursor)state.Context).SetWaitCursor(true);

            try
            {
                IList<Common.Infrastructure.Query> queries = IoC.Resolve<IQueryManager>().Get(QueryCookie);

                using (var form = new ManageQueriesForm(queries))
                {
                    if (form.ShowDialog(ApplicationHelper.Owner) != DialogResult.OK)
                    {
                        return;
                    }

                    // Copies the list before the form is disposed, so the background save has its
                    // own list.
                    queries = new List<Common.Infrastructure.Query>(form.Controller.Model.Queries);

                    var queryManager = IoC.Resolve<IQueryManager>();
                    // Runs the save on the thread pool without waiting, so the wait cursor is
                    // cleared before saving finishes.
                    Task.Factory.StartNew(
                        () =>
                        {
                            queryManager.Save(QueryCookie, queries);
                        },
                        CancellationToken.None,
                        TaskCreationOptions.None,
                        TaskScheduler.Default);
                }
            }
            finally
            {
                ((IWaitCursor)state.Context).SetWaitCursor(false);
            }
        }
    }
}
