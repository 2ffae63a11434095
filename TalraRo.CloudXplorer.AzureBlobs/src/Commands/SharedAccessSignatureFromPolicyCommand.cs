/*
 * Copies shared access signature URLs for the selected blobs to the clipboard, each one signed
 * against a stored access policy. The policy comes from the command's Tag. Each signature is made
 * locally with the account name and key, and the matching policy id is appended to the item's
 * display URI. The list is put on the clipboard in the same three text formats as a plain path
 * copy.
 */
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Helpers;
using TalraRo.CloudXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage.Auth;
using Microsoft.WindowsAzure.Storage.Blob;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AzureBlobs.Commands
{
    internal class SharedAccessSignatureFromPolicyCommand : CommandBase
    {
        public override bool CanExecute(CommandState state)
        {
            // Always true; the real gate is the check on the Tag policy and the selection inside
            // Execute.
            return true;
        }

        public override void Execute(CommandState state)
        {
            if (CanExecute(state))
            {
                // Tag must hold a SharedAccessPolicy or be null; with null or an empty selection
                // the command does nothing.
                SharedAccessPolicy containerPolicy = (SharedAccessPolicy)Tag;
                if (containerPolicy != null && state.Items != null && state.Items.Length > 0)
                {
                    ApplicationHelper.SetWaitCursor(true);

                    try
                    {
                        DataObject data = new DataObject();
                        // Select is lazy; the ToArray below forces it inside the try, so any
                        // failure on any item is swallowed and nothing is copied.
                        string[] text = state.Items.Select(x =>
                        {
                            string uri = IoC.Resolve<IStorageManager>(x.StorageAccount.Type).GetUri(x);

                            // build the policy
                            SharedAccessBlobPolicy policy = new SharedAccessBlobPolicy();
                            // The ad-hoc policy only sets expiry and permissions that the stored
                            // policy lacks. This is because the Blob service rejects a signature
                            // that repeats a field already set in the stored access policy it
                            // references.
                            if (!containerPolicy.ExpiryTime.HasValue)
                            {
                                // one hour on default
                                policy.SharedAccessExpiryTime = DateTime.UtcNow.AddHours(1.0);
                            }
                            // A stored policy with no permissions would yield a useless signature,
                            // so read access is added to the ad-hoc part.
                            if (containerPolicy.Permissions == SharedAccessPermissions.None)
                            {
                                policy.Permissions = SharedAccessBlobPermissions.Read;
                            }

                            // Every item is cast to BlobItem, so selecting a container or any
                            // other item type throws here and the whole copy is abandoned.
                            var account = ((BlobItem)x).Blob.Container.Account.AccountInfo;
                            StorageCredentials credentials = new StorageCredentials(account.AccountName, account.AccountKey);
                            // The URI is escaped before it is parsed, so blob names with spaces or
                            // reserved characters still form a valid Uri.
                            Uri blobUri = new Uri(UriHelper.EscapeSpecialChars(Uri.EscapeUriString(uri)));
                            // CloudBlockBlob is used only to compute the signature from the
                            // credentials, the policy and the stored policy id; the resulting
                            // query string is appended to the display URI.
                            return UriHelper.GetDisplayUri(x.StorageAccount, uri) + new CloudBlockBlob(blobUri, credentials).GetSharedAccessSignature(policy, containerPolicy.Id);
                        }).ToArray();
                        data.SetText(string.Join(",", text), TextDataFormat.CommaSeparatedValue);
                        data.SetText(string.Join(Environment.NewLine, text), TextDataFormat.Text);
                        data.SetText(string.Join(Environment.NewLine, text), TextDataFormat.UnicodeText);
                        Clipboard.SetDataObject(data, true); ;
                    }
                    catch (Exception)
                    {
                        // ignored
                    }
                    finally
                    {
                        ApplicationHelper.SetWaitCursor(false);
                    }
                }
            }
        }
    }
}
