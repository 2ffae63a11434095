/*
 * Pastes clipboard content into the current folder through its storage manager. CanExecute
 * requires the target to support pasting and the storage manager to accept the clipboard data as a
 * Move or Copy. Any clipboard error is logged and disables the command. ExecuteAsync picks the
 * recorded drop effect, passes the data object to DropAsync, and shows an error dialog if it
 * fails.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.DragDrop;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class PasteCommand : CommandBase
    {
        #region Overrides

        public override bool CanExecute(CommandState state)
        {
            if (state.Parent != null)
            {
                ICloudItem parent = state.Parent;

                if (parent != null && IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).SupportsPaste(parent))
                {
                    try
                    {
                        IDataObject dataObject = Clipboard.GetDataObject();

                        if (dataObject != null)
                        {
                            // Asks which of Move or Copy the target would accept for this data. A
                            // result of None means nothing on the clipboard can be pasted here.
                            return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).GetDragDropEffects(dataObject, DragDropEffects.Move | DragDropEffects.Copy, parent) != DragDropEffects.None;
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }
            }

            return false;
        }

        public override async Task ExecuteAsync(CommandState state)
        {
            if (!CanExecute(state)) return;

            ApplicationHelper.SetWaitCursor(true);

            try
            {
                // The drop target comes from the list manager's parent, not from the state.Parent
                // that CanExecute checked.
                ICloudItem cloudItem = IoC.Resolve<ListManager>().Parent;
                if (cloudItem != null)
                {
                    try
                    {
                        IDataObject dataObject = Clipboard.GetDataObject();

                        if (dataObject != null)
                        {
                            // Drop effects are tried in order: "#DropEffect", then "Preferred
                            // DropEffect", then Copy. For example, after CutCommand rewrites
                            // "#DropEffect" to Move, the paste moves. Data where both lookups give
                            // None falls back to Copy.
                            DragDropEffects dropEffect = DragDropHelper.GetDragDropEffect(dataObject, "#DropEffect");
                            if (dropEffect == DragDropEffects.None)
                            {
                                dropEffect = DragDropHelper.GetDragDropEffect(dataObject, "Preferred DropEffect");
                                if (dropEffect == DragDropEffects.None)
                                {
                                    dropEffect = DragDropEffects.Copy;
                                }
                            }

                            await IoC.Resolve<IStorageManager>(cloudItem.StorageAccount.Type).DropAsync(ApplicationHelper.HandleRef, dataObject, dropEffect, cloudItem);
                        }
                    }
                    catch (System.Exception ex)
                    {
                        Log.Exception(ex);

                        // Shows the inner exception's message when there is one, otherwise the
                        // exception's own message.
                        TaskDialogMessageBox.Show(ApplicationHelper.Owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        #endregion
    }
}
