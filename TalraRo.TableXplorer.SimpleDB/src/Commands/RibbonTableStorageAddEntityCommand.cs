/*
 * Adds a new entity to the current table by opening an EditEntityForm for the context's account
 * and table name. If the user confirms with OK, the form's resulting entity is appended to the
 * TableManager's Entities collection. The wait cursor stays on while this runs.
 */
using System.Windows.Forms;

using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.UI;

namespace TalraRo.TableXplorer.SimpleDB.Commands {

  internal class RibbonTableStorageAddEntityCommand : RibbonTableStorageContextCommand {

    /// <summary>
    /// This always returns true, so the guard in Execute never skips the work.
    /// </summary>
    public override bool IsEnabled(TableStorageCommandState state) {
      return true;
    }

    public override void Execute(TableStorageCommandState state) {
      if (this.IsEnabled(state)) {
        ((TalraRo.TableXplorer.Common.UI.IWaitCursor) state.Context).SetWaitCursor(true);
        // The context must implement both IWaitCursor and ITableForm. The finally block turns the
        // wait cursor off even if the form throws or the dialog is cancelled.
        try {
          using (var form = new EditEntityForm(((TalraRo.TableXplorer.Common.UI.ITableForm) state.Context).Account,
                                               ((TalraRo.TableXplorer.Common.UI.ITableForm) state.Context).TableName,
                                               null)) {

            var owner = this.GetOwner(state);
            // A cancelled dialog leaves the entity collection unchanged.
            if (form.ShowDialog(owner) == DialogResult.OK) {
              this.GetInstance<TableManager>(state.Context).Entities.Add(form.Controller.Model.Entity);
            }
          }
        } finally {
          ((TalraRo.TableXplorer.Common.UI.IWaitCursor) state.Context).SetWaitCursor(false);
        }
      }
    }
  }
}
