/*
 * Puts the selected cloud items on the clipboard as a copy. The items come from the tree's
 * selected node when the tree has focus, and otherwise from the list selection. The storage
 * manager for the first item's account type builds drag data for all of them through Drag, using a
 * Copy effect and a new temp folder path. The resulting pairs are moved into a DataObjectEnvelope
 * that wraps an asynchronous clipboard DeferredDataObject. That envelope goes onto the clipboard,
 * and the Paste button is asked to refresh its state.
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
    class RibbonCopyCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonCopy;
            }
        }
        
        /// <summary>
        /// Enabled when the storage manager for the selected item's account type reports
        /// SupportsCopy. If the tree has focus but has no selected node, the check falls through to
        /// the list selection. With a list selection only the first item is tested, so a mixed
        /// selection is judged by that one item.
        /// </summary>
        public override bool CanExecute()
        {
            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                if (item != null)
                {
                    return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCopy(item);
                }
            }

            ICloudItem[] items = IoC.Resolve<ListManager>().SelectedItems;
            if (items.Length > 0)
            {
                ICloudItem item = items[0];
                return IoC.Resolve<IStorageManager>(item.StorageAccount.Type).SupportsCopy(item);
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
                    // A new folder path under the temp directory, unique for each call through a
                    // 32-hex-digit GUID with no hyphens (format "N"). The same string is given to
                    // Drag and to the DeferredDataObject as HDropTarget, so both refer to one
                    // location.
                    string hdropTarget = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

                    // Only the first item's account type picks the storage manager, and every
                    // selected item is handed to that one manager.
                    IEnumerable<KeyValuePair<string, object>> enumerable = IoC.Resolve<IStorageManager>(cloudItems[0].StorageAccount.Type).Drag(
                        null,
                        cloudItems,
                        DragDropEffects.Copy,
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
                        // Only "Preferred DropEffect" is replaced, and it is set to Copy;
                        // "#DropEffect" keeps the value the storage manager supplied, and paste
                        // reads it first.
                        if (pair2.Key ==  "Preferred DropEffect")
                        {
                            pair2 = new KeyValuePair<string,object>(
                                pair2.Key, 
                                new MemoryStream(BitConverter.GetBytes((int)DragDropEffects.Copy)));
                        }

                        data.SetDataEx(pair2.Key, pair2.Value);
                    }

                    try
                    {
                        // Passing false means the data object is not kept on the clipboard after
                        // the application exits.
                        Clipboard.SetDataObject(data, false);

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
