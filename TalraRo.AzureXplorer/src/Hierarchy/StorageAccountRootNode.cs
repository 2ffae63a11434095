/*
 * Tree node for one storage account, captioned with the account name from the given connection.
 */
using System;
using TalraRo.AzureXplorer.Services;
using Microsoft.ServiceBus;
using Microsoft.VisualStudio.Shell.Interop;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    public sealed class StorageAccountRootNode : AzureHierarchyNode
    {
        public StorageAccountRootNode(StorageAccountHierarchyManager manager, IStorageAccountProperties connection)
            : base(manager, GetAccountName(connection))
        {
        }

        /// <summary>
        /// Static, because it runs inside the base-constructor call. A null connection throws
        /// ArgumentNullException before the base node is built.
        /// </summary>
        private static string GetAccountName(IStorageAccountProperties connection)
        {
            if (connection == null) throw new ArgumentNullException("connection");
            return connection.AccountName;
        }
    }
}
