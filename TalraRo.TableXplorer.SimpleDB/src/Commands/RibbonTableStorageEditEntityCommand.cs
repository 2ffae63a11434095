/*
 * Opens an edit dialog for the first selected entity and applies its result to the table view that
 * the command context belongs to. When the dialog returns OK with a null entity, the row is
 * dropped from the table manager's entity list and cache and the selection is cleared. Otherwise
 * the edited values are copied into the existing entity object, so the list keeps the same
 * instance, and the columns are adjusted for it. The wait cursor is switched on before the form is
 * built and switched off in a finally block, also when the dialog throws.
 */
using System.Linq;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageEditEntityCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return state.Entities != null && state.Entities.Length > 0;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                // Only the first entity is edited, even when several are selected; IsEnabled
                // guarantees the array is non-empty.
                var clickedEntity = state.Entities.FirstOrDefault();
                if (clickedEntity != null)
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                    try
                    {
                        // The context must implement both IWaitCursor and ITableForm, otherwise
                        // these casts throw InvalidCastException.
                        using (var form = new UI.EditEntityForm(((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account,
                                                                ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName,
                                                                clickedEntity))
                        {
                            var owner = GetOwner(state);

                            if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                            {
                                var newEntity = form.Controller.Model.Entity;

                                var tableManager = GetInstance<Infrastructure.TableManager>(state.Context);

                                if (newEntity == null)
                                {
                                    // delete marker
                                    int index = tableManager.Entities.IndexOf(clickedEntity);
                                    tableManager.Entities.RemoveAt(index);
                                    // The cache is removed at the same position as the list, so
                                    // both stay aligned by index.
                                    tableManager.RemoveCached(index);
                                    tableManager.ClearSelection();
                                }
                                else
                                {
                                    // replace values
                                    clickedEntity.Assign(form.Controller.Model.Entity);
                                    tableManager.AdjustColumns(new[] {clickedEntity}, true);
                                    tableManager.InvalidateRow(-1);
                                }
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
    }
}
