/*
 * Tree node for one subscription storage account. It is captioned with the account name and keeps
 * the SubscriptionStorageAccount it was made from.
 */
using System;
using TalraRo.AzureXplorer.Hierarchy;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Hierarchy;

namespace TalraRo.AzureXplorer.Hierarchy
{
    [HierarchyIcon("Server")]
    public sealed class SubscriptionStorageAccountNode : AzureHierarchyNode
    {
        public SubscriptionStorageAccount StorageAccount { get; private set; }

        public SubscriptionStorageAccountNode(IHierarchyManager manager, SubscriptionStorageAccount storageAccount) 
            : base(manager, GetStorageAccountName(storageAccount))
        {
            StorageAccount = storageAccount;
        }

        /// <summary>
        /// Runs inside the base constructor call, so a null account throws ArgumentNullException
        /// before Name is read.
        /// </summary>
        private static string GetStorageAccountName(SubscriptionStorageAccount storageAccount)
        {
            if (storageAccount == null)
            {
                throw new ArgumentNullException("storageAccount");
            }
            return storageAccount.Name;
        }
    }
}
