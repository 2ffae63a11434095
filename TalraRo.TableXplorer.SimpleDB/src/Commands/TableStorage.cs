/*
 * Ribbon commands that act on the table window held in the command state's Context, resolving its
 * TableManager through GetInstance on each call. The read-only toggle mirrors and flips
 * TableManager.IsReadOnly. The two fetch commands are enabled only while no load is running and a
 * continuation token remains, and they differ only in the fetch action they pass to QueryData. The
 * truncate command needs a Context that is also an IWaitCursor and an ITableForm.
 */
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.SimpleDB.Commands
{
    internal class RibbonTableStorageToggleReadonlyCommand : RibbonTableStorageContextCommand
    {
        public override bool IsChecked(TableStorageCommandState state)
        {
            return GetInstance<TableManager>(state.Context).IsReadOnly;
        }

        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            // IsChecked reads the same flag, so the ribbon's checked state follows each flip.
            GetInstance<TableManager>(state.Context).IsReadOnly = !GetInstance<TableManager>(state.Context).IsReadOnly;
        }
    }

    internal class RibbonTableStorageFetchAllCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            var cli = GetInstance<TableManager>(state.Context);

            // A null or empty NextToken means the last page has been read, so there is nothing
            // left to fetch.
            return !cli.IsLoading && !string.IsNullOrEmpty(cli.NextToken);
        }

        public override void Execute(TableStorageCommandState state)
        {
            // Execute repeats the enable test, so a call while loading or after the last page does
            // nothing.
            if (IsEnabled(state))
            {
                GetInstance<TableManager>(state.Context).QueryData(FetchActionType.FetchAll);
            }
        }
    }

    internal class RibbonTableStorageFetchMoreCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            var cli = GetInstance<TableManager>(state.Context);

            return !cli.IsLoading && !string.IsNullOrEmpty(cli.NextToken);
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                GetInstance<TableManager>(state.Context).QueryData(FetchActionType.Append);
            }
        }
    }

    internal class RibbonTableStorageTruncateDataCommand : RibbonTableStorageContextCommand
    {
        public override bool IsEnabled(TableStorageCommandState state)
        {
            return true;
        }

        public override void Execute(TableStorageCommandState state)
        {
            if (IsEnabled(state))
            {
                var cursor = (IWaitCursor)state.Context;

                cursor.SetWaitCursor(true);

                try
                {
                    TruncateManager.TruncateData(GetOwner(state), ((ITableForm)state.Context).Account, ((ITableForm)state.Context).TableName);
                }
                finally
                {
                    // Reset in finally so the wait cursor is cleared even when truncation throws.
                    cursor.SetWaitCursor(false);
                }
            }
        }
    }
}
