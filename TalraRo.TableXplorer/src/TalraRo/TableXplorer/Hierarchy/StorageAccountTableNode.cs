/*
 * Tree data for one table in a storage account, carrying the table-level actions: delete,
 * properties, open and access signatures. Each action resolves the IStorageTableManager registered
 * for the account's type and forwards to it, so this class holds only the account and the table
 * name. Delete checks the prevent-deletion setting and asks for confirmation, then runs the
 * removal on a background task. Afterwards, on the UI thread, it removes the tree node and closes
 * any open MDI child showing the table. Equality ignores table-name case, which RefreshNodes and
 * ContainsNode rely on to match nodes.
 */
using System;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Common.UI;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.Properties;
using StorageAccountType = TalraRo.TableXplorer.Common.Storage.StorageAccountType;

namespace TalraRo.TableXplorer.Hierarchy
{
    /// <summary>
    /// Represents a table within a storage account.
    /// </summary>
    internal class StorageAccountTableNode : TreeNodeData, IDelete, IProperties, IManage, IAccessSignatures, IEquatable<StorageAccountTableNode>
    {
        /// <summary>
        /// Both arguments are required; an empty table name is also rejected with
        /// ArgumentNullException.
        /// </summary>
        public StorageAccountTableNode(IStorageAccount account, string tableName) {
            if (account == null) {
                throw new ArgumentNullException("account");
            }
            if (string.IsNullOrEmpty(tableName)) {
                throw new ArgumentNullException("tableName");
            }

            this.TableName = tableName;
            this.StorageAccount = account;

            // AddNode looks this key up in the ImageManager when no image index is set.
            this.ImageKey = "table";
        }

        public override string Name
        {
            get
            {
                return TableName;
            }
        }

        public string TableName { get; private set; }
        public IStorageAccount StorageAccount { get; private set; }

        public void Delete(object state) {
            ApplicationHelper.SetWaitCursor(true);
            try {
                // The setting is checked before confirmation, so nothing is asked or deleted when
                // it is on.
                if (IoC.Resolve<SettingsManager>().Settings.PreventTableDeletion) {
                    TaskDialogMessageBox.Show(
                        ApplicationHelper.Owner,
                        Resources.TableDeleteDisabled,
                        Resources.TableXplorer,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Information);
                    return;
                }
                if (TaskDialogMessageBox.Show(
                    ApplicationHelper.Owner,
                    // SimpleDB's tables are domains, as the ribbon's Delete Domain names them.
                    String.Format(StorageAccount.Type == StorageAccountType.AmazonSimpleDB ? Resources.ReallyDeleteDomain : Resources.ReallyDeleteTable, TableName),
                    Resources.TableXplorer,
                    MessageBoxButtons.YesNo,
                    MessageBoxIcon.Question) == DialogResult.Yes) {
                    // The background task works on local copies of the account and name rather
                    // than reading the properties.
                    IStorageAccount account = this.StorageAccount;
                    string tableName = this.TableName;
                    System.Threading.Tasks.Task task = System.Threading.Tasks.Task.Factory.StartNew(() => {
                        IoC.Resolve<IStorageTableManager>(account.Type).DeleteTable(ApplicationHelper.Owner, account, tableName);
                    });
                    // Runs on the context captured when Delete was called, so the tree and forms
                    // are touched on that thread.
                    task.ContinueWith((result) => {
                        if (result.Exception == null) {
                            Form mainForm = ApplicationHelper.MainForm;
                            ((IWaitCursor)mainForm).SetWaitCursor(true);
                            try {
                                // The state must be the CustomTreeListNode holding this data,
                                // which CustomTreeListNode.ExecuteDelete passes.
                                CustomTreeListNode node = (CustomTreeListNode)state;
                                // If the tree was disposed while the delete ran, no node is
                                // removed and no forms are closed.
                                if (node.TreeList != null && !node.TreeList.IsDisposed) {
                                    // Remove the node from the hierarchy tree.
                                    node.TreeList.DeleteNode(node);
                                    // Walks backwards and rereads MdiChildren on each pass, so a
                                    // closed form dropping out of the list does not shift the
                                    // children still to be checked.
                                    for (int n = mainForm.MdiChildren.Length - 1; n >= 0; n--) {
                                        Form childForm = mainForm.MdiChildren[n];
                                        // If this table is open, then close it.
                                        if ((childForm is ITableForm) &&
                                            this.StorageAccount.Equals(((ITableForm)childForm).Account) &&
                                            this.TableName.Equals(((ITableForm)childForm).TableName)) {
                                            childForm.Close();
                                        }
                                    }
                                }
                            }
                            finally {
                                ((IWaitCursor)mainForm).SetWaitCursor(false);
                            }
                        }
                        else {
                            TaskDialogMessageBox.Show(
                                ApplicationHelper.Owner,
                                (result.Exception.InnerException ?? result.Exception).Message,
                                Resources.TableXplorer,
                                MessageBoxButtons.OK,
                                MessageBoxIcon.Error);
                        }
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
                }
            }
            finally {
                // Clears the wait cursor as soon as the task is started, not when the delete
                // finishes.
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        /// <summary>
        /// Expects a non-null other; the two nodes match on account equality plus a
        /// current-culture, case-insensitive table name.
        /// </summary>
        public bool Equals(StorageAccountTableNode other) {
            return this.StorageAccount.Equals(other.StorageAccount) &&
                   String.Equals(this.TableName, other.TableName, StringComparison.CurrentCultureIgnoreCase);
        }

        public override bool Equals(object obj) {
            if (obj is StorageAccountTableNode) {
                return this.Equals((StorageAccountTableNode)obj);
            }
            // Any other type falls back to the base equality.
            return base.Equals(obj);
        }

        public override int GetHashCode() {
            // XORs the account hash with a case-insensitive name hash, so "Orders" and "orders" in
            // one account hash alike, as Equals requires.
            return this.StorageAccount.GetHashCode() ^ StringComparer.CurrentCultureIgnoreCase.GetHashCode(this.TableName);
        }

        public bool CanShowProperties() {
            return IoC.Resolve<IStorageTableManager>(this.StorageAccount.Type).CanShowProperties(this.StorageAccount, this.TableName);
        }

        public void ShowProperties() {
            IoC.Resolve<IStorageTableManager>(this.StorageAccount.Type).ShowProperties(ApplicationHelper.Owner, this.StorageAccount, this.TableName);
        }

        /// <summary>
        /// topRows goes to the manager's GetUI; the host receives a factory rather than a form, and
        /// the state is unused.
        /// </summary>
        public void Manage(int? topRows, object state) {
            Form mainForm = ApplicationHelper.MainForm;
            ((IWaitCursor)mainForm).SetWaitCursor(true);
            try {
                IStorageAccount acc = this.StorageAccount;
                string table = this.TableName;
                ((IHostSite)mainForm).OpenUI(() => { return (Form)IoC.Resolve<IStorageTableManager>(acc.Type).GetUI(acc, table, topRows); });
            }
            finally {
                ((IWaitCursor)mainForm).SetWaitCursor(false);
            }
       }

        /// <summary>
        /// The state is unused; support depends only on the account.
        /// </summary>
        public bool SupportsSignatures(object state) {
            return IoC.Resolve<IStorageTableManager>(this.StorageAccount.Type).SupportsSignatures(this.StorageAccount);
        }

        public void Signatures(object state) {
            IoC.Resolve<IStorageTableManager>(this.StorageAccount.Type).Signatures(ApplicationHelper.Owner, this.StorageAccount, this.TableName);
        }
    }
}
