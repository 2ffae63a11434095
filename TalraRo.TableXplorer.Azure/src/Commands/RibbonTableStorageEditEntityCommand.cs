/*
 * Opens the first selected entity in an edit dialog and applies the dialog's outcome to the table
 * view. A null entity in the dialog's model is treated as a deletion: the row is removed from the
 * manager's entity list and cache, and the selection is cleared. Otherwise the edited values are
 * copied into the existing entity, its columns are resized and the rows are redrawn. The wait
 * cursor is set before the dialog opens and is cleared in a finally block.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Azure.Commands
{
    // A command the edits the selected entities.
    internal class RibbonTableStorageEditEntityCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// Returns false for accounts on a secondary endpoint; otherwise it needs at least one
        /// selected entity, so a null or empty selection disables the command.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            if (AccountHelper.IsSecondaryEndpoint(GetAccount(state)))
            {
                return false;
            }
            return state.Entities != null && state.Entities.Length > 0;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Execute checks IsEnabled again because callers such as the keyboard manager call
            // Execute directly without checking first.
            if (IsEnabled(state))
            {
                // Only the first selected entity is edited, even when several rows are selected.
                TableEntity entity = state.Entities.FirstOrDefault();
                if (entity != null)
                {
                    ((TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context).SetWaitCursor(true);
                    try
                    {
                        using (EditEntityForm form = new EditEntityForm(((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).Account, ((TalraRo.TableXplorer.Common.UI.ITableForm)state.Context).TableName, entity))
                        {
                            IWin32Window owner = GetOwner(state);
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                TableEntity newEntity = form.Controller.Model.Entity;
                                if (newEntity == null)
                                {
                                    // Entity deleted.
                                    int index = GetInstance<TableManager>(state.Context).Entities.IndexOf(entity);
                                    // The same index is used for the list and the cache, so the
                                    // two must stay aligned position by position.
                                    GetInstance<TableManager>(state.Context).Entities.RemoveAt(index);
                                    GetInstance<TableManager>(state.Context).RemoveCached(index);
                                    GetInstance<TableManager>(state.Context).ClearSelection();
                                }
                                else
                                {
                                    // Otherwise it has been updated. Make sure the column widths are correct.
                                    entity.Assign(form.Controller.Model.Entity);
                                    // Assign copies the edited values into the existing object, so
                                    // the manager's list keeps the same instance and only this one
                                    // entity is measured for column widths.
                                    GetInstance<TableManager>(state.Context).AdjustColumns(new [] { entity }, true);
                                    GetInstance<TableManager>(state.Context).InvalidateRow(-1);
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
