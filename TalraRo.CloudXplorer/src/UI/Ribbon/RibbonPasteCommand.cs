/*
 * Pastes the clipboard contents into the folder currently shown in the list. CanExecute asks the
 * storage manager for the list's parent item two things: whether it supports paste, and whether
 * the clipboard data yields any copy or move effect. ExecuteAsync picks the effect from the
 * clipboard data and awaits DropAsync on that same manager. Any failure is shown in a message box.
 */
using System;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using System.Windows.Forms;
using RibbonLib.Controls;
using System.Runtime.InteropServices;
using TalraRo.CloudXplorer.Common.DragDrop;
using System.Threading.Tasks;
using TalraRo.CloudXplorer.UI.Properties;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonPasteCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonPaste;
            }
        }
        
        public override bool CanExecute()
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            // The target is the list's parent, the folder being shown, not the selected item.
            ICloudItem parent = IoC.Resolve<ListManager>().Parent;
            if (parent != null)
            {
                if (!IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).SupportsPaste(parent))
                {
                    return false;
                }
                else
                {
                    try
                    {
                        IDataObject data = Clipboard.GetDataObject();
                        // Copy and Move are offered with no modifier keys. Any effect other than
                        // None means the data can be pasted here.
                        return IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).GetDragDropEffects(data, DragDropEffects.Copy | DragDropEffects.Move, parent, DragDropModifier.None) != DragDropEffects.None;
                    }
                    catch (ExternalException)
                    {
                        // clipboard can be in use, forget it, simply ignore the problem
                    }
                }
            }

            return false;
        }

        public async override Task ExecuteAsync()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                ICloudItem parent = IoC.Resolve<ListManager>().Parent;
                try
                {
                    IDataObject data = Clipboard.GetDataObject();
                    if (data != null)
                    {
                        // Effect precedence is "#DropEffect" first, then "Preferred DropEffect",
                        // then Copy. For example, data from the cut command carries Move in both
                        // formats and pastes as a move, while data with neither format set pastes
                        // as a copy.
                        DragDropEffects effect = data.GetDragDropEffect("#DropEffect");

                        if (effect == DragDropEffects.None)
                        {
                            effect = data.GetDragDropEffect("Preferred DropEffect");

                            if (effect == DragDropEffects.None)
                            {
                                effect = DragDropEffects.Copy;
                            }
                        }

                        await IoC.Resolve<IStorageManager>(parent.StorageAccount.Type).DropAsync(
                            ApplicationHelper.HandleRef,
                            data,
                            effect,
                            parent);
                    }
                }
                catch (Exception ex)
                {
                    // Shows the inner exception's message when there is one, so an error wrapped
                    // by the storage layer surfaces its own text.
                    TaskDialogMessageBox.Show(ApplicationHelper.Owner, (ex.InnerException ?? ex).Message, Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
