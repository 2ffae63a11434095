namespace TalraRo.CloudXplorer.Infrastructure {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Drawing;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.UI;
    using Appccelerate.EventBroker;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Behaviors;
    using TalraRo.CloudXplorer.Common.Caching;
    using TalraRo.CloudXplorer.Common.Favorites;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Logging;
    using TalraRo.CloudXplorer.Common.Mount;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Infrastructure.Menus;

    /// <summary>
    /// The tree counterpart of ListManager: accounts (grouped by their group name), the favourites
    /// node, and below them the containers and folders, loaded when a node is first expanded. A
    /// node that is not loaded yet holds one HiddenTreeNode placeholder, which gives it its expand
    /// button.
    /// </summary>
    [Export(typeof(IHierarchyManager))]
    [Export(typeof(HierarchyManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class HierarchyManager : IHierarchyManager {

        [EventPublication("topic://HierarchyManager.SelectedItemChanged")]
        public event EventHandler SelectedItemChanged;

        public ShellTreeView TreeView { get; private set; }

        private TreeNode FavoritesNode { get; set; }

        public ICloudItem SelectedItem {
            get {
                var node = this.TreeView.SelectedNode;
                return node == null ? null : node.Tag as ICloudItem;
            }
            set {
                if (value == null) {
                    this.TreeView.SelectedNode = null;
                    return;
                }

                var node = this.FindNode(value, true);
                if (node != null) {
                    this.TreeView.SelectedNode = node;
                }
                else {
                    this.SelectPathAsync(value);
                }
            }
        }

        public void Initialize(ShellTreeView treeView) {
            if (treeView == null) {
                throw new ArgumentNullException("treeView");
            }

            this.TreeView = treeView;

            IoC.Resolve<Common.Events.IEventBroker>().Register(this);

            this.TreeView.BeforeExpand += this.TreeViewBeforeExpand;
            this.TreeView.AfterSelect += this.TreeViewAfterSelect;
            this.TreeView.BeforeLabelEdit += this.TreeViewBeforeLabelEdit;
            this.TreeView.AfterLabelEdit += this.TreeViewAfterLabelEdit;
            this.TreeView.MouseUp += this.TreeViewMouseUp;
            this.TreeView.ItemDrag += this.TreeViewItemDrag;
            this.TreeView.DragEnter += this.TreeViewDragEnter;
            this.TreeView.DragOver += this.TreeViewDragOver;
            this.TreeView.DragLeave += this.TreeViewDragLeave;
            this.TreeView.DragDrop += this.TreeViewDragDrop;

            IoC.Resolve<IChangeNotifier>().Received += this.ChangeNotificationReceived;
            IoC.Resolve<ClipboardChangeNotifier>().ClipboardChanged += (sender, e) => this.TreeView.ClearCutNodes();
            IoC.Resolve<IFavoritesManager>().FavoritesChanged += (sender, e) => this.OnUIThread(this.InitFavorites);
            IoC.Resolve<AccountManager>().AccountsChanged += (sender, e) => this.OnUIThread(this.InitAccounts);
        }

        /// <summary>
        /// Rebuilds the account nodes from the account manager; the favourites node stays first.
        /// The selection is kept when its account is still there.
        /// </summary>
        public void InitAccounts() {
            var selected = this.SelectedItem;

            this.TreeView.BeginUpdate();
            try {
                foreach (var node in this.TreeView.Nodes.Cast<TreeNode>().Where(x => x != this.FavoritesNode).ToList()) {
                    node.Remove();
                }

                foreach (var account in IoC.Resolve<AccountManager>().Accounts) {
                    var factory = IoC.Resolve<ICloudItemFactory>(account.Type);
                    if (factory == null) {
                        Log.Warning("No plug-in for accounts of type " + account.Type);
                        continue;
                    }

                    var node = this.CreateNode(factory.CreateAccountItem(account), account.Type.ToString());
                    if (string.IsNullOrEmpty(account.GroupName)) {
                        this.TreeView.Nodes.Add(node);
                    }
                    else {
                        var group = this.TreeView.Nodes.OfType<GroupTreeNode>().FirstOrDefault(x => x.Text == account.GroupName);
                        if (group == null) {
                            group = new GroupTreeNode { Text = account.GroupName };
                            SetImage(group, "group");
                            this.TreeView.Nodes.Add(group);
                        }
                        group.Nodes.Add(node);
                    }
                }
            }
            finally {
                this.TreeView.EndUpdate();
            }

            if (selected != null && this.FindNode(selected, true) != null) {
                this.SelectedItem = selected;
            }
        }

        public void AddFavoritesNode() {
            if (this.FavoritesNode != null) {
                return;
            }

            var account = new StorageAccount(
                IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.Favorites).CreateAccountInfo(null, null, false),
                StorageAccountType.Favorites);
            var item = IoC.Resolve<ICloudItemFactory>(StorageAccountType.Favorites).CreateAccountItem(account);

            this.FavoritesNode = new TreeNode(item.Name) { Tag = item };
            SetImage(this.FavoritesNode, StorageAccountType.Favorites.ToString());
            this.TreeView.Nodes.Insert(0, this.FavoritesNode);
        }

        public void RemoveFavoritesNode() {
            if (this.FavoritesNode != null) {
                this.FavoritesNode.Remove();
                this.FavoritesNode = null;
            }
        }

        /// <summary>
        /// One child per favourite; selecting one redirects to the item it stands for.
        /// </summary>
        public void InitFavorites() {
            if (this.FavoritesNode == null) {
                return;
            }

            this.TreeView.BeginUpdate();
            try {
                this.FavoritesNode.Nodes.Clear();
                foreach (var favorite in IoC.Resolve<IFavoritesManager>().Favorites.ToList()) {
                    var node = new TreeNode(favorite.Name) { Tag = favorite };
                    SetImage(node, GetIconKey(favorite));
                    this.FavoritesNode.Nodes.Add(node);
                }
                this.FavoritesNode.Expand();
            }
            finally {
                this.TreeView.EndUpdate();
            }
        }

        /// <summary>
        /// Searches the whole tree when searchAll is set, else only expanded nodes.
        /// </summary>
        public TreeNode FindNode(ICloudItem item, bool searchAll) {
            return item == null ? null : FindNode(this.TreeView.Nodes, item, searchAll);
        }

        /// <summary>
        /// Reloads the selected node: its cached listing is dropped, its children are loaded
        /// again when it was expanded, and the selection is announced again so the list reloads.
        /// </summary>
        public void Refresh() {
            var node = this.TreeView.SelectedNode;
            var item = this.SelectedItem;
            if (node == null || item == null) {
                return;
            }

            Cache.Remove(CacheHelper.GetCacheKey(item));
            if (IsLoaded(node) && node.Nodes.Count > 0 || node.IsExpanded) {
                this.LoadChildrenAsync(node);
            }

            this.OnSelectedItemChanged(EventArgs.Empty);
        }

        public void ClipCut() {
            if (this.TreeView.SelectedNode != null) {
                this.TreeView.CutNode(this.TreeView.SelectedNode);
            }
        }

        /// <summary>
        /// Forgets what was loaded below the item's node (after a sign-out, for instance).
        /// </summary>
        public void ResetNode(ICloudItem item) {
            this.OnUIThread(() => {
                var node = this.FindNode(item, true);
                if (node == null) {
                    return;
                }

                Cache.Remove(CacheHelper.GetCacheKey(item));
                node.Collapse();
                SetPlaceholder(node);
                if (this.TreeView.SelectedNode == node) {
                    this.OnSelectedItemChanged(EventArgs.Empty);
                }
            });
        }

        protected void OnSelectedItemChanged(EventArgs e) {
            var handler = this.SelectedItemChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        private static TreeNode FindNode(TreeNodeCollection nodes, ICloudItem item, bool searchAll) {
            foreach (TreeNode node in nodes) {
                if (node is HiddenTreeNode) {
                    continue;
                }

                if (node.Tag != null && node.Tag.Equals(item)) {
                    return node;
                }

                if (searchAll || node.IsExpanded) {
                    var found = FindNode(node.Nodes, item, searchAll);
                    if (found != null) {
                        return found;
                    }
                }
            }

            return null;
        }

        private static bool IsLoaded(TreeNode node) {
            return !(node.Nodes.Count == 1 && node.Nodes[0] is HiddenTreeNode);
        }

        private static void SetPlaceholder(TreeNode node) {
            node.Nodes.Clear();
            node.Nodes.Add(new HiddenTreeNode());
        }

        private static void SetImage(TreeNode node, string key) {
            node.ImageIndex = node.SelectedImageIndex = IoC.Resolve<ImageManager>().IndexOfKey(key, true);
        }

        private static string GetIconKey(ICloudItem item) {
            var shellInfo = ListManager.GetShellInfo(item, true, true);
            return shellInfo == null ? null : shellInfo.IconKey;
        }

        private TreeNode CreateNode(ICloudItem item, string iconKey) {
            var node = new TreeNode(item.Name) { Tag = item };
            SetImage(node, iconKey ?? GetIconKey(item));
            SetPlaceholder(node);
            return node;
        }

        private static bool IsTreeItem(ICloudItem item) {
            if (item is IMountItem) {
                return IoC.Resolve<SettingsManager>().Settings.ExpandMountPoints;
            }

            return item is ICloudContainerItem || item is ICloudFolderItem;
        }

        private void OnUIThread(Action action) {
            if (this.TreeView == null || this.TreeView.IsDisposed) {
                return;
            }

            if (this.TreeView.InvokeRequired) {
                this.TreeView.BeginInvoke(action);
            }
            else {
                action();
            }
        }

        /// <summary>
        /// Lists the node's item through its storage manager (or takes the listing ListManager
        /// cached) and replaces the children with its containers and folders, keeping the nodes
        /// that are already there.
        /// </summary>
        private async Task LoadChildrenAsync(TreeNode node) {
            var parent = (ICloudItem)node.Tag;
            var handle = ApplicationHelper.HandleRef;
            List<ICloudItem> items;

            try {
                string cacheKey = CacheHelper.GetCacheKey(parent);
                if (cacheKey == null || !Cache.TryGet(cacheKey, out items)) {
                    bool showHidden = IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems;
                    // As ListManager asks, whose listing shares this cache key.
                    var listBehavior = ListBehavior.Folders | ListBehavior.Files | ListBehavior.IncludePermissions;
                    listBehavior |= showHidden ? ListBehavior.IncludeVersions : ListBehavior.SkipPlaceholders;

                    items = await Task.Run(async () => {
                        var sequence = await IoC.Resolve<IStorageManager>(parent.StorageAccount.Type)
                            .ListAsync(handle, parent, listBehavior, CancellationToken.None);
                        var list = sequence.Distinct().ToList();
                        if (cacheKey != null && (!(parent is ICacheBehavior) || ((ICacheBehavior)parent).IsCacheable)) {
                            Cache.Set(cacheKey, list, TimeSpan.FromMinutes(5));
                        }
                        return list;
                    });
                }
            }
            catch (Exception ex) {
                Log.Exception(ex);
                if (!this.TreeView.IsDisposed) {
                    node.Nodes.Clear();
                }
                return;
            }

            if (this.TreeView.IsDisposed || node.TreeView == null) {
                return;
            }

            var children = items.Where(IsTreeItem).ToList();
            children.Sort(new ListItemComparer(0, false, false));

            // Clear moves the selection off a node it removes: a selected node that comes back
            // is selected again, unannounced, so the shown folder stays.
            var selected = this.TreeView.SelectedNode;
            this.TreeView.AfterSelect -= this.TreeViewAfterSelect;
            this.TreeView.BeginUpdate();
            try {
                var existing = node.Nodes.Cast<TreeNode>().Where(x => x.Tag != null).ToList();
                node.Nodes.Clear();
                foreach (var child in children) {
                    node.Nodes.Add(existing.FirstOrDefault(x => x.Tag.Equals(child)) ?? this.CreateNode(child, null));
                }
                if (selected != null && selected.TreeView != null) {
                    this.TreeView.SelectedNode = selected;
                }
            }
            finally {
                this.TreeView.EndUpdate();
                this.TreeView.AfterSelect += this.TreeViewAfterSelect;
            }
            if (this.TreeView.SelectedNode != selected) {
                this.OnSelectedItemChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Selects an item whose node is not in the tree yet: from its account node down, each
        /// ancestor's node is loaded, and a node the listing did not give is added.
        /// </summary>
        private async void SelectPathAsync(ICloudItem item) {
            var chain = new List<ICloudItem>();
            ICloudItem current = item;
            while (current != null && !(current is ICloudAccountItem)) {
                chain.Insert(0, current);
                current = current.GetParent();
            }

            var node = FindNode(this.TreeView.Nodes, current ?? item, true) ?? this.TreeView.Nodes.Cast<TreeNode>()
                .SelectMany(x => x is GroupTreeNode ? x.Nodes.Cast<TreeNode>() : new[] { x })
                .FirstOrDefault(x => x.Tag is ICloudAccountItem && ((ICloudItem)x.Tag).StorageAccount.Equals(item.StorageAccount));
            if (node == null) {
                return;
            }

            try {
                foreach (var element in chain) {
                    if (!IsLoaded(node)) {
                        await this.LoadChildrenAsync(node);
                    }

                    var child = node.Nodes.Cast<TreeNode>().FirstOrDefault(x => element.Equals(x.Tag));
                    if (child == null) {
                        child = this.CreateNode(element, null);
                        node.Nodes.Add(child);
                    }

                    node.Expand();
                    node = child;
                }
            }
            catch (Exception ex) {
                Log.Exception(ex);
            }

            if (!this.TreeView.IsDisposed && node.TreeView != null) {
                this.TreeView.SelectedNode = node;
            }
        }

        private void TreeViewBeforeExpand(object sender, TreeViewCancelEventArgs e) {
            if (e.Node.Tag is ICloudItem && !IsLoaded(e.Node)) {
                this.LoadChildrenAsync(e.Node);
            }
        }

        private void TreeViewAfterSelect(object sender, TreeViewEventArgs e) {
            this.OnSelectedItemChanged(EventArgs.Empty);
        }

        private void TreeViewBeforeLabelEdit(object sender, NodeLabelEditEventArgs e) {
            var item = e.Node.Tag as ICloudItem;
            if (item == null || !IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanRename(item)) {
                e.CancelEdit = true;
            }
        }

        /// <summary>
        /// The node keeps its text; the rename's change notification reloads the parent's children.
        /// </summary>
        private async void TreeViewAfterLabelEdit(object sender, NodeLabelEditEventArgs e) {
            var item = e.Node.Tag as ICloudItem;
            e.CancelEdit = true;
            if (item != null && !string.IsNullOrEmpty(e.Label) && !string.Equals(item.Name, e.Label, StringComparison.CurrentCulture)) {
                await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).RenameAsync(ApplicationHelper.HandleRef, item, e.Label);
            }
        }

        private void TreeViewMouseUp(object sender, MouseEventArgs e) {
            if (e.Button != MouseButtons.Right) {
                return;
            }

            var node = this.TreeView.GetNodeAt(e.X, e.Y);
            var item = node == null ? null : node.Tag as ICloudItem;
            if (item == null) {
                return;
            }

            this.TreeView.SelectedNode = node;
            var menu = IoC.Resolve<TreeViewContextMenu>();
            menu.Initialize(item, null);
            menu.Show(this.TreeView, new Point(e.X, e.Y));
        }

        private void TreeViewItemDrag(object sender, ItemDragEventArgs e) {
            var node = e.Item as TreeNode;
            var item = node == null ? null : node.Tag as ICloudItem;
            if (e.Button != MouseButtons.Left || item == null || node.Parent == null || !(node.Parent.Tag is ICloudItem)) {
                return;
            }

            var dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            try {
                var value = IoC.Resolve<IStorageManager>(item.StorageAccount.Type)
                    .Drag((ICloudItem)node.Parent.Tag, new[] { item }, DragDropEffects.Copy | DragDropEffects.Move, dataPath);
                if (value != null) {
                    DragSourceHelper.DoDragDrop(this.TreeView, new Point(0, 0), DragDropEffects.Copy | DragDropEffects.Move, dataPath, value);
                }
            }
            catch (Exception ex) {
                Log.Exception(ex);
            }
        }

        private ICloudItem GetDropTarget(int x, int y) {
            var location = this.TreeView.PointToClient(new Point(x, y));
            var node = this.TreeView.GetNodeAt(location);
            this.TreeView.SetHoverNode(node);
            return node == null ? null : node.Tag as ICloudItem;
        }

        private void TreeViewDragEnter(object sender, DragEventArgs e) {
            DropTargetHelper.DragEnter(this.TreeView, e.Data, new Point(e.X, e.Y), e.AllowedEffect);
        }

        private void TreeViewDragOver(object sender, DragEventArgs e) {
            var target = this.GetDropTarget(e.X, e.Y);
            e.Effect = target == null ? DragDropEffects.None :
                IoC.Resolve<IStorageManager>(target.StorageAccount.Type).GetDragDropEffects(e.Data, e.AllowedEffect, target, e.KeyState);
            DropTargetHelper.DragOver(this.TreeView, new Point(e.X, e.Y), e.Effect);
        }

        private void TreeViewDragLeave(object sender, EventArgs e) {
            this.TreeView.SetHoverNode(null);
            DropTargetHelper.DragLeave(this.TreeView);
        }

        private void TreeViewDragDrop(object sender, DragEventArgs e) {
            var target = this.GetDropTarget(e.X, e.Y);
            if (target != null && (e.Effect & (DragDropEffects.Copy | DragDropEffects.Move)) != 0) {
                IoC.Resolve<IStorageManager>(target.StorageAccount.Type).DropAsync(ApplicationHelper.HandleRef, e.Data, e.Effect, target);
            }

            DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), e.Effect);
            this.TreeView.SetHoverNode(null);
        }

        /// <summary>
        /// A created, changed, renamed or deleted container or folder reloads the children of its
        /// parent's node, when that node was loaded.
        /// </summary>
        private void ChangeNotificationReceived(object sender, NotificationEventArgs e) {
            var item = e.Item1;
            if (item == null || !(item is ICloudContainerItem || item is ICloudFolderItem)) {
                return;
            }

            this.OnUIThread(() => {
                var parent = item.GetParent();
                var node = parent == null ? null : this.FindNode(parent, true);
                if (node != null && IsLoaded(node)) {
                    Cache.Remove(CacheHelper.GetCacheKey(parent));
                    this.LoadChildrenAsync(node);
                }
            });
        }
    }
}
