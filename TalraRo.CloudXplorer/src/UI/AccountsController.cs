/*
 * Holds the account list being edited in the accounts dialog and applies add, edit and remove
 * requests to it. The form listens to the list's change events to redraw. New and edited accounts
 * come from the IStorageAccountManager resolved for the account type. When its ShowProperties
 * returns null, the list is left unchanged and false is returned.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Storage;


namespace TalraRo.CloudXplorer.UI
{
    class AccountsController
    {
        public AccountsModel Model { get; private set; }

        public AccountsController(IList<StorageAccount> accounts)
        {
            Model = new AccountsModel();
            Model.SetAccounts(accounts);
        }

        public void RemoveAccount(int index)
        {
            Model.Accounts.RemoveAt(index);
        }

        public bool EditAccount(IWin32Window owner, int index)
        {
            StorageAccount account = Model.Accounts[index];
            
            StorageAccount changed = IoC.Resolve<IStorageAccountManager>(account.Type)
                .ShowProperties(owner, account);

            if (changed != null)
            {
                // Replacing the item and calling ResetItem raise ItemChanged, which makes the form
                // rebuild the row at this index.
                Model.Accounts[index] = changed;
                Model.Accounts.ResetItem(index);
                return true;
            }

            return false;
        }

        public bool AddAccount(IWin32Window owner, StorageAccountType accountType, Action<StorageAccount> duplicateCallback)
        {
            StorageAccount newAccount = IoC.Resolve<IStorageAccountManager>(accountType)
                .ShowProperties(owner, null);
            
            if (newAccount != null)
            {
                // Contains relies on StorageAccount's equality. A matching account goes to
                // duplicateCallback, is not added, and the method returns false.
                if (Model.Accounts.Contains(newAccount))
                {
                    duplicateCallback(newAccount);
                }
                else
                {
                    Model.Accounts.Add(newAccount);
                    return true;
                }
            }

            return false;
        }
    }
}
