using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    /// <summary>
    /// Opens the entity dialog for a new entity and adds the saved entity to the grid.
    /// </summary>
    internal class RibbonTableStorageAddEntityCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            // The secondary endpoint is read-only.
            return !AccountHelper.IsSecondaryEndpoint(GetAccount(state));
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                ((IWaitCursor)state.Context).SetWaitCursor(true);
                try
                {
                    // A null entity opens the dialog for a new one.
                    using (var form = new EditEntityForm(((ITableForm)state.Context).Account, ((ITableForm)state.Context).TableName, null))
                    {
                        if (form.ShowDialog(GetOwner(state)) == DialogResult.OK && form.Controller.Model.Entity != null)
                        {
                            // Adding to the list also adds the entity's columns to the grid.
                            GetInstance<TableManager>(state.Context).Entities.Add(form.Controller.Model.Entity);
                        }
                    }
                }
                finally
                {
                    ((IWaitCursor)state.Context).SetWaitCursor(false);
                }
            }
        }
    }
}
