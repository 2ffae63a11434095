using System;
using System.Collections.Generic;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Common.Infrastructure
{
    /// <summary>
    /// The configured accounts, loaded from and saved to the accounts file.
    /// </summary>
    public interface IAccountManager
    {
        IList<StorageAccount> Accounts { get; }
        void Initialize();
        void Load();
        void Load(IList<StorageAccount> newAccounts, bool append = false);
        void Save();
        void Add(StorageAccount account);
        void Remove(StorageAccount account);
        void Update(StorageAccount account, StorageAccount newAccount);
        event EventHandler AccountsChanged;
    }
}
