/*
 * A MEF-exported storage manager for local development storage accounts, with a new instance
 * created per import. Showing properties for an account item opens a single non-modal details
 * form, or brings an already open one to the front. Any other selection is handled by the base
 * manager. Closing the form with OK builds a replacement account and sends an ItemReplaced
 * notification. ParseUri treats any absolute loopback URI as development storage.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.Common.Infrastructure;

using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.UI;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [Export(typeof(IStorageManager))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [ExportMetadata("AccountType", StorageAccountType.AzureDevStorage)]
    public class DevStorageManager : StorageManager
    {
        public override void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            // Only the first selected item is checked. An account item there takes this branch
            // whatever the other items are.
            if ((items != null) && (items.Length > 0) && (items[0] is AccountItem))
            {
                // Only one details form is kept open at a time. An existing one is activated
                // through Invoke so that it is touched on its own UI thread.
                var form = Application.OpenForms.OfType<DevStorageAccountDetailsForm>().FirstOrDefault();
                if (form != null)
                {
                    form.Invoke((MethodInvoker)(() =>
                    {
                        form.BringToFront();
                        form.Activate();
                    }));
                }
                else
                {
                    AccountItem item = items[0] as AccountItem;
                    if (item != null)
                    {
                        form = new DevStorageAccountDetailsForm(item.StorageAccount.AccountInfo) { ShowInTaskbar = true };
                        // The handler captures the form and the original item. A replacement is
                        // announced only on OK and only when the model yields account info.
                        form.FormClosed += (_, e) =>
                        {
                            if (form.DialogResult == DialogResult.OK)
                            {
                                var acc = form.Controller.Model.ToStorageAccountInfo();
                                if (acc != null)
                                {
                                    var newAcc = new StorageAccount(acc, StorageAccountType.AzureDevStorage);
                                    NotificationManager.ChangeNotify(NotificationEvent.ItemReplaced, item, new AccountItem(newAcc));
                                }
                            }
                        };

                        FormHelper.ShowForm(ApplicationHelper.HandleRef, form);
                    }
                }
            }
            else
            {
                base.ShowProperties(owner, items);
            }
        }

        public override IStorageAccount ParseUri(string value, out string path)
        {
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.IsLoopback)
            {
                path = uri.PathAndQuery;

                return new StorageAccount(new DevStorageAccountInfo(), StorageAccountType.AzureDevStorage);
            }

            // Relative or non-loopback input sets both the path and the result to null.
            path = null;
            return null;
        }
    }
}
