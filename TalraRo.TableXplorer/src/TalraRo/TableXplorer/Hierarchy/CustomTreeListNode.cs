/*
 * A base tree-list node that wraps a TreeNodeData held in Tag, loads its children lazily on a
 * background task, and routes context actions to whichever optional interfaces that data
 * implements. HierarchyManagerBase.AddNode calls Initialize right after appending the node, which
 * wires the data's reset and refresh requests back into the node and exposes the expand glyph.
 * PopulateNode fetches children once per load and hands them to the subclass's PopulateNode on the
 * UI thread. ExecuteRefresh follows the same path but calls RefreshNode instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;
using DevExpress.XtraTreeList.Nodes;

namespace TalraRo.TableXplorer.Hierarchy
{
    internal abstract class CustomTreeListNode : TreeListNode
    {
        public TreeNodeData NodeData
        {
            get
            {
                return (TreeNodeData)this.Tag;
            }
        }

        protected abstract void RefreshNode(IEnumerable<TreeNodeData> nodes);
        protected abstract void PopulateNode(IEnumerable<TreeNodeData> nodes);

        public CustomTreeListNode(int id, TreeListNodes owner, TreeNodeData data)
            : base(id, owner) {
            if (data == null) {
                throw new ArgumentNullException("data");
            }

            this.Tag = data;
            this.HasChildren = false;
        }

        protected internal virtual void Initialize() {
            // A reset discards the loaded children, collapses the node and clears IsLoaded, so the
            // next expand goes through PopulateNode and fetches again.
            this.NodeData.RequestReset += (sender, e) => {
                this.Nodes.Clear();
                this.Expanded = false;
                this.HasChildren = this.NodeData.HasChildren;
                this.NodeData.IsLoaded = false;
            };
            this.NodeData.RequestRefresh += (sender, e) => {
                // Repaints only while the node still belongs to a tree list.
                if (owner != null && owner.TreeList != null) {
                    owner.TreeList.RefreshNode(this);
                }
            };

            // HasChildren stays false from the constructor until here, so the expand glyph appears
            // only once Initialize has run.
            this.HasChildren = this.NodeData.HasChildren;
        }

        public void PopulateNode() {
            if (this.TreeList == null) {
                return;
            }
            // Loads only when nothing was loaded yet, the data reports children and no child nodes
            // exist, so repeated expands do nothing.
            if (!this.NodeData.IsLoaded && this.HasChildren && this.Nodes.Count == 0) {
                // Set before the task starts, so a second expand during a slow load does not start
                // another fetch.
                this.NodeData.IsLoaded = true;
                this.NodeData.IsExpanding = true;
                // The owner form is looked up here on the UI thread and passed to
                // EnumerateChildren, which runs on a worker thread.
                Form owner = this.TreeList.FindForm();
                ApplicationHelper.SetAppWaitCursor(owner, true);
                var task = System.Threading.Tasks.Task.Factory.StartNew<IEnumerable<TreeNodeData>>(() => this.NodeData.EnumerateChildren(owner));
                // The continuation is posted to the caller's synchronization context, so
                // PopulateNode must be called from the UI thread for the tree updates below to run
                // there.
                task.ContinueWith(result => {
                    // If the tree was disposed during the load, the continuation stops without
                    // touching the node.
                    if (this.TreeList.IsDisposed) {
                        return;
                    }
                    this.NodeData.IsExpanding = false;
                    if (result.Exception != null) {
                        // Unwraps the AggregateException to its first inner exception, falling
                        // back to the aggregate itself, so the user sees the real message.
                        Exception ex = result.Exception.InnerExceptions.FirstOrDefault() ?? result.Exception;
                        TaskDialogMessageBox.Show(
                            ApplicationHelper.Owner,
                            ex.Message,
                            Properties.Resources.TableXplorer,
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    else if (result.Result != null) {
                        if (this.TreeList != null) {
                            // Batches the subclass's inserts into one repaint.
                            this.TreeList.BeginUpdate();
                        }
                        try {
                            this.PopulateNode(result.Result);
                        }
                        finally {
                            if (this.TreeList != null) {
                                this.TreeList.EndUpdate();
                            }
                            // Placed in finally, so the node opens even if the subclass's
                            // PopulateNode throws partway.
                            this.Expanded = true;
                        }
                    }
                    ApplicationHelper.SetAppWaitCursor(this.TreeList.FindForm(), false);
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
        }

        public bool Is<T>() where T : TreeNodeData {
            return this.NodeData is T;
        }

        /// <summary>
        /// Cast throws InvalidCastException on a type mismatch, while As returns null and Is only
        /// tests.
        /// </summary>
        public T Cast<T>() where T : TreeNodeData {
            return (T)this.NodeData;
        }

        public T As<T>() where T : TreeNodeData {
            return this.NodeData as T;
        }

        /// <summary>
        /// Every column shows the data's DisplayText, and the setter discards values, so in-place
        /// edits never reach the data.
        /// </summary>
        public override object this[object columnID]
        {
            get
            {
                return this.GetDisplayText(columnID);
            }
            set
            {
            }
        }

        public override string GetDisplayText(object columnID) {
            return this.NodeData.DisplayText;
        }

        /// <summary>
        /// Each Execute method below rechecks its Can method, so calling it on data without the
        /// interface does nothing.
        /// </summary>
        public bool CanExecuteManage() {
            return this.NodeData is IManage;
        }

        public void ExecuteManage(int? topRows) {
            if (this.CanExecuteManage()) {
                ((IManage)this.NodeData).Manage(topRows, this);
            }
        }

        public bool CanShowProperties() {
            return this.NodeData is IProperties && ((IProperties)this.NodeData).CanShowProperties();
        }

        public void ExecuteShowProperties() {
            if (this.CanShowProperties()) {
                ((IProperties)this.NodeData).ShowProperties();
            }
        }

        public bool CanExecuteCreate() {
            return this.NodeData is ICreate;
        }

        public void ExecuteCreate() {
            if (this.CanExecuteCreate()) {
                ((ICreate)this.NodeData).Create(this);
            }
        }

        public bool CanExecuteDelete() {
            return this.NodeData is IDelete;
        }

        public void ExecuteDelete() {
            if (this.CanExecuteDelete()) {
                ((IDelete)this.NodeData).Delete(this);
            }
        }

        public bool SupportsAccessSignatures() {
            return this.NodeData is IAccessSignatures && ((IAccessSignatures)this.NodeData).SupportsSignatures(this);
        }

        public void ExecuteAccessSignatures() {
            if (this.SupportsAccessSignatures()) {
                ((IAccessSignatures)this.NodeData).Signatures(this);
            }
        }

        public bool CanExecuteRefresh() {
            return this.NodeData is IRefresh && ((IRefresh)this.NodeData).CanRefresh(this);
        }

        public void ExecuteRefresh() {
            if (this.CanExecuteRefresh()) {
                Form owner = this.TreeList.FindForm();
                // Unlike PopulateNode, a refresh does not touch IsLoaded, IsExpanding or the wait
                // cursor.
                var task = System.Threading.Tasks.Task.Factory.StartNew<IEnumerable<TreeNodeData>>(() => this.NodeData.EnumerateChildren(owner));
                task.ContinueWith(result => {
                    if (this.TreeList.IsDisposed) {
                        return;
                    }
                    // A failed or null result is dropped without any message.
                    if (result.Exception == null && result.Result != null) {
                        if (this.TreeList != null) {
                            this.TreeList.BeginUpdate();
                        }
                        try {
                            this.RefreshNode(result.Result);
                        }
                        finally {
                            if (this.TreeList != null) {
                                this.TreeList.EndUpdate();
                            }
                            this.Expanded = true;
                        }
                    }
                }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext());
            }
        }
    }
}
