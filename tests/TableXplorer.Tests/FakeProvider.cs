using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;

namespace TableXplorer.Tests
{
    // A storage provider kept in memory, in place of the Azure and SimpleDB providers (013, 015).
    public class FakeAccountInfo : IStorageAccountInfo, ICloneable
    {
        public string AccountName { get; set; }
        public string AccountKey { get; set; }
        public string AdditionalInfo { get; set; }
        public string DisplayName { get; set; }
        public string GroupName { get; set; }
        public bool UseHttps { get; set; }
        public Uri BaseUri => new Uri("http://127.0.0.1/" + AccountName);

        public void Assign(IStorageAccountInfo accountInfo)
        {
            AccountName = accountInfo.AccountName;
            AccountKey = accountInfo.AccountKey;
        }

        public void Save(XElement element, bool encrypt, bool userScope) =>
            element.Add(new XElement("Name", AccountName), new XElement("Key", encrypt ? "encrypted" : AccountKey));

        public string ToQualifiedString() => ToString() + " (Fake)";
        public override string ToString() => string.IsNullOrEmpty(DisplayName) ? AccountName : DisplayName;
        public override bool Equals(object obj) => obj is FakeAccountInfo other && string.Equals(AccountName, other.AccountName, StringComparison.OrdinalIgnoreCase);
        public override int GetHashCode() => AccountName.ToLowerInvariant().GetHashCode();
        public object Clone() => MemberwiseClone();
    }

    public class FakeTableForm : Form, ITableForm
    {
        public string TableName => Text;
        public IStorageAccount Account { get; set; }
        void IDispatcher.Invoke(Action action) => Invoke(action);
        void IDispatcher.BeginInvoke(Action action) => BeginInvoke(action);
    }

    public class FakeProvider : IStorageAccountInfoFactory, IStorageTableManager, IStorageAccountManager
    {
        public static readonly Dictionary<string, List<string>> Tables = new Dictionary<string, List<string>>(StringComparer.OrdinalIgnoreCase);
        public static StorageAccount NextAccount;
        public static int? LastTopRows;

        public StorageAccountType Type => StorageAccountType.WindowsAzure;
        public string DisplayName => "Fake tables";

        public IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope) =>
            new FakeAccountInfo { AccountName = element.Element("Name").Value, AccountKey = element.Element("Key").Value };
        public IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps) =>
            new FakeAccountInfo { AccountName = accountName, AccountKey = accountKey, UseHttps = useHttps };
        public IStorageAccountInfo CreateAccountInfo(string sharedAccessUri) => throw new NotSupportedException();

        public StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc) => NextAccount;

        public IEnumerable<string> EnumerateTables(IStorageAccount account) => Get(account).ToList();

        public string CreateTable(IWin32Window owner, IStorageAccount account)
        {
            Get(account).Add("NewTable");
            return "NewTable";
        }

        public void DeleteTable(IWin32Window owner, IStorageAccount account, string tableName) => Get(account).Remove(tableName);

        public ITableForm GetUI(IStorageAccount account, string tableName, int? topRows)
        {
            LastTopRows = topRows;
            return new FakeTableForm { Text = tableName, Account = account };
        }
        public bool CanShowProperties(IStorageAccount account, string tableName) => false;
        public void ShowProperties(IWin32Window owner, IStorageAccount account, string tableName) { }
        public bool SupportsSignatures(IStorageAccount account) => false;
        public void Signatures(IWin32Window owner, IStorageAccount account, string tableName) { }

        private static List<string> Get(IStorageAccount account)
        {
            lock (Tables)
            {
                if (!Tables.TryGetValue(account.AccountInfo.AccountName, out var tables))
                {
                    Tables[account.AccountInfo.AccountName] = tables = new List<string>();
                }
                return tables;
            }
        }
    }
}
