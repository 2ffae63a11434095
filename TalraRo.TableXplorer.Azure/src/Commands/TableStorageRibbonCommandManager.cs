namespace TalraRo.TableXplorer.Azure.Commands
{
    using System;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Azure.Infrastructure;
    using DevExpress.XtraBars.Ribbon;
    using TalraRo.TableXplorer.Common.Commands;

    /// <summary>
    /// Ribbon command manager of a table form: every command gets the rows selected in that form's
    /// grid, with the form as context.
    /// </summary>
    internal class TableStorageRibbonCommandManager : RibbonCommandManager
    {
        public TableStorageRibbonCommandManager(RibbonControl ribbon, object context)
            : base(ribbon)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            this.Context = context;
        }

        public object Context { get; private set; }

        private TableStorageCommandState GetCommandState()
        {
            var tableManager = IoC.GetInstance<TableManager>(this.Context);
            return new TableStorageCommandState(tableManager != null ? tableManager.SelectedEntities : new TableEntity[0])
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
