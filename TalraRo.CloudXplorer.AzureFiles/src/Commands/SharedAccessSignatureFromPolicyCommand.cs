/*
 * Builds shared access signature URLs for the selected file items from a stored access policy held
 * in the command's Tag, then puts them on the clipboard. Each item's URI is escaped and turned
 * into a file reference signed with the account name and key. That reference gets a signature
 * naming the stored policy, and the display URI plus the signature forms one entry. Entries are
 * joined with commas for the CSV format and with newlines for the two text formats.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureFiles.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.File;

namespace TalraRo.CloudXplorer.AzureFiles.Commands
{
    internal class SharedAccessSignatureFromPolicyCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            return true;
        }

        public override void Execute(CommandState state)
        {
            if (!CanExecute(state))
                return;

            // A null Tag ends the command without doing anything.
            var sharePolicy = (SharedAccessPolicy)Tag;

            if (sharePolicy == null)
                return;

            if (state.Items == null || (state.Items.Length == 0))
                return;

            ApplicationHelper.SetWaitCursor(true);
            try
            {
                var dataObject = new DataObject();

                var guids = state.Items.Select(x =>
                {
                    const int HoursDefaultExpiryTime = 1;

                    var uri = IoC.Resolve<IStorageManager>(x.StorageAccount.Type).GetUri(x);

                    var policy = new SharedAccessFilePolicy();

                    // The ad-hoc policy only fills gaps in the stored one. With no stored expiry
                    // it expires one hour after now in UTC, and with no stored permissions it
                    // grants read.
                    if (sharePolicy.ExpiryTime == null)
                    {
                        policy.SharedAccessExpiryTime = DateTime.UtcNow.AddHours(HoursDefaultExpiryTime);
                    }

                    if (sharePolicy.Permissions == SharedAccessPermissions.None)
                    {
                        policy.Permissions = SharedAccessFilePermissions.Read;
                    }

	                // The account name and key come from the FileItem's share account.
	                var accountInfo = ((FileItem) x).File.Share.Account.AccountInfo;
					var credentials = new StorageCredentials(accountInfo.AccountName, accountInfo.AccountKey);
					var escapedAddress = UriHelper.EscapeSpecialChars(Uri.EscapeUriString(uri));
	                var file = new CloudFile(new Uri(escapedAddress), credentials);
                    var accessSignature = file.GetSharedAccessSignature(policy, sharePolicy.Id);

					return UriHelper.GetDisplayUri(x.StorageAccount, uri) + accessSignature;
                }).ToArray();

                dataObject.SetText(string.Join(",", guids),
                    TextDataFormat.CommaSeparatedValue);
                dataObject.SetText(string.Join(Environment.NewLine, guids),
                    TextDataFormat.Text);
                dataObject.SetText(string.Join(Environment.NewLine, guids),
                    TextDataFormat.UnicodeText);

                // Passing true keeps the clipboard data available after the application exits.
                Clipboard.SetDataObject(dataObject, true);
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
