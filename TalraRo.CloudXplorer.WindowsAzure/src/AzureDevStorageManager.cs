/*
 * Handles the properties action for emulator storage accounts. When the first selected item is an
 * account, it either brings an already open details form forward or opens a new one on its own app
 * thread. Any other selection falls through to the base manager. Closing the form with OK builds a
 * new emulator account from the edited model and reports it as a rename of the old account item.
 */
using System.ComponentModel.Composition;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;
using TalraRo.CloudXplorer.WindowsAzure.UI;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Manager for storage accounts belonging to a local Windows Azure Storage Emulator instance.
    /// </summary>
    [Export(typeof(IStorageManager))]
    [ExportMetadata("AccountType", StorageAccountType.Emulator)]
    public class AzureDevStorageManager : AzureStorageManager
    {
        #region ShowProperties()

        /// <summary>
        /// Shows the properties of the specified items.
        /// </summary>
        /// <param name="owner">The window owner.</param>
        /// <param name="items">The items to show properties for.</param>
        public override void ShowProperties(HandleRef owner, ICloudItem[] items)
        {
            if(items != null && items.Length > 0 && items[0] is AccountItem)
            {
                // Only one details form is kept open; a second request reactivates the existing
                // form instead of creating another.
                var openForm = Application.OpenForms.OfType<AzureDevAccountDetailsForm>().FirstOrDefault();
                if(openForm != null)
                {
                    // Invoke runs the activation on the thread that owns the form, which is its
                    // own app thread rather than the caller's.
                    openForm.Invoke((MethodInvoker)delegate
                    {
                        openForm.BringToFront();
                        openForm.Activate();
                    });
                    return;
                }

                var accountItem = items[0] as AccountItem;
                if(accountItem != null)
                {
                    var thread = new AppThread(delegate
                    {
                        var form = new AzureDevAccountDetailsForm(accountItem.StorageAccount.AccountInfo)
                        {
                            ShowInTaskbar = true
                        };

                        form.FormClosed += (sender, e) =>
                        {
                            if(form.DialogResult == DialogResult.OK)
                            {
                                var account = new StorageAccount(form.Controller.Model.ToStorageAccountInfo(),
                                    StorageAccountType.Emulator);

                                NotificationManager.ChangeNotify(NotificationEvent.ItemRenamed,
                                    accountItem, new AccountItem(account));
                            }

                            // The rename notification is sent only on OK, but the form's message
                            // loop ends on every close, so cancelling also ends the thread.
                            Application.ExitThread();
                        };

                        form.Show();
                    });

                    // Exceptions on the form's thread are shown in a message box owned by the
                    // caller's window.
                    thread.ThreadException +=
                        (sender, e) => MessageBox.Show(new Win32Window(owner), e.Exception.Message,
                            Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);

                    thread.Run();
                }

                // Once the first item is an account, the base implementation is skipped even if
                // other kinds of item are also selected.
                return;
            }

            base.ShowProperties(owner, items);
        }

        #endregion
    }
}
