/*
 * Declares the kinds of storage account and the interfaces that describe an account, its
 * connection details and the services that act on it. Account details can be created from an XML
 * element, from a name, key and HTTPS flag, or from a shared-access URI, and can be written back
 * to XML. The factory, manager and table manager interfaces all inherit a single
 * StorageAccountType property through a common context interface, so each one reports the account
 * kind it works with.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common.UI;

namespace TalraRo.TableXplorer.Common.Storage
{
    [Serializable]
    public enum StorageAccountType
    {
        Unknown,
        WindowsAzure,
        WindowsAzureDevStorage,
        AmazonSimpleDB
    }

    public interface IStorageAccount
    {
        IStorageAccountInfo AccountInfo { get; }
        string DisplayName { get; }
        string GroupName { get; }
        StorageAccountType Type { get; }
    }

    public interface IStorageAccountInfo
    {
        string AccountName { get; }
        string AccountKey { get; set; }
        string AdditionalInfo { get; set; }
        string DisplayName { get; set; }
        string GroupName { get; set; }
        bool UseHttps { get; set; }
        void Assign(IStorageAccountInfo accountInfo);
        void Save(XElement element, bool encrypt, bool userScope);
        string ToQualifiedString();
        Uri BaseUri { get; }
    }

    /// <summary>
    /// The only member is Type, which the factory, account manager and table manager interfaces all
    /// inherit.
    /// </summary>
    public interface IStorageAccountContext
    {
        StorageAccountType Type { get; }
    }

    public interface IStorageAccountInfoFactory : IStorageAccountContext
    {
        /// <summary>
        /// The decrypt and userScope flags go with the element, in the same shape as the encrypt
        /// and userScope flags taken by IStorageAccountInfo.Save.
        /// </summary>
        IStorageAccountInfo CreateAccountInfo(XElement element, bool decrypt, bool userScope);
        IStorageAccountInfo CreateAccountInfo(string accountName, string accountKey, bool useHttps);
        IStorageAccountInfo CreateAccountInfo(string sharedAccessUri);
    }

    public interface IStorageAccountManager : IStorageAccountContext
    {
        string DisplayName { get; }
        StorageAccount ShowProperties(IWin32Window owner, StorageAccount acc);
    }

    public interface IStorageTableManager : IStorageAccountContext
    {
        IEnumerable<string> EnumerateTables(IStorageAccount account);
        string CreateTable(IWin32Window owner, IStorageAccount account);
        void DeleteTable(IWin32Window owner, IStorageAccount account, string tableName);
        ITableForm GetUI(IStorageAccount account, string tableName, int? topRows);

        bool CanShowProperties(IStorageAccount account, string tableName);
        void ShowProperties(IWin32Window owner, IStorageAccount account, string tableName);

        /// <summary>
        /// Pairs with Signatures below and takes only the account, with no table name.
        /// </summary>
        bool SupportsSignatures(IStorageAccount account);
        void Signatures(IWin32Window owner, IStorageAccount account, string tableName);
    }
}
