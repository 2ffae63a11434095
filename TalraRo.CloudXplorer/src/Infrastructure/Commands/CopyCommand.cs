/*
 * Copies the selected cloud items to the clipboard, or the current folder when no item list is
 * given. The storage manager for the first item's account type decides whether copying is allowed.
 * Its Drag call produces the clipboard formats and receives a fresh temp folder, which also
 * becomes the drop target of the deferred, asynchronous data object. The drop effect is forced to
 * Copy, the object is placed on the clipboard, and the ribbon's Paste button is refreshed.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.UI.Ribbon;

namespace TalraRo.CloudXplorer.Infrastructure.Commands
{
    [Export]
    internal class CopyCommand : CommandBase
    {

        #region Overrides

        /// <summary>
        /// With no item list, the parent itself is judged. Otherwise only the first item is
        /// checked, so a mixed selection is judged by its first element, and an empty array
        /// disables the command.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null)
            {
                ICloudItem parent = state.Parent;
                return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).SupportsCopy(parent);
            }
            else
            {
                return state.Items.Length > 0 && IoC.Resolve<IStorageManager>(state.Items[0].StorageAccount.Type).SupportsCopy(state.Items[0]);
            }
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            // Same rule as CanExecute: a null list means the parent is copied, wrapped as a
            // one-element array.
            ICloudItem[] items = state.Items ?? new[] { state.Parent };

            ApplicationHelper.SetWaitCursor(true);

            try
            {
                // Format "N" gives 32 hex digits without dashes, so each copy gets its own
                // uniquely named folder under the temp path.
                string folderName = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));

                var formats = IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).Drag(state.Parent, items, DragDropEffects.Copy, folderName);

                // A null result means the storage manager offered no formats, so the clipboard is
                // left untouched.
                if (formats != null)
                {

                    DataObjectEnvelope dataObject = new DataObjectEnvelope(new DeferredDataObject { IsAsynchronous = true, IsClipboard = true, HDropTarget = folderName });

                    foreach (KeyValuePair<string, object> format in formats)
                    {
                        KeyValuePair<string, object> pair = format;

                        if (pair.Key == "Preferred DropEffect")
                        {
                            // Replaces the value with the Copy flag written as a 4-byte integer
                            // stream, so paste targets read the data as a copy.
                            pair = new KeyValuePair<string, object>(pair.Key, new MemoryStream(System.BitConverter.GetBytes((int)DragDropEffects.Copy)));
                        }

                        dataObject.SetDataEx(pair.Key, pair.Value);
                    }

                    // Place the data object on the clipboard
                    try
                    {
                        // Passing false means the data is not kept on the clipboard once the
                        // application exits.
                        Clipboard.SetDataObject(dataObject, false);

                        IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonPaste);
                    }
                    catch (System.Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Log.Exception(ex);
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        #endregion
    }
}
