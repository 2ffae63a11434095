/*
 * Shows the storage-specific properties for the selection, or for the parent when nothing is
 * selected. The storage manager for the first item's account type decides whether properties can
 * be shown and displays them for the whole array.
 */
using System.ComponentModel.Composition;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class PropertiesCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // A null or empty item array falls back to a one-element array holding the parent. A
            // null parent then makes the check below return false.
            ICloudItem[] items = state.Items == null || state.Items.Length == 0 ? new[] { state.Parent } : state.Items;
            if (items[0] == null)
            {
                return false;
            }
            // Only the first item's account type and the first item itself are consulted, even for
            // a multi-selection.
            return IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).CanShowProperties(items[0]);
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    // The array is rebuilt here because CanExecute does not return it.
                    ICloudItem[] items = state.Items == null || state.Items.Length == 0 ? new[] { state.Parent } : state.Items;
                    IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).ShowProperties(ApplicationHelper.HandleRef, items);
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
