/*
 * Copies the display URIs of the selected items to the clipboard. Each item's URI comes from the
 * IStorageManager resolved for that item's account type, and UriHelper turns it into its display
 * form. The list is stored three times: comma-joined as CSV, and newline-joined as plain and
 * Unicode text, so a paste target can take whichever format it reads. Any failure while building
 * the paths or setting the clipboard is ignored, and the wait cursor is reset in finally.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Plugins;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    [Extension()]
    internal class CopyPathCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return state.Items != null && state.Items.Length > 0;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);
                try
                {
                    var items = state.Items;
                    var dataObject = new DataObject();
                    try
                    {
                        // A manager is resolved for each item by its own account type; an
                        // exception for any one item abandons the whole copy, so the clipboard is
                        // left unchanged.
                        var paths = items.Select(x => UriHelper.GetDisplayUri(x.StorageAccount, IoC.Resolve<IStorageManager>(x.StorageAccount.Type).GetUri(x))).ToArray();
                        dataObject.SetText(string.Join(",", paths), TextDataFormat.CommaSeparatedValue);
                        dataObject.SetText(string.Join(Environment.NewLine, paths), TextDataFormat.Text);
                        dataObject.SetText(string.Join(Environment.NewLine, paths), TextDataFormat.UnicodeText);
                        // Passing true keeps the data on the clipboard after the application
                        // exits.
                        Clipboard.SetDataObject(dataObject, true);
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
                finally
                {
                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }
    }
}
