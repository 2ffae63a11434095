/*
 * Cuts the selected items to the clipboard. It works like copying, but the storage manager is
 * asked for a Move drag, and any drop-effect formats it returns are forced to Move, so a later
 * paste moves instead of copying. After the clipboard is set, whichever control has focus, the
 * list or the tree, marks its items as cut, and the ribbon's Paste button is refreshed. Errors are
 * logged, not shown.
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
    internal class CutCommand : CommandBase
    {
        #region Overrides

        /// <summary>
        /// A null item list means the current folder is cut. Otherwise only the first item is
        /// checked, and an empty array disables the command.
        /// </summary>
        public override bool CanExecute(CommandState state)
        {
            if (state.Items == null)
            {
                ICloudItem parent = state.Parent;
                return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).SupportsCut(parent);
            }
            else
            {
                return state.Items.Length > 0 && IoC.Resolve<IStorageManager>(state.Items[0].StorageAccount.Type).SupportsCut(state.Items[0]);
            }
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state)) return;

            ICloudItem[] items = state.Items ?? new[] { state.Parent };

            ApplicationHelper.SetWaitCursor(true);

            try
            {
                // A unique temp folder named by a dashless GUID, passed both to Drag and to the
                // data object as its drop target.
                string folderName = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));

                var formats = IoC.Resolve<IStorageManager>(items[0].StorageAccount.Type).Drag(state.Parent, items, System.Windows.Forms.DragDropEffects.Move, folderName);

                DataObjectEnvelope dataObject = new DataObjectEnvelope(new DeferredDataObject { IsAsynchronous = true, IsClipboard = true, HDropTarget = folderName });

                foreach (KeyValuePair<string, object> format in formats)
                {
                    KeyValuePair<string, object> pair = format;

                    // Both the private "#DropEffect" format and the shell's "Preferred DropEffect"
                    // are rewritten, but only when Drag supplied them. PasteCommand reads
                    // "#DropEffect" first.
                    if (pair.Key == "Preferred DropEffect" || pair.Key == "#DropEffect")
                    {
                        pair = new KeyValuePair<string, object>(pair.Key, new MemoryStream(System.BitConverter.GetBytes((int)DragDropEffects.Move)));
                    }

                    dataObject.SetDataEx(pair.Key, pair.Value);
                }

                // Place the data object on the clipboard
                try
                {
                    Clipboard.SetDataObject(dataObject, false);

                    // Focus decides which control records the cut: the list view when it is
                    // focused, otherwise the tree.
                    if (IoC.Resolve<ListManager>().ListView.Focused)
                    {
                        IoC.Resolve<ListManager>().ClipCut();
                    }
                    else
                    {
                        IoC.Resolve<HierarchyManager>().ClipCut();
                    }

                    IoC.Resolve<RibbonManager>().UpdateUI(RibbonCommandKind.cmdButtonPaste);
                }
                catch (System.Exception ex)
                {
                    Log.Exception(ex);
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
