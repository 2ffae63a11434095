/*
 * Ribbon command manager that ignores the state handed in by the base class and builds a fresh
 * TableStorageCommandState for every visible, checked, enabled and execute call. Each state
 * carries the entities currently selected in the TableManager that the IoC container resolves for
 * the stored context, along with the context itself. Commands therefore always see the selection
 * as it is at the moment of the call.
 */
namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    using System;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.SimpleDB.Infrastructure;
    using DevExpress.XtraBars.Ribbon;
    using TalraRo.TableXplorer.Common.Commands;

    internal class TableStorageRibbonCommandManager : RibbonCommandManager
    {
        public TableStorageRibbonCommandManager(RibbonControl ribbon, object context)
            : base(ribbon)
        {
            // A null context is rejected here because every state built later resolves its
            // TableManager from it and exposes it to commands.
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.Context = context;
        }

        public object Context { get; private set; }

        private TableStorageCommandState GetCommandState()
        {
            return new TableStorageCommandState(IoC.GetInstance<TableManager>(this.Context).SelectedEntities)
                   {
                       Context = this.Context
                   };
        }

        protected override bool IsCommandVisible(CommandBase command, object state)
        {
            return base.IsCommandVisible(command, this.GetCommandState());
        }

        protected override bool IsCommandChecked(CommandBase command, object state)
        {
            return base.IsCommandChecked(command, this.GetCommandState());
        }

        protected override bool IsCommandEnabled(CommandBase command, object state)
        {
            return base.IsCommandEnabled(command, this.GetCommandState());
        }

        protected override void ExecuteCommand(CommandBase command, object state)
        {
            base.ExecuteCommand(command, this.GetCommandState());
        }
    }
}
