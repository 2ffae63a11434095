using System;
using System.Collections.Generic;
using System.Linq;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Infrastructure;
using DevExpress.XtraTreeList.Nodes;

namespace TalraRo.TableXplorer.Hierarchy
{
    /// <summary>
    /// An account in the tree: its children are the tables (or domains) its provider lists.
    /// </summary>
    internal class StorageAccountNode : TreeNodeData, ICreate, IRefresh, IProperties, IAccessSignatures, IEquatable<StorageAccountNode>
    {
        public StorageAccountNode(StorageAccount account)
        {
            if (account == null)
            {
                throw new ArgumentNullException("account");
            }
            StorageAccount = account;
            ImageKey = account.Type.ToString();
        }

        public StorageAccount StorageAccount { get; private set; }

        public override string Name
        {
            get { return StorageAccount.ToString(); }
        }

        public override bool HasChildren
        {
            get { return true; }
        }

        private IStorageTableManager TableManager
        {
            get { return IoC.Resolve<IStorageTableManager>(StorageAccount.Type); }
        }

        protected internal override IEnumerable<TreeNodeData> EnumerateChildren(object state)
        {
            var tableManager = TableManager;
            if (tableManager == null)
            {
                return Enumerable.Empty<TreeNodeData>();
            }
            return tableManager.EnumerateTables(StorageAccount)
                .Select(table => (TreeNodeData)new StorageAccountTableNode(StorageAccount, table))
                .ToList();
        }

        /// <summary>
        /// The provider asks for the new table's name and creates it; the node is added to the
        /// loaded children in name order.
        /// </summary>
        public void Create(object state)
        {
            var tableManager = TableManager;
            var tableName = tableManager == null ? null : tableManager.CreateTable(ApplicationHelper.Owner, StorageAccount);
            var node = state as CustomTreeListNode;
            if (string.IsNullOrEmpty(tableName) || node == null || node.TreeList == null)
            {
                return;
            }
            if (node.NodeData.IsLoaded)
            {
                var hierarchyManager = (StorageAccountHierarchyManager)node.TreeList.Tag;
                var child = new StorageAccountTableNode(StorageAccount, tableName);
                if (!hierarchyManager.ContainsNode(node, child))
                {
                    hierarchyManager.AddNode(node, child, HierarchyManagerBase.GetNodeIndex(node.Nodes, tableName));
                }
            }
            node.Expanded = true;
        }

        public bool CanRefresh(object state)
        {
            return TableManager != null;
        }

        public bool CanShowProperties()
        {
            var tableManager = TableManager;
            return tableManager != null && tableManager.CanShowProperties(StorageAccount, null);
        }

        /// <summary>
        /// The provider's properties of the account as a whole (no table name), as for the
        /// signatures below; the account itself is edited in the accounts dialog.
        /// </summary>
        public void ShowProperties()
        {
            TableManager.ShowProperties(ApplicationHelper.Owner, StorageAccount, null);
        }

        public bool SupportsSignatures(object state)
        {
            var tableManager = TableManager;
            return tableManager != null && tableManager.SupportsSignatures(StorageAccount);
        }

        public void Signatures(object state)
        {
            TableManager.Signatures(ApplicationHelper.Owner, StorageAccount, null);
        }

        public bool Equals(StorageAccountNode other)
        {
            return other != null && StorageAccount.Equals(other.StorageAccount);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as StorageAccountNode);
        }

        public override int GetHashCode()
        {
            return StorageAccount.GetHashCode();
        }
    }
}
