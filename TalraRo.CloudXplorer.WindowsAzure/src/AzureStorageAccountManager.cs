/*
 * Two MEF-exported account managers, one for the cloud account type and one for the development
 * storage type, each open a modal details form and turn its result into a new StorageAccount. The
 * form is seeded from the given account's info, or with null when no account is passed. Only after
 * the user presses OK is the form's model converted and tagged with the manager's own AccountType.
 * The method returns null on cancel, and also when the conversion throws a UriFormatException,
 * which is first shown to the user in an error box.
 */
using System.ComponentModel.Composition;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.Properties;
using TalraRo.CloudXplorer.WindowsAzure.UI;

namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// The AccountType metadata lets importers pick a manager by type, and it matches the value the
    /// AccountType property returns.
    /// </summary>
    [Export(typeof (IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.WindowsAzure)]
    public class AzureStorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.WindowsAzure; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // The screen comes from the main window, not from owner, and the form later shifts its
            // own position by that screen's bounds.
            Screen screen = Screen.FromControl(ApplicationHelper.MainForm);

            using (var form = new AzureAccountDetailsForm(screen, acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        // The conversion runs only after OK, and a UriFormatException it raises is
                        // caught just below instead of escaping to the caller.
                        return new StorageAccount(form.Controller.Model.ToStorageAccountInfo(), AccountType);
                    }
                    catch (System.UriFormatException exc)
                    {
                        // The inner exception's message is shown when there is one, otherwise the
                        // exception's own message.
                        MessageBox.Show(
                            owner, 
                            (exc.InnerException ?? exc).Message, 
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK, 
                            MessageBoxIcon.Error);
                    }
                }
            }
            // Null tells the caller that no account was produced, either because the dialog was
            // cancelled or because the conversion failed.
            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.WindowsAzure; }
        }
    }

    [Export(typeof (IStorageAccountManager))]
    [ExportMetadata("AccountType", StorageAccountType.WindowsAzureDevStorage)]
    public class AzureDevStorageAccountManager : IStorageAccountManager
    {
        public string DisplayName
        {
            get { return Resources.WindowsAzureDevStorage; }
        }

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc)
        {
            // Unlike the cloud form, this form gets no screen, so it is not repositioned onto the
            // main window's monitor.
            using (var form = new AzureDevAccountDetailsForm(acc == null ? null : acc.AccountInfo))
            {
                if (form.ShowDialog(owner) == DialogResult.OK)
                {
                    try
                    {
                        return new StorageAccount(form.Controller.Model.ToStorageAccountInfo(), AccountType);
                    }
                    catch (System.UriFormatException exc)
                    {
                        MessageBox.Show(
                            owner, 
                            (exc.InnerException ?? exc).Message, 
                            Resources.CloudXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                }
            }
            return null;
        }

        public StorageAccountType AccountType
        {
            get { return StorageAccountType.WindowsAzureDevStorage; }
        }
    }
}
