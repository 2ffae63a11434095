/*
 * Shows the children of the folder selected in the hierarchy in a virtual ShellListView and keeps
 * that list in step with later changes. A hierarchy selection change resets the list and
 * increments Timestamp. It then fills Items from Cache or from a storage-manager listing run on a
 * worker task. The control asks for each row through RetrieveVirtualItem, which builds it on
 * demand from Items with shell type, size, date and icon data. Items is the shared state: its
 * indices are the control's row indices, so every sort, selection, add and remove goes through it.
 * Change, clipboard and favorites notifications patch Items and the control in place, while mouse,
 * keyboard, label-edit and drag-drop handlers pass work to the storage manager, context menu and
 * command manager.
 */
namespace TalraRo.CloudXplorer.Infrastructure {
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.CloudXplorer.UI;
    using TalraRo.CloudXplorer.UI.Properties;
    using Appccelerate.EventBroker;
    using Appccelerate.EventBroker.Handlers;
    using TalraRo.CloudXplorer.Common;
    using TalraRo.CloudXplorer.Common.Behaviors;
    using TalraRo.CloudXplorer.Common.Caching;
    using TalraRo.CloudXplorer.Common.Commands;
    using TalraRo.CloudXplorer.Common.Events;
    using TalraRo.CloudXplorer.Common.Favorites;
    using TalraRo.CloudXplorer.Common.Infrastructure;
    using TalraRo.CloudXplorer.Common.Logging;
    using TalraRo.CloudXplorer.Common.Mount;
    using TalraRo.CloudXplorer.Common.Storage;
    using TalraRo.CloudXplorer.Helpers;
    using TalraRo.CloudXplorer.Infrastructure.Events;
    using TalraRo.CloudXplorer.Infrastructure.Menus;

    /// <summary>
    /// Exported under both the interface and the concrete type with a shared creation policy, so
    /// every importer of either contract receives the same instance, and with it the same Items and
    /// ListView.
    /// </summary>
    [Export(typeof(IListManager))]
    [Export(typeof(ListManager))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal class ListManager : IListManager {

        /// <summary>
        /// 10 * 1024 * 1024 = 10,485,760 bytes; an image larger than this never has a thumbnail
        /// queued in CreateListViewItem and keeps its shell icon.
        /// </summary>
        public const int MaxThumbnailSize = 10 * 1024 * 1024; // 10MB

        /// <summary>
        /// Published on the broker topic; raised with true after a successful fill and with false
        /// after a failed load.
        /// </summary>
        [EventPublication("topic://ListManager.Populated")]
        public event EventHandler<ListPopulatedEventArgs> Populated;

        /// <summary>
        /// Raised on each SelectedIndexChanged of the control, and also after favorites or change
        /// notifications so that listeners read the rows again.
        /// </summary>
        [EventPublication("topic://ListManager.SelectedItemsChanged")]
        public event EventHandler SelectedItemsChanged;

        /// <summary>
        /// A plain event, not published on the broker; the IsLoading setter raises it only when the
        /// value actually changes.
        /// </summary>
        public event EventHandler IsLoadingChanged;

        public ShellListView ListView { get; private set; }

        /// <summary>
        /// Incremented on each hierarchy selection change; a load whose captured value no longer
        /// matches is thrown away, so only the latest selection fills the list.
        /// </summary>
        public int Timestamp { get; private set; }

        /// <summary>
        /// Index-aligned with the virtual list: row i of the control is always built from Items[i].
        /// </summary>
        public List<ICloudItem> Items { get; private set; }

        /// <summary>
        /// The folder whose children are listed; null after Reset, and set again only when a load
        /// ends, whether it succeeds or fails.
        /// </summary>
        public ICloudItem Parent { get; private set; }

        /// <summary>
        /// Has no backing field; the flag lives on the control, and the setter raises
        /// IsLoadingChanged only on a real change.
        /// </summary>
        public bool IsLoading {
            get { return this.ListView.IsLoading; }
            set {
                if (this.IsLoading != value) {
                    this.ListView.IsLoading = value;
                    this.OnIsLoadingChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The current sort; these start at the defaults 0/false/false and are applied to each new
        /// load as well as to SortItems.
        /// </summary>
        public int SortIndex { get; private set; }

        public bool SortDescending { get; private set; }

        public bool SortAlphabetically { get; private set; }

        /// <summary>
        /// Maps the control's selected indices to Items. An index outside Items becomes null and is
        /// then removed by OfType, so indices {1, 7} with five items yield only Items[1].
        /// </summary>
        public ICloudItem[] SelectedItems {
            get {
                return this.ListView.GetSelectedIndices()
                    .Select(x => (x >= 0 && x < this.Items.Count) ? this.Items[x] : null)
                    .OfType<ICloudItem>().ToArray();
            }
            // The selection is always cleared first, so assigning null clears it. Items that are
            // not in Items are skipped.
            set {
                this.ListView.SelectedIndices.Clear();
                if (value != null) {
                    this.ListView.BeginUpdate();
                    try {
                        foreach (var item in value) {
                            int index = this.Items.IndexOf(item);
                            if (index >= 0) {
                                this.ListView.SelectedIndices.Add(index);
                            }
                        }
                    }
                    finally {
                        // Runs even when adding a selection throws: the first selected row is
                        // scrolled into view before the update is closed.
                        if (this.ListView.SelectedIndices.Count > 0) {
                            this.ListView.EnsureVisible(this.ListView.SelectedIndices[0]);
                        }

                        this.ListView.EndUpdate();
                    }
                }
            }
        }

        /// <summary>
        /// Consumed by the next successful fill: it is applied only when the new listing has rows,
        /// then set to null. A failed load leaves it set.
        /// </summary>
        public ICloudItem[] SelectItemsAfterPopulate { get; set; }

        /// <summary>
        /// Must run before any other member, since it sets ListView and creates Items; it hooks
        /// every control event this class handles.
        /// </summary>
        public void Initialize(ShellListView listView) {
            if (listView == null) {
                throw new ArgumentNullException("listView");
            }

            this.ListView = listView;

            // Registers this instance with the event broker, which the attributed publications and
            // the HierarchyManager subscription further down depend on.
            IoC.Resolve<Common.Events.IEventBroker>().Register(this);

            this.ListView.RetrieveVirtualItem += this.ListViewRetrieveVirtualItem;
            this.ListView.SearchForVirtualItem += this.ListViewSearchForVirtualItem;
            this.ListView.MouseDoubleClick += this.ListViewMouseDoubleClick;
            this.ListView.ColumnClick += this.ListViewColumnClick;
            this.ListView.SelectedIndexChanged += this.ListViewSelectedIndexChanged;
            this.ListView.AfterLabelEdit += this.ListViewAfterLabelEdit;
            this.ListView.BeforeLabelEdit += this.ListViewBeforeLabelEdit;
            this.ListView.KeyDown += this.ListViewKeyDown;
            this.ListView.DragEnter += this.ListViewDragEnter;
            this.ListView.DragLeave += this.ListViewDragLeave;
            this.ListView.DragOver += this.ListViewDragOver;
            this.ListView.DragDrop += this.ListViewDragDrop;
            this.ListView.ItemDrag += this.ListViewItemDrag;
            this.ListView.MouseUp += this.ListViewMouseUp;
            this.ListView.MouseDown += this.ListViewMouseDown;
            this.ListView.KeyUp += this.ListViewKeyUp;

            this.Items = new List<ICloudItem>();

            // These notifiers call back independently of the list; each handler first checks that
            // the control is still alive.
            IoC.Resolve<IChangeNotifier>().Received += this.ChangeNotificationReceivedLV;
            IoC.Resolve<ClipboardChangeNotifier>().ClipboardChanged += this.ClipboardChanged;
            IoC.Resolve<IFavoritesManager>().FavoritesChanged += this.FavoritesChanged;
        }

        /// <summary>
        /// Empties the control before Items, so VirtualListSize is already zero when the list that
        /// backs it is cleared; the single-row cache is dropped so no stale row can be served.
        /// </summary>
        public void Reset() {
            this.ListView.ErrorMessage = null;
            this.ListView.DeleteAllItems();
            this.ListView.VirtualListSize = 0;
            this.ListView.ClearCache();
            this.Items.Clear();
            this.Parent = null;
        }

        public void Invalidate() {
            this.ListView.Invalidate();
        }

        /// <summary>
        /// Indices outside Items are ignored, so a redraw request for a row that has since gone
        /// does nothing.
        /// </summary>
        public void RedrawItem(int index) {
            if (index >= 0 && index < this.Items.Count) {
                this.ListView.RedrawItems(index, index, true);
            }
        }

        /// <summary>
        /// Marks each selected row as cut on the control inside one BeginUpdate/EndUpdate pair;
        /// ClipboardChanged clears these marks again.
        /// </summary>
        public void ClipCut() {
            this.ListView.BeginUpdate();
            try {
                foreach (int selIndex in this.ListView.GetSelectedIndices()) {
                    this.ListView.CutItem(this.ListView.Items[selIndex]);
                }
            }
            finally {
                this.ListView.EndUpdate();
            }
        }

        /// <summary>
        /// Does nothing while loading or when the requested sort equals the current one. The
        /// selection is saved as objects, not indices, because sorting moves rows; it is restored
        /// by object afterwards.
        /// </summary>
        public void SortItems(int sortIndex, bool sortDesc, bool sortMethod, bool setIcon = true) {
            if (this.IsLoading) {
                return;
            }

            // A second click on the same column flips sortDesc in ListViewColumnClick, so this
            // check does not stop it.
            if (this.SortIndex == sortIndex && this.SortDescending == sortDesc && this.SortAlphabetically == sortMethod) {
                return;
            }

            ApplicationHelper.SetWaitCursor(true);
            try {
                this.SortIndex = sortIndex;
                this.SortDescending = sortDesc;
                this.SortAlphabetically = sortMethod;

                var selectedItems = this.SelectedItems;
                try {
                    this.Items.Sort(new ListItemComparer(sortIndex, sortDesc, sortMethod));

                    if (setIcon) {
                        this.ListView.SetSortIcon(sortIndex, sortDesc ? SortOrder.Descending : SortOrder.Ascending);
                    }

                    // The cached row was built for an index that may now hold a different item.
                    this.ListView.ClearCache();
                }
                finally {
                    // Restored in finally, so the selection survives even a comparer that throws;
                    // Invalidate then repaints every row.
                    this.SelectedItems = selectedItems;
                    this.ListView.Invalidate();
                }
            }
            finally {
                ApplicationHelper.SetWaitCursor(false);
            }
        }

        /// <summary>
        /// Builds the row for Items[index]; small is true in every view except LargeIcon. A known
        /// thumbnail key replaces the shell icon, and an image without one is queued for a
        /// thumbnail.
        /// </summary>
        private ListViewItem CreateListViewItem(ICloudItem item, int index, bool small) {
            var listViewItem = new ListViewItem { Tag = item };

            string thumbnailKey = null;

            // Because of short-circuiting, TryGetValue runs only for large, image, thumbnails-on
            // rows. Otherwise thumbnailKey stays null and the shell icon is used. An image over
            // MaxThumbnailSize is never queued.
            if (!small && ImageHelper.IsImage(item) && IoC.Resolve<SettingsManager>().Settings.ShowThumbnails &&
                (!IoC.Resolve<ThumbnailManager>().Thumbnails.TryGetValue(item, out thumbnailKey) && item.Size <= MaxThumbnailSize)) {
                IoC.Resolve<ThumbnailManager>().QueueThumbnail(item, index);
            }

            // needIcon is true only when no thumbnail exists, so a shell icon is loaded into
            // ImageManager only when it will be shown.
            var shellInfo = ListManager.GetShellInfo(item, thumbnailKey == null, small);
            if (shellInfo != null) {
                listViewItem.Text = item.Name;

                // Links use the key with "L" appended, the same key GetShellInfo stores the link
                // icon under.
                var iconKey = thumbnailKey;
                if (string.IsNullOrEmpty(iconKey)) {
                    iconKey = shellInfo.IconKey;
                    if (item.IsLink) {
                        iconKey += "L";
                    }
                }
                listViewItem.ImageIndex = IoC.Resolve<ImageManager>().IndexOfKey(iconKey, small);

                // Containers and folders get no tooltip. For other items, the literal
                // backslash-r-backslash-n in the ItemInfoTip resource becomes a real line break,
                // and a missing size reads as Resources.Unknown.
                listViewItem.ToolTipText = item is ICloudContainerItem || item is ICloudFolderItem ? null : string.Format(
                    System.Globalization.CultureInfo.CurrentCulture,
                    Resources.ItemInfoTip.Replace("\\r\\n", Environment.NewLine),
                    item.Name,
                    shellInfo.TypeName,
                    string.IsNullOrEmpty(shellInfo.Size) ? Resources.Unknown : shellInfo.Size,
                    shellInfo.LastModified);

                // Tag keeps the type name once it is known; UpdateItem clears it so the name is
                // worked out again.
                if (item.Tag == null) {
                    item.Tag = shellInfo.TypeName;
                }
            }
            else {
                // When shell info could not be read, the row shows only the name, also as its
                // tooltip, with no icon.
                listViewItem.Text = listViewItem.ToolTipText = item.Name;
                listViewItem.ImageIndex = -1;
            }

            // Sub-items for the size, modified and type columns are always added, empty when a
            // value is missing, so the column count stays fixed.
            listViewItem.SubItems.AddRange(new[] {
                    shellInfo == null || shellInfo.Size == null ? string.Empty : shellInfo.Size,
                    shellInfo == null || shellInfo.LastModified == null ? string.Empty : shellInfo.LastModified,
                    shellInfo == null || shellInfo.TypeName == null ? string.Empty : shellInfo.TypeName
                });

            // Columns after the fourth come from the item's storage manager, with column 4 asking
            // for value 0 and column 5 for value 1; a value that is not a string shows empty.
            for (int i = 4; i < this.ListView.Columns.Count; i++) {
                var value = IoC.Resolve<IStorageManager>(item.StorageAccount.Type).GetColumnValue(item, i - 4) as string;
                listViewItem.SubItems.Add(value ?? string.Empty);
            }

            // Posted to the UI queue rather than run here, so the cut mark is set after the
            // control has taken this row.
            if (item.IsGhost) {
                this.ListView.BeginInvoke(
                    (MethodInvoker)(() => {
                        this.ListView.CutItem(index);
                    })
                );
            }

            return listViewItem;
        }

        /// <summary>
        /// Left-button drags only. The storage manager prepares the selection under a fresh
        /// temporary path, a GUID in "N" form with 32 hex digits and no dashes. A null result
        /// starts no drag, and any exception is logged and dropped.
        /// </summary>
        private void ListViewItemDrag(object sender, ItemDragEventArgs e) {
            if (e.Button == MouseButtons.Left) {
                var root = this.Parent;

                var dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

                try {
                    var storageManager = IoC.Resolve<IStorageManager>(root.StorageAccount.Type);

                    var value = storageManager
                        .Drag(root, this.SelectedItems.ToArray(), DragDropEffects.Copy | DragDropEffects.Move, dataPath);

                    if (value != null) {
                        DragSourceHelper.DoDragDrop(this.ListView, new System.Drawing.Point(0, 0),
                            DragDropEffects.Copy | DragDropEffects.Move, dataPath, value);
                    }
                }
                catch (Exception ex) {
                    Log.Exception(ex);
                }
            }
        }

        /// <summary>
        /// The Apps key opens the context menu for the current folder and selection at the focused
        /// row's label; every other key is handed back as unhandled.
        /// </summary>
        private void ListViewKeyUp(object sender, KeyEventArgs e) {
            e.Handled = true;
            if (e.KeyData == Keys.Apps) {
                if (this.Parent != null && this.SelectedItems != null) {
                    // ListView.Location is relative to its parent, so the parent's location is
                    // added when that parent is not the main form; only one level of nesting is
                    // covered.
                    var p = this.ListView.Location;
                    if (this.ListView.Parent != ApplicationHelper.MainForm) {
                        p.Offset(this.ListView.Parent.Location);
                    }

                    if (this.ListView.FocusedItem != null) {
                        var bounds = this.ListView.FocusedItem.GetBounds(ItemBoundsPortion.Label);
                        // Points at the label's left edge at half its height: label bounds at (40,
                        // 100) with height 16 move the point by (40, 108).
                        p.Offset(bounds.X, bounds.Y + bounds.Height / 2);
                    }

                    IoC.Resolve<ListViewContextMenu>().Initialize(this.Parent, this.SelectedItems);
                    IoC.Resolve<ListViewContextMenu>().Show(ApplicationHelper.MainForm, p);
                }
            }
            else {
                e.Handled = false;
            }
        }

        /// <summary>
        /// Both steps use the row under the pointer. LabelEdit is worked out again on every press,
        /// so it is off after a right click or a click on empty space.
        /// </summary>
        private void ListViewMouseDown(object sender, MouseEventArgs e) {
            // A plain click on a row of a multiple selection selects that row alone. Mono's list
            // (with LabelEdit) would deselect the others while it walks the selection, and fail.
            var item = this.ListView.GetItemAt(e.X, e.Y);
            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && item != null && item.Selected && this.ListView.SelectedIndices.Count > 1) {
                this.ListView.SelectedIndices.Clear();
            }

            // Mono begins a label edit on any click of a selected row and ends one that is refused
            // with DoEvents, which runs this click's mouse-up inside its mouse-down, and fails. Only
            // a left click on a row that can be renamed edits it; the rename commands turn it on.
            var cloudItem = item == null ? null : item.Tag as ICloudItem;
            this.ListView.LabelEdit = e.Button == MouseButtons.Left && cloudItem != null && IoC.Resolve<IStorageManager>(cloudItem.StorageAccount.Type).CanRename(cloudItem);
        }

        /// <summary>
        /// A right click opens the context menu for the current folder and selection at the click
        /// point, converted to main-form coordinates; nothing opens when no folder is shown.
        /// </summary>
        private void ListViewMouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right) {
                if (this.Parent != null) {
                    IoC.Resolve<ListViewContextMenu>().Initialize(this.Parent, this.SelectedItems);

                    var p = new System.Drawing.Point(e.X, e.Y);
                    p.Offset(this.ListView.Location);
                    if (this.ListView.Parent != ApplicationHelper.MainForm) {
                        p.Offset(this.ListView.Parent.Location);
                    }

                    IoC.Resolve<ListViewContextMenu>().Show(ApplicationHelper.MainForm, p);
                }
            }
        }

        /// <summary>
        /// The drop target is the row under the pointer unless that row is a blob, in which case it
        /// is the shown folder. DropAsync is started without waiting. DropTargetHelper.Drop and the
        /// hover reset run for every drop, even one with no copy or move effect.
        /// </summary>
        private void ListViewDragDrop(object sender, DragEventArgs e) {
            if ((e.Effect & DragDropEffects.Move) != 0 || (e.Effect & DragDropEffects.Copy) != 0) {
                var location = this.ListView.PointToClient(new System.Drawing.Point(e.X, e.Y));
                var item = this.ListView.GetItemAt(location.X, location.Y);
                var target = this.Parent;
                if (item != null) {
                    var cloudItem = (ICloudItem)item.Tag;
                    if (!(cloudItem is ICloudBlobItem)) {
                        target = cloudItem;
                    }
                }

                IoC.Resolve<IStorageManager>(target.StorageAccount.Type)
                    .DropAsync(ApplicationHelper.HandleRef, e.Data, e.Effect, target);
            }

            DropTargetHelper.Drop(e.Data, new System.Drawing.Point(e.X, e.Y), e.Effect);
            this.ListView.SetHoverItem(null);
        }

        /// <summary>
        /// Picks the target the same way as the drop. A row with no Tag gives no target, a blob row
        /// falls back to the shown folder, and empty space gives the shown folder. The storage
        /// manager then decides the effect from the data, allowed effects and key state.
        /// </summary>
        private void ListViewDragOver(object sender, DragEventArgs e) {
            var location = this.ListView.PointToClient(new System.Drawing.Point(e.X, e.Y));

            ICloudItem target = null;
            var item = this.ListView.GetItemAt(location.X, location.Y);
            if (item != null && item.Tag == null) {
                this.ListView.SetHoverItem(null);
            }
            else {
                if (item != null) {
                    // Scrolls the hovered row into view, so dragging near the edge of the list
                    // reaches hidden rows.
                    item.EnsureVisible();

                    target = (ICloudItem)item.Tag;
                    this.ListView.SetHoverItem(item);

                    if (target is ICloudBlobItem) {
                        target = this.Parent;
                    }
                }
                else {
                    if (this.Parent != null) {
                        target = this.Parent;
                    }

                    this.ListView.SetHoverItem(null);
                }
            }

            if (target != null) {
                e.Effect = IoC.Resolve<IStorageManager>(target.StorageAccount.Type)
                    .GetDragDropEffects(e.Data, e.AllowedEffect, target, e.KeyState);
            }
            else {
                e.Effect = DragDropEffects.None;
            }

            if (e.Effect != DragDropEffects.None) {
                DropTargetHelper.DragOver(
                    this.ListView,
                    new System.Drawing.Point(e.X, e.Y),
                    e.Effect,
                    (e.Effect & DragDropEffects.Copy) == DragDropEffects.Copy ?
                        Resources.CopyDropDescription : Resources.MoveDropDescription,
                    target.Name);
            }
            else {
                DropTargetHelper.DragOver(this.ListView, new System.Drawing.Point(e.X, e.Y), e.Effect);
            }
        }

        private void ListViewDragLeave(object sender, EventArgs e) {
            this.ListView.SetHoverItem(null);
            DropTargetHelper.DragLeave(this.ListView);
        }

        private void ListViewDragEnter(object sender, DragEventArgs e) {
            DropTargetHelper.DragEnter(this.ListView, e.Data, new System.Drawing.Point(e.X, e.Y), e.AllowedEffect);
        }

        /// <summary>
        /// Cancels the edit for items the storage manager cannot rename. For blobs, it selects the
        /// name without its extension in the edit box.
        /// </summary>
        private void ListViewBeforeLabelEdit(object sender, LabelEditEventArgs e) {
            // Mono's virtual list gives -1 here (it seeks the edited row among rows retrieved
            // anew); the row edited is the focused one, as the rename commands and clicks start it.
            var item = this.Items[e.Item >= 0 ? e.Item : this.ListView.FocusedItem.Index];
            if (item == null || !IoC.Resolve<IStorageManager>(item.StorageAccount.Type).CanRename(item)) {
                e.CancelEdit = true;
                return;
            }

            if (item is ICloudBlobItem) {
                string extension = null;
                try {
                    // GetExtension throws ArgumentException for names with invalid path
                    // characters; extension then stays null and the whole name remains selected.
                    extension = System.IO.Path.GetExtension(item.Name);
                }
                catch (ArgumentException) {
                }

                // For "photo.jpg", the name has 9 characters and the extension ".jpg" has 4, so
                // characters 0 to 5, "photo", are selected. For ".profile" the extension is the
                // whole name, the difference is 0 and nothing changes.
                if (!string.IsNullOrEmpty(extension) && item.Name.Length - extension.Length > 0) {
                    var hwnd = this.ListView.GetEditControl();
                    if (hwnd.Handle != IntPtr.Zero) {
                        // EM_SETSEL
                        NativeMethods.SendMessage(hwnd, 0xB1, 0, new IntPtr(item.Name.Length - extension.Length));
                    }
                }
            }
        }

        /// <summary>
        /// Renames through the storage manager only when the cleaned label is non-empty and differs
        /// from the current name. Setting CancelEdit means the control does not write the typed
        /// text into the row itself; the row is redrawn from Items.
        /// </summary>
        private async void ListViewAfterLabelEdit(object sender, LabelEditEventArgs e) {
            // Mono's edit box in the icon views is multi-line and hands Return back as a line break.
            var label = e.Label == null ? null : e.Label.Replace("\r", string.Empty).Replace("\n", string.Empty);
            if (!(e.CancelEdit || string.IsNullOrEmpty(label))) {
                var item = this.Items[e.Item];
                // The comparison is case-sensitive in the current culture, so changing only the
                // letter case still triggers a rename.
                if (item != null && !string.Equals(item.Name, label, StringComparison.CurrentCulture)) {
                    var renamed = await IoC.Resolve<IStorageManager>(item.StorageAccount.Type).RenameAsync(ApplicationHelper.HandleRef, item, label);
                    if (renamed) {
                        this.ListView.Invalidate();
                    }
                }
            }

            e.CancelEdit = true;
        }

        /// <summary>
        /// The command manager sees each key first, with the shown folder and selection; a true
        /// result means a command took the key and it is swallowed. Otherwise only Ctrl+A is
        /// handled here.
        /// </summary>
        private void ListViewKeyDown(object sender, KeyEventArgs e) {
            if (this.Parent != null && KeyboardCommandManager.ProcessAsync(e.KeyData, new CommandState(this.Parent, this.SelectedItems))) {
                e.Handled = true;
                e.SuppressKeyPress = true;
                return;
            }

            e.Handled = true;
            switch (e.KeyData) {

                case Keys.A | Keys.Control:
                    this.ListView.SelectAllItems();
                    break;

                default:
                    e.Handled = false;
                    break;

            }
        }

        private void ListViewSelectedIndexChanged(object sender, EventArgs e) {
            this.OnSelectedItemsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Clicking the sorted column flips the direction, and any other column starts ascending;
        /// the alphabetical flag is kept. Sorted ascending on 1, a click on 1 gives descending, and
        /// a click on 2 gives ascending.
        /// </summary>
        private void ListViewColumnClick(object sender, ColumnClickEventArgs e) {
            int newIndex = e.Column;

            var newSortDesc = this.SortIndex == newIndex ? !this.SortDescending : false;
            var newSortMethod = this.SortAlphabetically;

            this.SortItems(newIndex, newSortDesc, newSortMethod, true);
        }

        /// <summary>
        /// A double click on a row acts like Return on the focused item, going through the same
        /// command path as the keyboard.
        /// </summary>
        private void ListViewMouseDoubleClick(object sender, MouseEventArgs e) {
            if (this.ListView.FocusedItem != null && this.ListView.FocusedItem.Tag is ICloudItem) {
                KeyboardCommandManager.ProcessAsync(Keys.Return, new CommandState(
                    this.Parent,
                    new[] { (ICloudItem)this.ListView.FocusedItem.Tag }
                ));
            }
        }

        /// <summary>
        /// Type-ahead search: a case-insensitive prefix match on Name, skipping null names. Down
        /// searches from StartIndex to the end, then wraps from 0. Up searches from StartIndex down
        /// to 0, then wraps from the end. With five items and StartIndex 3, Down checks 3, 4, 0, 1,
        /// 2. No match gives -1.
        /// </summary>
        private void ListViewSearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e) {
            if (this.Items == null || this.Items.Count == 0) {
                e.Index = -1;
                return;
            }

            if (e.Direction == SearchDirectionHint.Down) {
                for (int i = e.StartIndex; i < this.Items.Count; i++) {
                    if (this.Items[i].Name != null && this.Items[i].Name.StartsWith(e.Text, StringComparison.CurrentCultureIgnoreCase)) {
                        e.Index = i;
                        return;
                    }
                }

                for (int i = 0; i < e.StartIndex; i++) {
                    if (this.Items[i].Name != null && this.Items[i].Name.StartsWith(e.Text, StringComparison.CurrentCultureIgnoreCase)) {
                        e.Index = i;
                        return;
                    }
                }
            }
            else if (e.Direction == SearchDirectionHint.Up) {
                for (int i = e.StartIndex; i >= 0; i--) {
                    if (this.Items[i].Name != null && this.Items[i].Name.StartsWith(e.Text, StringComparison.CurrentCultureIgnoreCase)) {
                        e.Index = i;
                        return;
                    }
                }

                for (int i = this.Items.Count - 1; i > e.StartIndex; i--) {
                    if (this.Items[i].Name != null && this.Items[i].Name.StartsWith(e.Text, StringComparison.CurrentCultureIgnoreCase)) {
                        e.Index = i;
                        return;
                    }
                }
            }

            e.Index = -1;
        }

        /// <summary>
        /// Serves the control's single-row cache first, otherwise builds the row from Items and
        /// caches it. An index outside Items gets a blank row with one empty sub-item per column
        /// after the first, so six columns give five.
        /// </summary>
        private void ListViewRetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e) {
            if (this.ListView.CacheItem != null && e.ItemIndex == this.ListView.CacheIndex) {
                e.Item = this.ListView.CacheItem;
                return;
            }

            if (e.ItemIndex >= 0 && e.ItemIndex < this.Items.Count) {
                var item = this.Items[e.ItemIndex];
                var lvItem = this.CreateListViewItem(item, e.ItemIndex, this.ListView.View != View.LargeIcon);
                e.Item = lvItem;

                this.ListView.Cache(lvItem, e.ItemIndex);
                return;
            }

            e.Item = new ListViewItem();
            e.Item.SubItems.AddRange(Enumerable.Range(1, this.ListView.Columns.Count - 1).Select(x => string.Empty).ToArray());
        }

        /// <summary>
        /// The delegate is copied to a local before the null check, so an unsubscribe between the
        /// check and the call cannot leave a null to invoke.
        /// </summary>
        protected void OnIsLoadingChanged(EventArgs e) {
            var handler = this.IsLoadingChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        protected void OnListPopulated(ListPopulatedEventArgs e) {
            var handler = this.Populated;
            if (handler != null) {
                handler(this, e);
            }
        }

        protected void OnSelectedItemsChanged(EventArgs e) {
            var handler = this.SelectedItemsChanged;
            if (handler != null) {
                handler(this, e);
            }
        }

        /// <summary>
        /// Acts only while the favorites account itself is shown. It syncs Items with the favorites
        /// list: first removes rows that are no longer favorites, then appends new ones. The loop
        /// walks a copy because RemoveItem changes Items.
        /// </summary>
        private void FavoritesChanged(object sender, EventArgs e) {
            if (this.ListView == null || this.ListView.IsDisposed) {
                return;
            }

            if (this.Parent != null && this.Parent.StorageAccount.Type == StorageAccountType.Favorites && this.Parent is ICloudAccountItem) {
                var favorites = IoC.Resolve<IFavoritesManager>().Favorites;

                foreach (var item in new List<ICloudItem>(this.Items)) {
                    if (!favorites.Contains(item)) {
                        this.RemoveItem(item);
                    }
                }

                foreach (var favorite in favorites) {
                    if (!this.Items.Contains(favorite)) {
                        this.AddItem(favorite);
                    }
                }

                // A renamed favourite is built anew, and the status bar reads the rows again.
                this.ListView.ClearCache();
                this.OnSelectedItemsChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// A clipboard change ends any earlier cut, so every cut mark on the control is cleared.
        /// </summary>
        private void ClipboardChanged(object sender, EventArgs e) {
            if (this.ListView == null || this.ListView.IsDisposed) {
                return;
            }

            this.ListView.ClearCutItems();
        }

        /// <summary>
        /// Drops the cached listing of the affected folder on whatever thread calls in. It then
        /// acts only on changes to the shown folder itself or its direct children in the same
        /// account. When called off the UI thread it posts itself back, so the cache removal runs a
        /// second time there.
        /// </summary>
        private void ChangeNotificationReceivedLV(object sender, NotificationEventArgs e) {
            // Need to test these conditions on the UI thread
            if (this.ListView.IsDisposed || !this.ListView.IsHandleCreated) {
                return;
            }

            if (e.Item1 != null) {
                // The listing cached for the item's folder (or for the folder whose children
                // changed) is dropped, whichever folder is shown: the source and target of a move or drop.
                Cache.Remove(CacheHelper.GetCacheKey(e.Event == NotificationEvent.ChildrenChanged ? e.Item1 : e.Item1.GetParent()));
            }

            if (this.Parent == null || e.Item1 == null) {
                return;
            }

            var item = e.Item1;
            var parent = this.Parent;

            // Mount point views and folders of other accounts ignore the change.
            if (parent is IMountPoint || parent is IMountItem || !parent.StorageAccount.Equals(item.StorageAccount)) {
                return;
            }

            var itemParent = item.GetParent();
            // The static Equals also accepts a null parent of the item. A change to a grandchild
            // or deeper is ignored.
            if (!Equals(parent, item) && !parent.Equals(itemParent)) {
                return;
            }

            // If the call comes from a different thread, invoke the method to receive on the UI thread
            if (this.ListView.InvokeRequired) {
                this.ListView.BeginInvoke(
                    (MethodInvoker)(() => {
                        this.ChangeNotificationReceivedLV(sender, e);
                    })
                );
                return;
            }

            int index = -1;

            // A change or replacement of the shown folder itself only swaps the Parent reference;
            // its rows stay as they are.
            if (Equals(parent, item)) {
                if (e.Event == NotificationEvent.ItemChanged || e.Event == NotificationEvent.ItemReplaced) {
                    this.Parent = item;
                    return;
                }
            }

            switch (e.Event) {

                // A deleted item that was not listed returns here, before any repaint or cache
                // removal.
                case NotificationEvent.ItemDeleted:
                    index = this.RemoveItem(item);
                    if (index < 0) {
                        return;
                    }
                    break;

                case NotificationEvent.ItemChanged:
                case NotificationEvent.ItemReplaced:
                    // Item2 is the replacement object; UpdateItem stores it in the old item's slot
                    // when it is given.
                    index = this.UpdateItem(item, e.Item2);
                    break;

                case NotificationEvent.ItemCreated:
                    // UpdateItem appends a new item, or refreshes the existing row when the
                    // created item is already listed.
                    index = this.UpdateItem(item);
                    break;

                default:
                    return;

            }

            // Reading ListView.Items[index] in virtual mode asks RetrieveVirtualItem for the row;
            // when the index maps to a row only its bounds are repainted, otherwise the whole list
            // is.
            if (index >= 0 && index < this.ListView.Items.Count) {
                var listViewItem = this.ListView.Items[index];
                if (listViewItem != null) {
                    this.ListView.Invalidate(listViewItem.Bounds);
                }
            }
            else {
                this.ListView.Invalidate();
            }

            // Items now differs from the cached listing of the shown folder, so that entry is
            // dropped and the next visit lists the folder again.
            Cache.Remove(CacheHelper.GetCacheKey(this.Parent));

            // The status bar reads the changed rows again.
            this.OnSelectedItemsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Runs on the publisher's thread. It resets the list, takes a new Timestamp and reads the
        /// selected item; a null item leaves the list empty. A cache hit fills the list at once,
        /// otherwise the list is filled after an awaited load, and a failure shows its message in
        /// the list.
        /// </summary>
        [EventSubscription("topic://HierarchyManager.SelectedItemChanged", typeof(OnPublisher))]
        public async void HierarchySelectedItemChanged(object sender, EventArgs e) {
            this.Reset();

            // If A gets stamp 1 and starts loading, then B is selected and gets stamp 2, then when
            // A's load returns, 1 no longer equals 2 and A's result is discarded.
            int currentStamp = ++this.Timestamp;

            var item = IoC.Resolve<HierarchyManager>().SelectedItem;
            if (item == null) {
                return;
            }

            this.IsLoading = true;

            this.ListView.ErrorMessage = null;

            List<ICloudItem> items = null;
            // Reads the captured items variable, which the cache lookup or the load assigns before
            // the call. It sorts by the current settings, since the cached or loaded order may be
            // older than the sort.
            Action changeSelection = () => {
                this.Parent = item;

                this.Items.Clear();
                if (items.Count > 0) {
                    items.Sort(new ListItemComparer(this.SortIndex, this.SortDescending, this.SortAlphabetically));

                    this.Items.AddRange(items);
                    // Items is filled before VirtualListSize grows, so every row the control then
                    // asks for exists.
                    this.ListView.VirtualListSize = items.Count;

                    if (this.SelectItemsAfterPopulate != null) {
                        this.SelectedItems = this.SelectItemsAfterPopulate;
                    }
                }

                this.IsLoading = false;
                this.ListView.Invalidate();

                this.SelectItemsAfterPopulate = null;

                this.OnListPopulated(new ListPopulatedEventArgs(true));

                // Both the cache path and the load path end the wait cursor here.
                ApplicationHelper.SetWaitCursor(false);
            };

            ApplicationHelper.SetWaitCursor(true);

            // Items that do not implement ICacheBehavior count as cacheable; a null cache key
            // skips the lookup.
            if (!(item is ICacheBehavior) || ((ICacheBehavior)item).IsCacheable) {
                string cacheKey = CacheHelper.GetCacheKey(item);
                if (cacheKey != null && Cache.TryGet(cacheKey, out items)) {
                    changeSelection();
                    return;
                }
            }

            try {
                items = await this.LoadItemsAsync(item);

                if (currentStamp == this.Timestamp) {
                    changeSelection();
                }
            }
            catch (Exception ex) {
                // A disposed list means its window is gone, so the error is not shown.
                if (this.ListView.IsDisposed) {
                    return;
                }

                if (currentStamp == this.Timestamp) {
                    this.Parent = item;
                    this.Items.Clear();

                    // An AggregateException shows its first inner exception's message instead of
                    // the generic wrapper text.
                    this.ListView.ErrorMessage = (ex is AggregateException ? ex.InnerException : ex).Message;

                    this.IsLoading = false;
                    this.ListView.Invalidate();

                    this.OnListPopulated(new ListPopulatedEventArgs(false));

                    ApplicationHelper.SetWaitCursor(false);
                }
            }
        }

        /// <summary>
        /// Fills a ShellInfo for the item, using Directory attributes for containers and folders
        /// and Normal for other items. Containers always get the "harddrive" key and their own
        /// Type. Other items get their shell icon added to ImageManager under the key, with "L" for
        /// links. Any non-critical exception gives null.
        /// </summary>
        internal static ShellInfo GetShellInfo(ICloudItem item, bool needIcon, bool smallIcon, bool returnIcon = false) {
            var shellInfo = new ShellInfo {
                Attributes = ShellInfoAttributes.TypeName | ShellInfoAttributes.Icon | ShellInfoAttributes.DisplayName | ShellInfoAttributes.UseFileAttributes | ShellInfoAttributes.SysIconIndex | ShellInfoAttributes.Size | ShellInfoAttributes.LastModified,
                FileAttributes = (item is ICloudContainerItem || item is ICloudFolderItem) ? System.IO.FileAttributes.Directory : System.IO.FileAttributes.Normal,
            };

            if (smallIcon) {
                shellInfo.Attributes |= ShellInfoAttributes.SmallIcon;
            }

            try {
                ShellInfoHelper.GetShellInfo(item, shellInfo);
                var imageManager = IoC.Resolve<ImageManager>();

                if (item is ICloudContainerItem) {
                    shellInfo.TypeName = item.Type;
                    shellInfo.IconKey = "harddrive";

                    if (returnIcon) {
                        shellInfo.Icon = ShellInfoHelper.GetHardDriveIcon(smallIcon);
                    }
                }
                else {
                    var key = shellInfo.IconKey;
                    if (needIcon && !string.IsNullOrEmpty(key)) {
                        if (item.IsLink) {
                            key += "L";
                        }

                        // The icon is loaded when the caller wants it back or ImageManager lacks
                        // the key. With returnIcon the caller receives the icon; otherwise it is
                        // disposed once added.
                        if (returnIcon || !imageManager.ContainsKey(key, smallIcon)) {
                            var icon = ShellInfoHelper.GetIcon(shellInfo.IconKey, smallIcon, item.IsLink);
                            if (icon != null) {
                                imageManager.AddImage(icon, key, smallIcon);
                                if (returnIcon) {
                                    shellInfo.Icon = icon;
                                }
                                else {
                                    icon.Dispose();
                                }
                            }
                        }
                    }
                }

                return shellInfo;
            }
            catch (Exception ex) {
                // Only these four exceptions escape; any other ends in the null return, and
                // CreateListViewItem then builds a name-only row.
                if (ex is System.Threading.ThreadAbortException || ex is StackOverflowException || ex is OutOfMemoryException || ex is AccessViolationException) {
                    throw;
                }
            }

            return null;
        }

        /// <summary>
        /// Lists on a thread-pool task. Distinct removes duplicate items by their equality, the
        /// list is cached for five minutes, then sorted by the current sort read on the worker
        /// thread. Errors are logged and rethrown to HierarchySelectedItemChanged.
        /// </summary>
        private async Task<List<ICloudItem>> LoadItemsAsync(ICloudItem parent) {
            bool showHidden = IoC.Resolve<SettingsManager>().Settings.ShowHiddenItems;

            // The window handle is read on the calling thread before the work moves to the thread
            // pool.
            var handle = ApplicationHelper.HandleRef;
            try {
                // The first commit's GetProperties | GetParent | Names: every row, with the
                // container's access policies; GetHiddenItems (Show Hidden): also placeholders and
                // older or deleted versions.
                var listBehavior = ListBehavior.Folders | ListBehavior.Files | ListBehavior.IncludePermissions;
                // With hidden items shown the flags are Folders | Files | IncludePermissions |
                // IncludeVersions; without them IncludeVersions is replaced by SkipPlaceholders.
                listBehavior |= showHidden ? ListBehavior.IncludeVersions : ListBehavior.SkipPlaceholders;

                var items = await Task.Run(async () => {
                    var itemSequence = await IoC.Resolve<IStorageManager>(parent.StorageAccount.Type)
                        .ListAsync(handle, parent, listBehavior, CancellationToken.None);

                    var list = itemSequence.Distinct().ToList();

                    if (!(parent is ICacheBehavior) || ((ICacheBehavior)parent).IsCacheable) {
                        Cache.Set(CacheHelper.GetCacheKey(parent), list, TimeSpan.FromMinutes(5));
                    }

                    list.Sort(new ListItemComparer(this.SortIndex, this.SortDescending, this.SortAlphabetically));
                    return list;
                });

                return items;
            }
            catch (Exception ex) {
                Log.Exception(ex);
                throw;
            }
        }

        /// <summary>
        /// Removes the item's row from the control and from Items, but only while the control has
        /// rows. It returns the position that was removed, or -1 when the item was not listed.
        /// </summary>
        private int RemoveItem(ICloudItem item) {
            var index = this.Items.IndexOf(item);
            if (index >= 0 && this.ListView.VirtualListSize > 0) {
                this.ListView.DeleteItem(index);
                this.ListView.ClearCache();

                // Items is trimmed before the control is resized, since resizing asks for rows
                // again. The index returned is the removed position, or -1 when the item was not
                // listed.
                this.Items.RemoveAt(index);

                try {
                    var size = this.ListView.VirtualListSize;

                    // The size is set to zero first and then to one less than before, so the
                    // virtual list is rebuilt at the new count. Any exception is swallowed.
                    this.ListView.VirtualListSize = 0;
                    this.ListView.VirtualListSize = size - 1;
                }
                catch (Exception) {
                }

                // The cut mark left at the removed index is cleared, posted so that it runs after
                // the resize.
                if (item.IsGhost) {
                    this.ListView.BeginInvoke(
                        (MethodInvoker)(() => {
                            this.ListView.UncutItem(index);
                        })
                    );
                }
            }
            return index;
        }

        /// <summary>
        /// An item not yet listed is appended. Otherwise its Tag is cleared so the type name is
        /// read again, and its slot takes the replacement if one is given. The row cache is dropped
        /// so the row is rebuilt.
        /// </summary>
        private int UpdateItem(ICloudItem item, ICloudItem newItem = null) {
            var index = this.Items.IndexOf(item);
            if (index < 0) {
                return this.AddItem(item);
            }

            item.Tag = null;
            if (item.IsGhost) {
                this.ListView.BeginInvoke(
                    (MethodInvoker)(() => {
                        this.ListView.UncutItem(index);
                    })
                );
            }
            this.Items[index] = newItem ?? item;
            this.ListView.ClearCache();

            return index;
        }

        /// <summary>
        /// Appends at the end whatever the current sort, and returns the new last index: with three
        /// rows, the new item gets index 3. A NullReferenceException gives -1.
        /// </summary>
        private int AddItem(ICloudItem item) {
            try {
                this.Items.Add(item);
                this.ListView.VirtualListSize++;

                return this.ListView.VirtualListSize - 1;
            }
            catch (NullReferenceException) {
                return -1;
            }
        }
    }

}
