/*
 * Ribbon command handlers for a table view: each gets a TableStorageCommandState, checks
 * IsEnabled, then acts on the object in Context. The import command runs a file import against the
 * form's account and table under a wait cursor. The abort command stops a table load that is in
 * progress.
 */
using System.Windows.Forms;
using BContext = System.Windows.Forms.Control;

using BContainer = System.ComponentModel.Container;
using BGrid = DevExpress.XtraGrid.GridControl;
using BView = DevExpress.XtraGrid.Views.Grid.GridView;
using DevExpress.XtraGrid.Views.Grid;

/*
 * RIBBON COMMANDS
 */

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    /// <summary>
    /// Carries what a command needs: Context is the object the commands cast or resolve, and
    /// Entities can be set only through the constructor.
    /// </summary>
    class TableStorageCommandState
    {
        public TableStorageCommandState() { }

        public TableStorageCommandState(Infrastructure.TableEntity[] entities) {
            Entities = entities;
        }

        public object Context { get; set; }

        public Infrastructure.TableEntity[] Entities { get; private set; }
    }    
}

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageImportCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state) {
            return true;
        }

        public override void Execute(TableStorageCommandState state) {
            if (IsEnabled(state)) {
                // Context must be both an IWaitCursor and an ITableForm, or these casts throw
                // InvalidCastException; the cursor is reset in finally even when the import fails.
                var waitCursor = (TalraRo.TableXplorer.Common.UI.IWaitCursor)state.Context;
                waitCursor.SetWaitCursor(true);
                try {
                    var form = (TalraRo.TableXplorer.Common.UI.ITableForm)state.Context;
                    FileImportManager.PerformImport(GetOwner(state), form.Account, form.TableName);
                }
                finally {
                    waitCursor.SetWaitCursor(false);
                }
            }
        }
    }
}

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageAbortQueryCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state) {
            // The command is enabled only while the TableManager resolved from Context is still
            // loading.
            return GetInstance<Infrastructure.TableManager>(state.Context).IsLoading;
        }

        public override void Execute(TableStorageCommandState state) {
            if (IsEnabled(state)) {
                GetInstance<Infrastructure.TableManager>(state.Context).Abort();
            }
        }
    }
}
