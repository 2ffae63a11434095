/*
 * Keeps the in-memory list of storage accounts and persists it as XML under the local or
 * machine-wide application data folder, chosen by whether the license is per-server. Load() fills
 * Accounts from the file; Update, the merging Load overload, Add and Remove then change that list
 * in place and raise AccountsChanged, and Update and the merge also write the file on a
 * thread-pool task. The static Save and Load overloads define the XML format, with each account's
 * AccountInfo built by a factory resolved from IoC for its type. Load() must run before the merge,
 * Add or Remove, which use Accounts without a null check.
 */
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Commands;
using TalraRo.CloudXplorer.Common.Events;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Logging;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.Licensing.Helpers;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;

namespace TalraRo.CloudXplorer.Infrastructure
{

    [Export(typeof(AccountManager))]
    [Export(typeof(IAccountManager))]
    internal class AccountManager : IAccountManager
    {
        /// <summary>
        /// Relative path joined to the special folder picked from the license scope; Save creates
        /// its folder when missing.
        /// </summary>
        private const string PersistAccountsFileName = @"TalraRo Software\CloudXplorer\accounts.xml";

        public IList<StorageAccount> Accounts
        {
            get;
            private set;
        }

        public void Initialize()
        {
            IoC.Resolve<IEventBroker>().Register(this);
        }

        /// <summary>
        /// Replaces the entry equal to account (found with IndexOf, so by Equals) with newAccount;
        /// if Load has not run or nothing matches, nothing changes and nothing is saved.
        /// </summary>
        public void Update(StorageAccount account, StorageAccount newAccount)
        {
            if (Accounts != null)
            {
                int index = Accounts.IndexOf(account);
                if (index >= 0)
                {
                    Accounts[index] = newAccount;
                    OnAccountsChanged(EventArgs.Empty);
                    // The save runs on the thread pool, so the file is written after this method
                    // returns.
                    Task.Run(() => Save());
                }
            }
        }

        public void Load()
        {
            // Without a valid license the list starts empty and AccountsChanged is not raised.
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    // A per-server license reads from CommonApplicationData, otherwise from
                    // LocalApplicationData; Save makes the same choice, so both use the same file.
                    bool userScope = !LicenseHelper.IsPerServer;
                    using (StreamReader reader = new StreamReader(Path.Combine(
                        Environment.GetFolderPath(userScope ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData),
                        PersistAccountsFileName)))
                    {
                        Accounts = Load(reader, true, userScope);
                        this.OnAccountsChanged(EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // A missing or malformed file ends up here and leaves an empty list;
                    // AccountsChanged is not raised on this path.
                    Log.Exception(ex);
                    Accounts = new List<StorageAccount>();
                }
            }
            else
            {
                Accounts = new List<StorageAccount>();
            }
        }

        /// <summary>
        /// Merges newAccounts into Accounts while keeping existing instances: matches are updated
        /// through Assign, unmatched existing entries are removed unless append is true, and new
        /// entries are added. For example, with Accounts [A, B, C], newAccounts [B, D] and append
        /// false, C and A are removed, B is assigned from the new B, and D is added, giving [B, D].
        /// </summary>
        public void Load(IList<StorageAccount> newAccounts, bool append = false)
        {
            // Walking backwards keeps RemoveAt from shifting entries not yet visited.
            for (int i = Accounts.Count - 1; i >= 0; i--)
            {
                StorageAccount acc = Accounts[i];
                StorageAccount match = newAccounts.FirstOrDefault(x => x.Equals(acc));
                if (match == null)
                {
                    if (!append)
                    {
                        Accounts.RemoveAt(i);
                    }
                }
                else
                {
                    acc.Assign(match);
                }
            }
            // Contains uses Equals, so entries matched above are not added a second time.
            for (int i = 0; i < newAccounts.Count; i++)
            {
                if (!Accounts.Contains(newAccounts[i]))
                {
                    Accounts.Add(newAccounts[i]);
                }
            }
            this.OnAccountsChanged(EventArgs.Empty);
            Task.Run(() => Save());
        }

        /// <summary>
        /// Overwrites the file with the current list; without a valid license nothing is written,
        /// and errors are logged, not rethrown.
        /// </summary>
        public void Save()
        {
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    bool userScope = !LicenseHelper.IsPerServer;
                    string filePath = Path.Combine(
                        Environment.GetFolderPath(userScope ? Environment.SpecialFolder.LocalApplicationData : Environment.SpecialFolder.CommonApplicationData),
                        PersistAccountsFileName);
                    // CreateDirectory does nothing when the folder already exists.
                    Directory.CreateDirectory(Path.GetDirectoryName(filePath));
                    using (StreamWriter writer = new StreamWriter(filePath, false))
                    {
                        Save(writer, this.Accounts, true, userScope);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Adds to the list and raises AccountsChanged but does not write the file.
        /// </summary>
        public void Add(StorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            Accounts.Add(account);
            this.OnAccountsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Removes the first entry equal to account, if any, and raises AccountsChanged even when
        /// nothing was removed; the file is not written here.
        /// </summary>
        public void Remove(StorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            Accounts.Remove(account);
            this.OnAccountsChanged(EventArgs.Empty);
        }

        public event EventHandler AccountsChanged;

        protected void OnAccountsChanged(EventArgs e)
        {
            // Copying the delegate to a local keeps a handler removed between the check and the
            // call from making the invoke hit null.
            EventHandler handler = AccountsChanged;
            if (handler != null)
            {
                handler.Invoke(this, e);
            }
        }

        /// <summary>
        /// Writes an Accounts root with one Account element per entry, holding Type, DisplayName,
        /// GroupName and an AccountInfo element filled by the account info itself with encryptKey
        /// and userScope passed through.
        /// </summary>
        public static void Save(StreamWriter writer, IList<StorageAccount> accounts, bool encryptKey, bool userScope)
        {
            XElement root = new XElement("Accounts");
            // OfType skips null entries in the list.
            foreach (StorageAccount acc in accounts.OfType<StorageAccount>())
            {
                XElement accElt = new XElement("AccountInfo");
                acc.AccountInfo.Save(accElt, encryptKey, userScope);
                root.Add(new XElement("Account",
                    new XElement("Type", acc.Type),
                    new XElement("DisplayName", acc.DisplayName),
                    new XElement("GroupName", acc.GroupName),
                    accElt));
            }
            root.Save(writer);
        }

        /// <summary>
        /// Reads the format written by Save; each Account is parsed in its own try block, so a bad
        /// entry is logged and skipped while the rest still load. The result is sorted by
        /// GroupName, then by the account's ToString.
        /// </summary>
        public static IList<StorageAccount> Load(StreamReader reader, bool decryptKey, bool userScope)
        {
            IList<StorageAccount> accounts = new List<StorageAccount>();
            // DTDs are rejected and no resolver is set, so external entities in the file are not
            // fetched.
            XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            foreach (XElement accElt in XDocument.Load(XmlReader.Create(reader, settings)).Root.Elements("Account"))
            {
                try
                {
                    XElement typeElt = accElt.Element("Type");
                    // A missing or empty Type falls back to AzureBlobs.
                    if (typeElt == null || string.IsNullOrEmpty(typeElt.Value))
                    {
                        typeElt = new XElement("Type", StorageAccountType.AzureBlobs.ToString());
                    }
                    if (accElt.Element("AccountInfo") == null)
                    {
                        continue;
                    }
                    IStorageAccountInfo accountInfo = null;
                    IStorageAccountInfoFactory factory = null;
                    // Given a string, Enum.IsDefined matches member names case-sensitively, so any
                    // other text becomes Unknown and the entry is skipped below.
                    StorageAccountType type = Enum.IsDefined(typeof(StorageAccountType), typeElt.Value) ?
                        (StorageAccountType)Enum.Parse(typeof(StorageAccountType), typeElt.Value) :
                        StorageAccountType.Unknown;
                    if (type != StorageAccountType.Unknown)
                    {
                        factory = IoC.Resolve<IStorageAccountInfoFactory>(type);
                    }
                    if (factory != null)
                    {
                        accountInfo = factory.CreateAccountInfo(accElt.Element("AccountInfo"), decryptKey, userScope);
                    }
                    // Entries are dropped when the type is Unknown, no factory is registered for
                    // it, or the factory returns null.
                    if (accountInfo == null)
                    {
                        continue;
                    }
                    // DisplayName and GroupName elements, when present, overwrite whatever the
                    // factory set on the account info.
                    XElement displayNameElt = accElt.Element("DisplayName");
                    XElement groupNameElt = accElt.Element("GroupName");
                    if (displayNameElt != null)
                    {
                        accountInfo.DisplayName = displayNameElt.Value;
                    }
                    if (groupNameElt != null)
                    {
                        accountInfo.GroupName = groupNameElt.Value;
                    }
                    StorageAccount account = new StorageAccount(accountInfo, (StorageAccountType)Enum.Parse(typeof(StorageAccountType), typeElt.Value));
                    // Of entries that are equal, only the first is kept.
                    if (!accounts.Contains(account))
                    {
                        accounts.Add(account);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
            return accounts.OrderBy(x => x.GroupName).ThenBy(x => x.ToString()).ToList();
        }
    }
}
