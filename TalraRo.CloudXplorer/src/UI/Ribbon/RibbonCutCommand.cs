/*
 * Puts the selected cloud items on the clipboard as a move and marks them as cut in the view.
 * Items are gathered from the focused tree node, or else from the list selection. The first item's
 * storage manager builds drag data with a Move effect and a new temp path. The pairs are then
 * copied into a DataObjectEnvelope around an asynchronous clipboard DeferredDataObject. After the
 * clipboard is set, the focused view is told to show the cut state, and the Paste button state is
 * refreshed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using System.Collections;
using TalraRo.CloudXplorer.Common.DragDrop;
using System.IO;
using RibbonLib.Controls;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonCutCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonCut;
            }
        }
        
        /// <summary>
        /// Enabled when SupportsCut holds for the tree's selected node. If the tree lacks focus or
        /// has no selection, the first item of the list selection is tested instead.
        /// </summary>
        public override bool CanExecute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCut(item);
                }
            }

            ICloudItem[] items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                ICloudItem item = items[0];
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCut(item);
            }

            return false;
        }

        public override void Execute()
        {
            ApplicationHelper.SetWaitCursor(true);
            try
            {
                ICloudItem[] cloudItems = null;

                if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
                {
                    ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                    if (item != null)
                    {
                        cloudItems = new ICloudItem[] { item };
                    }
                }
                else
                {
                    cloudItems = IoC.Resolve<ListManager>().SelectedItems;
                }

                if (cloudItems != null && cloudItems.Length > 0)
                {
                    // Shared by Drag and HDropTarget, so both refer to one temp location. The GUID
                    // in format "N" gives every cut a new folder name.
                    string hdropTarget = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

                    IEnumerable<KeyValuePair<string, object>> enumerable = IoC.Resolve<IStorageManager>(cloudItems[0].StorageAccount.Type).Drag(
                        null,
                        cloudItems,
                        DragDropEffects.Move,
                        hdropTarget);

                    DataObjectEnvelope data = new DataObjectEnvelope(
                        new DeferredDataObject
                        {
                            IsAsynchronous = true,
                            IsClipboard = true,
                            HDropTarget = hdropTarget
                        }
                    );

                    // copy items in enumerable to DataObjectEnvelope

                    foreach (KeyValuePair<string, object> pair in enumerable)
                    {
                        KeyValuePair<string, object> pair2 = pair;
                        // Both drop-effect formats are forced to Move, stored as the bytes of the
                        // int value in a MemoryStream. Paste reads "#DropEffect" first, so without
                        // rewriting it here a pasted cut would use whatever effect the storage
                        // manager supplied.
                        if (pair2.Key ==  "Preferred DropEffect" || pair2.Key == "#DropEffect")
                        {
                            pair2 = new KeyValuePair<string,object>(
                                pair2.Key, 
                                new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Move)));
                        }

                        data.SetDataEx(pair2.Key, pair2.Value);
                    }

                    try
                    {
                        Clipboard.SetDataObject(data, false);

                        // The cut marking goes to the list when it has focus, and otherwise to the
                        // tree, including when neither view has focus.
                        if (IoC.Resolve<ListManager>().ListView.Focused)
                        {
                            IoC.Resolve<ListManager>().ClipCut();
                        }
                        else
                        {
                            IoC.Resolve<HierarchyManager>().ClipCut();
                        }

                        // update paste command state
                        IoC.Resolve<RibbonManager>().UpdateUI(
                            RibbonCommandKind.cmdButtonPaste);
                    }
                    catch (Exception)
                    {
                        // ignore clipboard errors
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
