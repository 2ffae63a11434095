/*
 * Deletes the selected items, or the current folder when no item list is given, through the
 * storage manager of the first item's account type. A user preference can turn deletion off, in
 * which case a warning dialog is shown and nothing is deleted.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.UI;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class DeleteCommand : CommandBase
    {
        #region Overrides

        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null) // Parent needs to be deleted?
            {
                ICloudItem parent = state.Parent;
                return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).CanDelete(parent);
            }
            else // One or more items needs to be deleted
            {
                // Only the first item's deletability is checked, and an empty array disables the
                // command.
                return state.Items.Length > 0 && IoC.Resolve<IStorageManager>(state.Items[0].StorageAccount.Type).CanDelete(state.Items[0]);
            }
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ICloudItem[] items = state.Items ?? new[] { state.Parent };

            IPreferences preferencesInfo = IoC.Resolve<IPreferenceManager>().Preferences;

            // This is checked after CanExecute, so the command stays enabled and the user sees why
            // nothing happens.
            if (preferencesInfo.DisableObjectDelete)
            {
                TaskDialogMessageBox.Show(ApplicationHelper.Owner, Resources.ObjectDeletionDisabled, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            bool showHiddenItems = IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems;

            // The third argument is false when Shift is held at the moment the command runs, and
            // true otherwise.
            IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).DeleteAsync(ApplicationHelper.HandleRef, items, !Control.ModifierKeys.HasFlag(Keys.Shift), showHiddenItems);
        }

        #endregion
    }
}
