/*
 * Keeps the in-memory list of storage accounts, persists it as an XML file under an
 * application-data folder, and raises AccountsChanged when the list changes. The instance Load and
 * Save choose a per-user or machine-wide folder from the license mode, then hand the XML work to
 * the static Load and Save, which ask for the key to be encrypted or decrypted. Accounts stays
 * null until the parameterless Load runs, so Add, Remove and the merging Load need that call
 * first; Update checks for null itself. Update and the merging Load notify listeners and then
 * schedule Save on a background task, while Add and Remove only notify.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Xml.Linq;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Infrastructure
{
    [Export(typeof(IAccountManager))]
    [Export(typeof(AccountManager))]
    internal class AccountManager : IAccountManager
    {
        /// <summary>
        /// Combined with ApplicationData or CommonApplicationData, so the same relative path serves
        /// both per-user and machine-wide storage.
        /// </summary>
        private const string PersistAccountsFileName = @"TalraRo Software\TableXplorer\accounts.xml";

        /// <summary>
        /// The parameterless Load replaces this list outright, with the loaded accounts or with an
        /// empty list.
        /// </summary>
        public IList<StorageAccount> Accounts { get; private set; }

        public void Initialize()
        {
        }

        /// <summary>
        /// Replaces the entry found by IndexOf, so list position is kept; if it is not found or the
        /// list was never loaded, nothing is notified or saved.
        /// </summary>
        public void Update(StorageAccount account, StorageAccount newAccount)
        {
            if (Accounts != null)
            {
                var idx = Accounts.IndexOf(account);

                if (idx >= 0)
                {
                    Accounts[idx] = newAccount;

                    OnAccountsChanged(EventArgs.Empty);
                    // Save runs on a thread-pool task and logs its own errors, so the caller does
                    // not wait for disk I/O.
                    Task.Factory.StartNew(() => Save());
                }
            }
        }

        public void Load()
        {
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    // A per-server license keeps accounts machine-wide in CommonApplicationData,
                    // otherwise in the user's ApplicationData; the same flag is passed on to
                    // decryption.
                    var userScope = !LicenseHelper.IsPerServer;
                    var specialFolder = userScope
                        ? Environment.SpecialFolder.ApplicationData
                        : Environment.SpecialFolder.CommonApplicationData;
                    var accountsPath = Path.Combine(Environment.GetFolderPath(specialFolder), PersistAccountsFileName);
                    
                    // A missing file throws here and lands in the catch, so a first run starts
                    // with an empty list.
                    using (var reader = new StreamReader(accountsPath))
                    {
                        Accounts = Load(reader, decryptKey: true, userScope: userScope);
                        OnAccountsChanged(EventArgs.Empty);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                    // Neither this path nor the unlicensed one raises AccountsChanged.
                    Accounts = new List<StorageAccount>();
                }
            }
            else
            {
                Accounts = new List<StorageAccount>();    
            }
        }

        /// <summary>
        /// Merges by equality: matches take the new values through Assign and keep their position,
        /// unmatched existing entries are removed unless append is set, and unseen ones are
        /// appended. Example: Accounts [A,B], newAccounts [B',C] with B' equal to B gives [B
        /// updated, C]; with append it gives [A, B updated, C].
        /// </summary>
        public void Load(IList<StorageAccount> newAccounts, bool append = false)
        {
            // Walks backwards so RemoveAt does not shift indexes still to be visited.
            for (int i = Accounts.Count - 1; i >= 0; i--)
            {
                var acc = Accounts[i];
                var newAcc = newAccounts.FirstOrDefault(x => x.Equals(acc));

                if (newAcc == null)
                {
                    if (!append)
                    {
                        Accounts.RemoveAt(i);
                    }
                }
                else
                {
                    acc.Assign(newAcc);
                }
            }

            // Contains uses the same equality as the match above, so merged entries are not added
            // twice.
            for (int i = 0; i < newAccounts.Count; i++)
            {
                if (!Accounts.Contains(newAccounts[i]))
                {
                    Accounts.Add(newAccounts[i]);
                }
            }

            OnAccountsChanged(EventArgs.Empty);

            Task.Factory.StartNew(() => Save());
        }

        public void Save()
        {
            if (LicenseHelper.HasValidLicense())
            {
                try
                {
                    var userScope = !LicenseHelper.IsPerServer;
                    var specialFolder = userScope
                        ? Environment.SpecialFolder.ApplicationData
                        : Environment.SpecialFolder.CommonApplicationData;
                    var accountsPath = Path.Combine(Environment.GetFolderPath(specialFolder), PersistAccountsFileName);
                    
                    // Creates the folder chain on first save, since StreamWriter cannot create
                    // missing directories.
                    Directory.CreateDirectory(Path.GetDirectoryName(accountsPath));

                    // false overwrites the whole file instead of appending.
                    using (var writer = new StreamWriter(accountsPath, false))
                    {
                        Save(writer, Accounts, encryptKey: true, userScope: userScope);
                    }
                }
                catch (Exception ex)
                {
                    // Errors are only logged, which matters because Save also runs on background
                    // tasks where an exception would go unobserved.
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// Unlike Update, this neither schedules a save nor checks for duplicates.
        /// </summary>
        public void Add(StorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            Accounts.Add(account);

            OnAccountsChanged(EventArgs.Empty);
        }

        public void Remove(StorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }

            // Removing an absent account changes nothing but still raises AccountsChanged.
            Accounts.Remove(account);

            OnAccountsChanged(EventArgs.Empty);
        }

        public event EventHandler AccountsChanged;

        protected void OnAccountsChanged(EventArgs e)
        {
            // The local copy guards against the last handler unsubscribing between the null check
            // and the call.
            var handler = AccountsChanged;

            if (handler != null)
            {
                handler(this, e);
            }
        }

        public static void Save(StreamWriter writer, IList<StorageAccount> accounts, bool encryptKey, bool userScope)
        {
            var root = new XElement("Accounts");
            // OfType skips null entries, so they are not written.
            var storageAccounts = accounts.OfType<StorageAccount>();

            foreach (var acc in storageAccounts)
            {
                var accountInfoEl = new XElement("AccountInfo");

                // The account's info object fills this element itself, using the encryption flag
                // and scope passed in.
                acc.AccountInfo.Save(accountInfoEl, encryptKey, userScope);

                root.Add(new XElement("Account",
                    new XElement("Type", acc.Type),
                    new XElement("DisplayName", acc.DisplayName),
                    new XElement("GroupName", acc.GroupName),
                    accountInfoEl));
            }

            root.Save(writer);
        }

        /// <summary>
        /// Parses the whole stream, then rebuilds each Account element, skipping any with no
        /// AccountInfo, an unknown type, no factory or a read error; errors are logged per entry so
        /// one bad account does not lose the rest. Duplicates are dropped and the result is sorted
        /// by group name, then by ToString.
        /// </summary>
        public static IList<StorageAccount> Load(StreamReader reader, bool decryptKey, bool userScope)
        {
            IList<StorageAccount> accList = new List<StorageAccount>();
            var xml = reader.ReadToEnd();
            var doc = XDocument.Parse(xml);

            foreach (var accEl in doc.Root.Elements("Account"))
            {
                try
                {
                    // Older files may name this element AccountType; a missing or empty type
                    // defaults to WindowsAzure.
                    var typeEl = accEl.Element("Type");

                    if (typeEl == null)
                    {
                        typeEl = accEl.Element("AccountType");
                    }

                    if (typeEl == null || string.IsNullOrEmpty(typeEl.Value))
                    {
                        typeEl = new XElement("Type", StorageAccountType.WindowsAzure.ToString());
                    }

                    var accountInfoEl = accEl.Element("AccountInfo");

                    if (accountInfoEl == null)
                    {
                        continue;
                    }

                    IStorageAccountInfo accInfo = null;

                    // IsDefined with a string matches member names exactly, so a numeric or
                    // differently cased value becomes Unknown and the entry is skipped.
                    var isStorageAccountType = Enum.IsDefined(
                        typeof(StorageAccountType), typeEl.Value);

                    var type = isStorageAccountType
                        ? (StorageAccountType)Enum.Parse(typeof(StorageAccountType), typeEl.Value)
                        : StorageAccountType.Unknown;

                    IStorageAccountInfoFactory factory = null;

                    if (type != StorageAccountType.Unknown)
                    {
                        factory = IoC.Resolve<IStorageAccountInfoFactory>(type);
                    }

                    if (factory != null)
                    {
                        accInfo = factory.CreateAccountInfo(accEl.Element("AccountInfo"), decryptKey, userScope);
                    }

                    if (accInfo == null)
                    {
                        continue;
                    }

                    var displayNameEl = accEl.Element("DisplayName");
                    var groupNameEl = accEl.Element("GroupName");

                    if (displayNameEl != null)
                    {
                        accInfo.DisplayName = displayNameEl.Value;
                    }

                    if (groupNameEl != null)
                    {
                        accInfo.GroupName = groupNameEl.Value;
                    }

                    // Parsing again yields the same type as above, since undefined values never
                    // reach this line.
                    var acc = new StorageAccount(accInfo, (StorageAccountType)Enum.Parse(typeof(StorageAccountType), typeEl.Value));
                    
                    if (!accList.Contains(acc))
                    {
                        accList.Add(acc);
                    }
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            return accList
                .OrderBy(x => x.GroupName)
                .ThenBy(x => x.ToString())
                .ToList();
        }
    }
}
