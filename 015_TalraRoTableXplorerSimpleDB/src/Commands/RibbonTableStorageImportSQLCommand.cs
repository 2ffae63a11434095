namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    class RibbonTableStorageImportSQLCommand : RibbonTableStorageContextCommand
    {
        /// <summary>
        /// Always enabled; the import manager does its own argument and licence checks.
        /// </summary>
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                state.Context.SetWaitCursor(true);
                try
                {
                    SqlImportManager.PerformImport(GetOwner(state), state.Context.Account, state.Context.TableName);
                }
                finally
                {
                    // The cursor is reset even when the import throws.
                    state.Context.SetWaitCursor(false);
                }
            }
        }
    }
}
