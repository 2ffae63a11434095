/*
 * Holds the account list that the accounts UI binds to.
 */
using System.Collections.Generic;
using TalraRo.TableXplorer.Common.Storage;
using System.ComponentModel;

namespace TalraRo.TableXplorer.UI
{
    internal class AccountsModel
    {
        public BindingList<StorageAccount> Accounts { get; private set; }

        public void SetAccounts(IList<StorageAccount> accounts)
        {
            // Each call makes a new list, so bindings to the old list do not see it. A null input
            // leaves it empty, and each entry is the account's Clone result.
            Accounts = new BindingList<StorageAccount>();

            if (accounts != null)
            {
                foreach (var account in accounts)
                {
                    Accounts.Add((StorageAccount)account.Clone());
                }
            }
        }
    }
}
