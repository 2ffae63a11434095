/*
 * Copies the display URIs of the selected cloud items to the clipboard as text. The selection
 * comes from the tree node when the tree has focus, and otherwise from the list. Each item's URI
 * is taken from the storage manager for its own account type and passed through
 * UriHelper.GetDisplayUri. The same URIs are offered in three formats, so a paste target can take
 * comma-separated text or one URI per line.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Helpers;
using RibbonLib.Controls;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.UI.Ribbon
{
    class RibbonCopyPathCommand : RibbonCommand
    {
        public override RibbonCommandKind Kind
        {
            get
            {
                return RibbonCommandKind.cmdButtonCopyPath;
            }
        }
        
        /// <summary>
        /// Disabled while the list is loading. With the tree focused, account nodes are excluded;
        /// with the list focused, any non-empty selection enables it.
        /// </summary>
        public override bool CanExecute()
        {
            if (IoC.Resolve<ListManager>().IsLoading)
            {
                return false;
            }

            if (IoC.Resolve<HierarchyManager>().TreeView.Focused)
            {
                ICloudItem item = IoC.Resolve<HierarchyManager>().SelectedItem;
                return item != null && !(item is ICloudAccountItem);
            }
            else
            {
                return IoC.Resolve<ListManager>().SelectedItems.Length > 0;
            }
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
                    DataObject data = new DataObject();
                    try
                    {
                        // The storage manager is resolved for each item, so a selection that mixes
                        // account types still gets each URI from its own manager.
                        var uris = cloudItems.Select(x => UriHelper.GetDisplayUri(x.StorageAccount, IoC.Resolve<IStorageManager>(x.StorageAccount.Type).GetUri(x))).ToArray();

                        // For two items a and b, the CSV format gets "a,b" while both text formats
                        // get a and b on separate lines.
                        data.SetText(string.Join(",", uris), TextDataFormat.CommaSeparatedValue);
                        data.SetText(string.Join(Environment.NewLine, uris), TextDataFormat.Text);
                        data.SetText(string.Join(Environment.NewLine, uris), TextDataFormat.UnicodeText);

                        // Passing true keeps the text on the clipboard after the application
                        // exits.
                        Clipboard.SetDataObject(data, true);
                    }
                    catch (Exception)
                    {
                        // ignore clipboard errors
                    }
                }
            }
            finally
            {
                ApplicationHelper.SetWaitCursor(false);
            }
        }
    }
}
