/*
 * Copies the URIs of the selected storage items to the clipboard. Each URI is built by the storage
 * manager for the item's account type and then converted to display form. The list is stored as
 * comma-separated values and as plain and Unicode text, one URI per line.
 */
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class CopyPathCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Any non-empty selection qualifies, including items from different accounts or
            // account types.
            return state.Items != null && state.Items.Length > 0;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                ApplicationHelper.SetWaitCursor(true);

                try
                {
                    ICloudItem[] items = state.Items;
                    DataObject data = new DataObject();
                    // A failure while building the URIs or while using the clipboard is swallowed,
                    // leaving the clipboard unchanged; the wait cursor is still reset.
                    try
                    {
                        // For items with display URIs "u1" and "u2", the CSV format holds "u1,u2"
                        // and both text formats hold u1 and u2 on separate lines.
                        string[] text = items.Select(x => UriHelper.GetDisplayUri(x.StorageAccount, IoC.Resolve<IStorageManager>(x.StorageAccount.Type).GetUri(x))).ToArray();
                        data.SetText(string.Join(",", text), TextDataFormat.CommaSeparatedValue);
                        data.SetText(string.Join(Environment.NewLine, text), TextDataFormat.Text);
                        data.SetText(string.Join(Environment.NewLine, text), TextDataFormat.UnicodeText);
                        // Passing true asks Windows Forms to keep the data on the clipboard after
                        // the application exits.
                        Clipboard.SetDataObject(data, true); ;
                    }
                    catch (Exception)
                    {
                        // ignored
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
