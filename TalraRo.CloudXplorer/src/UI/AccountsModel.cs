/*
 * Wraps the accounts being edited in a BindingList so that views can follow its changes.
 */
using System.Collections.Generic;
using System.ComponentModel;

using TalraRo.CloudXplorer.Common.Storage;


namespace TalraRo.CloudXplorer.UI
{
    class AccountsModel
    {
        public BindingList<StorageAccount> Accounts { get; private set; }

        public void SetAccounts(IList<StorageAccount> accounts)
        {
            // A new list is created on each call. Null input leaves it empty, and each entry is
            // the result of Clone, not the caller's object.
            Accounts = new BindingList<StorageAccount>();
            if (accounts != null)
            {
                foreach (StorageAccount acc in accounts)
                {
                    Accounts.Add((StorageAccount)acc.Clone());
                }
            }
        }
    }
}
