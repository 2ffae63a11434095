/*
 * Runs a two-pane explorer for one blob container: a tree of directories on the left and a
 * virtual-mode list of the selected directory's items on the right, with an optional preview pane.
 * Selecting a tree node calls ChangeSelection, which lists the directory on a thread-pool thread
 * and marshals the sorted results back with BeginInvoke; a Timestamp counter discards results from
 * superseded selections, and IsLoading gates most commands meanwhile. Tree nodes load lazily: an
 * unloaded node carries one NotLoadedNode placeholder child, which BeforeExpand replaces. Change
 * notifications, clipboard changes, drag and drop, keys and mouse clicks all pass their work to
 * Controller, whose Model holds the current directory, the listed items and the cached list rows.
 * Init must run before the control is used, since nearly every handler dereferences Controller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.UI;
using Be.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer
{
    public partial class BlobUIControl : UserControl
    {
        /// <summary>
        /// Placeholder child that marks a node whose subdirectories have not been listed yet; it
        /// gives the node an expand button, and IsNodePopulated tests for it as the first child.
        /// </summary>
        private class NotLoadedNode : TreeNode
        {
        }

        #region Properties

        /// <summary>
        /// The tree node or list item whose label is being edited, set by the BeforeLabelEdit
        /// handlers and cleared by AfterLabelEdit; ProcessEscapeKey reads it.
        /// </summary>
        private Object LabelEditItem { get; set; }

        /// <summary>
        /// Node last cut to the clipboard, kept so ClipChange_ClipboardChanged can clear its cut
        /// look once the clipboard changes again.
        /// </summary>
        private TreeNode CutNode { get; set; }
        /// <summary>
        /// Tree node shown highlighted as the current drop target; SetHoverNode keeps at most one
        /// highlighted.
        /// </summary>
        private TreeNode HoverNode { get; set; }
        /// <summary>
        /// List row shown highlighted as the current drop target; SetHoverItem keeps at most one
        /// highlighted.
        /// </summary>
        private ListViewItem HoverItem { get; set; }

        private BlobToolWindow ToolWindow { get; set; }

        /// <summary>
        /// Change notifiers installed by Init and uninstalled by Dispose.
        /// </summary>
        private List<IChangeNotifier> Notifiers { get; set; }

        private ClipboardChangeNotifier ClipboardNotifier { get; set; }

        private PreviewManager PreviewManager { get; set; }

        /// <summary>
        /// Raised by one on each ChangeSelection; a background listing applies its results only
        /// when the stamp it captured still matches, so a slow listing for an earlier selection
        /// cannot overwrite a newer one.
        /// </summary>
        internal int Timestamp { get; set; }

        /// <summary>
        /// True from the start of a ChangeSelection listing until its results or its failure reach
        /// the UI thread; the Can* methods check it because the list is empty and CurrentItems
        /// cleared meanwhile.
        /// </summary>
        internal bool IsLoading { get; set; }
        internal BlobToolWindowController Controller { get; private set; }

        #endregion

        /// <summary>
        /// Builds only the layout, preview manager and font; Init must follow before any command or
        /// handler runs.
        /// </summary>
        public BlobUIControl()
        {
            InitializeComponent();

            this.PreviewManager = new PreviewManager(this.previewPanel);

            // Falls back to the system icon-title font when the shell returns no font.
            this.Font = VsUIShell.GetShellFont() ?? SystemFonts.IconTitleFont;
        }

        /// <summary>
        /// Processes the Escape key
        /// </summary>
        /// <returns>
        /// <c>true</c> if the Escape key was processed; otherwise <c>false</c>.
        /// </returns>
        internal bool ProcessEscapeKey()
        {
            // Only a tree-node edit is ended here; a list edit recorded in LabelEditItem is left
            // running.
            if (LabelEditItem != null)
            {
                // EndEdit(true) cancels the edit and discards the typed label, acting on the
                // selected node.
                if (LabelEditItem is TreeNode && treeView.SelectedNode != null)
                    treeView.SelectedNode.EndEdit(true);
            }

            // Returns false in every case, so the caller goes on with its own Escape handling even
            // after an edit was cancelled.
            return false;
        }

        /// <summary>
        /// Wires the control to its tool window and container: creates Controller, whose Model
        /// every other method uses, sets up the tree icons, installs the change notifier and adds
        /// the root node and selects it.
        /// </summary>
        internal void Init(BlobToolWindow toolwindow, Container container)
        {
            this.ToolWindow = toolwindow;
            this.Controller = new BlobToolWindowController(this, container);

            // The drive icon goes in at index 0 of the tree image list; the root node refers to it
            // through ImageIndex 0.
            var icon = new Icon(Resources.Drive, SystemInformation.SmallIconSize.Width, SystemInformation.SmallIconSize.Height);
            ImageListHelper.AddIconToImageList(treeViewImageList, icon, 0, true);

            // The icon key found for a directory reference becomes the tree's default ImageKey,
            // which every node without its own image shows, including each directory node AddNode
            // creates.
            var shellInfo = BlobHelper.GetShellInfo(Controller.Model.Container.GetDirectoryReference("system32"), treeViewImageList, true);
            if (shellInfo != null)
                treeView.SelectedImageKey = treeView.ImageKey = shellInfo.IconIndex.ToString();

            // One notifier feeds both the list and the tree handler, so each change reaches both
            // panes; each handler drops the events that do not concern what it shows.
            var notifier = new AzureChangeNotifier();
            notifier.Received += ChangeNotificationReceivedLV;
            notifier.Received += ChangeNotificationReceivedTV;
            notifier.Install();
            this.Notifiers = new List<IChangeNotifier> { notifier };

            var rootNode = new TreeNode
            {
                ImageIndex = 0,
                SelectedImageIndex = 0,
                Text = container.Name,
                Tag = Controller.Model.Container,
            };

            // The placeholder makes the root expandable; Expand below raises BeforeExpand, which
            // lists the root's subdirectories.
            rootNode.Nodes.Add(new NotLoadedNode());
            treeView.Nodes.Add(rootNode);
            // Selecting the root raises AfterSelect, which starts ChangeSelection for the
            // container, so the list fills as soon as the control opens.
            treeView.SelectedNode = rootNode;
            treeView.SelectedNode.Expand();

            Utils.SetExplorerTheme(treeView);
            Utils.SetExplorerTheme(listView);
        }

        /// <summary>
        /// Applies an add, remove or change notification to the list when the item sits directly in
        /// the current directory. It may be raised off the UI thread: the early checks read only
        /// Model state, and then the handler re-enters itself on the UI thread through BeginInvoke.
        /// </summary>
        private void ChangeNotificationReceivedLV(object sender, NotificationEventArgs e)
        {
            // Events before Init or after disposal are dropped; BeginInvoke needs a window handle.
            if (IsDisposed || !IsHandleCreated || Controller == null)
                return;

            var currentDirectory = Controller.Model.CurrentDirectory;
            if (currentDirectory == null || e.Item1 == null || e.Item1 is Container) // this should ideally never happen!
                return;

            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ChangeNotificationReceivedLV(sender, e); });
                return;
            }

            var item = (IBlobItem)e.Item1;
            // Three tests keep only items in the displayed directory: at the container root, an
            // item qualifies only with no Parent and the same Container; inside a directory, its
            // Parent must equal that directory. With CurrentDirectory a directory "a", a blob
            // whose Parent is "a/b" is ignored.
            if ((currentDirectory is Container && item.Parent != null) ||                          // if we are dealing with a root
                (currentDirectory is Container && item.Parent == null && !currentDirectory.Equals(item.Container)) ||
                (currentDirectory is BlobDirectory && !currentDirectory.Equals(item.Parent)))      // and we are loading items for a directory, nothing to do here
                return;

            // Stays -1 for removals, so the whole list is repainted below.
            int index = -1;

            switch (e.Event)
            {
                case NotificationEvent.Remove:
                case NotificationEvent.RemoveTree:
                    // A false result means no row was removed, so nothing is repainted.
                    if (!Controller.RemoveItem(listView, item))
                        return;
                    break;
                case NotificationEvent.Changed:
                case NotificationEvent.LostFocus:
                    // Item2 carries the new version of the item; the returned row index decides
                    // what is redrawn.
                    index = Controller.UpdateItem(listView, item, (IBlobItem)e.Item2);
                    break;
                case NotificationEvent.Add:
                case NotificationEvent.AddTree:
                    index = Controller.AddItem(listView, item);
                    break;
                // Reserved and unknown events change nothing.
                case NotificationEvent.Reserved1:
                case NotificationEvent.Reserved2:
                case NotificationEvent.Reserved3:
                case NotificationEvent.Reserved4:
                default:
                    return;
            }

            // A non-negative index repaints only that row's bounds; any other result repaints the
            // whole list.
            if (index >= 0)
                listView.Invalidate(listView.Items[index].Bounds);
            else
                listView.Invalidate();
        }


        /// <summary>
        /// Finds the tree node tagged with the item, or null if any level on the way is unloaded or
        /// lacks the item. It collects the item and its BlobDirectory ancestors, then walks down
        /// from the last entry, the outermost ancestor. For directory "a/b" with Parent "a", items
        /// is [a/b, a]: "a" is matched among the root's children, then "a/b" among a's children.
        /// </summary>
        private TreeNode FindNode(object item)
        {
            TreeNode node = treeView.Nodes[0];
            if ((item is Container) && (node.Tag.Equals(item)))
                return node;

            var items = new List<object>();
            while (item != null)
            {
                items.Add(item);
                item = (item is BlobDirectory) ? ((BlobDirectory)item).Parent : null;
            }

            for(int i=items.Count-1; i>=0; i--)
            {
                // An unloaded level holds only its placeholder, so the search stops with null
                // instead of loading it.
                if (!IsNodePopulated(node))
                    return null;

                bool found = false;
                for (int j = 0; j < node.Nodes.Count; j++)
                {
                    TreeNode child = node.Nodes[j];
                    // Tags are compared with Equals, so the notified item need not be the same
                    // instance as the one stored in the tree.
                    if (child.Tag.Equals(items[i]))
                    {
                        node = child;
                        found = true;
                        break;
                    }
                }
                if (!found)
                    return null;
            }

            return node;
        }


        /// <summary>
        /// Mirrors directory changes in the tree, handling only BlobDirectory items in the same
        /// storage account as the current directory. An Add updates the parent's node, a Remove
        /// deletes the directory's own node, and the root is reselected if the selection was
        /// removed with it.
        /// </summary>
        private void ChangeNotificationReceivedTV(object sender, NotificationEventArgs e)
        {
            if (IsDisposed || !IsHandleCreated || Controller == null)
                return;

            var currentDirectory = Controller.Model.CurrentDirectory;
            if (currentDirectory == null || e.Item1 == null || !(e.Item1 is BlobDirectory))
                return;

            var item = (BlobDirectory)e.Item1;
            if (!item.Container.Account.Equals(
                currentDirectory is Container ?
                ((Container)currentDirectory).Account :
                ((BlobDirectory)currentDirectory).Container.Account)) 
                return;

            // The account test runs before marshalling, so events for other accounts never queue
            // work on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate { ChangeNotificationReceivedTV(sender, e); });
                return;
            }

            TreeNode node;
            switch (e.Event)
            {
                case NotificationEvent.Add:
                case NotificationEvent.Remove:
                case NotificationEvent.Changed:
                    // An Add targets the parent node, or the root container for a top-level
                    // directory; Remove and Changed look up the directory's own node.
                    object path = (e.Event == NotificationEvent.Add) ?
                        ((object)item.Parent ?? item.Container) :
                        item;

                    node = FindNode(path);
                    NotificationEvent eventType = e.Event;
                    // When no node is found, or the event is Changed, the event is handled as an
                    // Add under the parent's node.
                    if (node == null || (e.Event == NotificationEvent.Changed))
                    {
                        eventType = NotificationEvent.Add;
                        node = FindNode((object)item.Parent ?? item.Container);
                    }

                    if (node != null)
                    {
                        if (eventType == NotificationEvent.Remove)
                        {
                            // HistoryJournal.Validate runs after the node leaves the tree; if the
                            // selected node went with it, the root is selected, which reloads the
                            // list.
                            node.Remove();
                            Controller.Model.HistoryJournal.Validate();
                            if (treeView.SelectedNode == null)
                                treeView.SelectedNode = treeView.Nodes[0];
                        }
                        else if (eventType == NotificationEvent.Add)
                        {
                            // Only a loaded parent gets the new node; an unloaded one lists the
                            // directory when first expanded.
                            if (IsNodePopulated(node))
                                AddNode(node, item, true);
                        }
                        else
                        {
                            var parent = node.Parent;
                            bool selected = (treeView.SelectedNode == node);
                            treeView.Nodes.Remove(node);
                            Controller.Model.HistoryJournal.Validate();
                            node = AddNode(parent, (IBlobItem)e.Item2 ?? item, true);
                            if (selected)
                                treeView.SelectedNode = node;
                        }
                    }
                    
                    break;
            }
        }
        /// <summary>
        /// The single modeless search window; non-null while it is open.
        /// </summary>
        private SearchForm SearchForm { get; set; }

        /// <summary>
        /// Opens the search window for the container, or brings the open one forward, so at most
        /// one exists; its FormClosed handler disposes it and clears the property so the next call
        /// creates a new one.
        /// </summary>
        internal void Search()
        {
            VsUIShell.SetWaitCursor();
            if (SearchForm != null)
            {
                SearchForm.Activate();
                SearchForm.BringToFront();
                return;
            }
            SearchForm = new SearchForm(Controller.Model.Container);
            SearchForm.Show(new Win32WindowHelper(VsUIShell.GetDialogOwnerHwnd()));
            SearchForm.FormClosed += delegate
            {
                SearchForm.Dispose();
                SearchForm = null;
            };
        }

        /// <summary>
        /// The single modeless report window; non-null while it is open.
        /// </summary>
        private ReportForm ReportForm { get; set; }

        /// <summary>
        /// Same single-window pattern as Search, for the report window.
        /// </summary>
        internal void Report()
        {
            VsUIShell.SetWaitCursor();
            if (ReportForm != null)
            {
                ReportForm.Activate();
                ReportForm.BringToFront();
                return;
            }
            ReportForm = new ReportForm(Controller.Model.Container);
            ReportForm.Show(new Win32WindowHelper(VsUIShell.GetDialogOwnerHwnd()));
            ReportForm.FormClosed += delegate
            {
                ReportForm.Dispose();
                ReportForm = null;
            };
        }

        /// <summary>
        /// Edits the content-type table in a modal dialog; only OK copies the edited list back and
        /// saves it, while Cancel leaves the table untouched.
        /// </summary>
        internal void ContentTypes()
        {
            VsUIShell.SetWaitCursor();

            using (var form = new ContentTypesForm(ContentTypeManager.ContentTypes))
            {
                if (form.ShowDialog() == DialogResult.OK)
                {
                    ContentTypeManager.Assign(form.Controller.Model.ContentTypes);
                    ContentTypeManager.Save();
                }
            }
        }

        /// <summary>
        /// Selects the parent node, which raises AfterSelect and lists the parent; at the root
        /// nothing changes.
        /// </summary>
        internal void GoUp()
        {
            TreeNode selectedNode = treeView.SelectedNode;
            if (selectedNode == null)
                return;

            if (selectedNode.Parent != null)
                treeView.SelectedNode = selectedNode.Parent;
        }

        /// <summary>
        /// Controller returns the earlier node from its history, or null when there is none;
        /// selecting it raises AfterSelect, which lists that directory.
        /// </summary>
        internal void GoBack()
        {
            TreeNode node = Controller.GoBack();
            if (node != null)
                treeView.SelectedNode = node;
        }

        /// <summary>
        /// Controller is null until Init, so before then the history queries return false.
        /// </summary>
        internal bool CanGoBack()
        {
            return ((Controller != null) && Controller.CanGoBack());
        }

        /// <summary>
        /// CurrentDirectory is set only when a listing completes, so before the first one the
        /// dialog is not shown.
        /// </summary>
        internal void CreateDirectory()
        {
            if (Controller.Model.CurrentDirectory != null)
            {
                var controller = new NewFolderController(Controller.Model.CurrentDirectory);
                controller.ShowDialog();
            }
        }

        /// <summary>
        /// The focused pane decides: in the tree any selected node except the container root, in
        /// the list the focused row when no listing runs.
        /// </summary>
        internal bool CanRename()
        {
            if (treeView.Focused)
            {
                TreeNode node = treeView.SelectedNode;
                // The root node's Tag is the Container; treeView_BeforeLabelEdit also refuses
                // edits on it.
                return (node != null) && !(node.Tag is Container);
            }
            return !IsLoading && listView.Focused && (listView.FocusedItem != null);
        }

        /// <summary>
        /// Any focus other than the tree goes to RenameItems, which returns when the list has no
        /// focused row.
        /// </summary>
        internal void Rename()
        {
            if (treeView.Focused)
                RenameNode();
            else
                RenameItems();
        }

        /// <summary>
        /// Mirrors CanRename, except that the list needs at least one selected row rather than a
        /// focused one.
        /// </summary>
        internal bool CanDelete()
        {
            if (treeView.Focused)
            {
                TreeNode node = treeView.SelectedNode;
                return (node != null) && !(node.Tag is Container);
            }
            return !IsLoading && listView.Focused && (listView.SelectedIndices.Count > 0);
        }

        /// <summary>
        /// Both paths ask for confirmation before Controller deletes anything.
        /// </summary>
        internal void Delete()
        {
            if (treeView.Focused) DeleteNode();
            else DeleteItems();
        }

        internal void GoForward()
        {
            TreeNode node = Controller.GoForward();
            if (node != null)
                treeView.SelectedNode = node;
        }

        internal bool CanGoForward()
        {
            return ((Controller != null) && Controller.CanGoForward());
        }

        /// <summary>
        /// Puts the selected tree node's item or the selected list items on the clipboard through
        /// Controller. It does nothing during a listing, when the list is empty and CurrentItems
        /// cleared.
        /// </summary>
        internal void Copy()
        {
            if (IsLoading)
                return;

            VsUIShell.SetWaitCursor();

            if (treeView.Focused)
            {
                Controller.ClipCopyNode(treeView.SelectedNode);
            }
            else if (listView.Focused)
            {
                Controller.ClipCopyItems(listView.SelectedIndices.Cast<int>().ToArray());
            }
        }

        /// <summary>
        /// Like Copy, but the cut node or rows also get the cut look through NativeHelper; CutNode
        /// is remembered so that look can be cleared when the clipboard changes.
        /// </summary>
        internal void Cut()
        {
            if (IsLoading)
                return;

            VsUIShell.SetWaitCursor();

            if (treeView.Focused)
            {
                TreeNode node = treeView.SelectedNode;
                Controller.ClipCutNode(node);
                CutNode = node;
                NativeHelper.CutNode(treeView, node);
            }
            else if (listView.Focused)
            {
                int[] indices = listView.SelectedIndices.Cast<int>().ToArray();
                Controller.ClipCutItems(indices);
                // Each selected row is marked on its own; ClipChange_ClipboardChanged clears all
                // list marks in one call.
                foreach (int i in indices)
                    NativeHelper.CutItem(listView, listView.Items[i]);
            }
        }

        /// <summary>
        /// The tree test comes before IsLoading, so a tree node tagged with a blob item can be
        /// copied or cut even while a listing runs.
        /// </summary>
        internal bool CanCopyOrCut()
        {
            if (treeView.Focused && treeView.SelectedNode != null && treeView.SelectedNode.Tag is IBlobItem)
                return true;
            if (IsLoading)
                return false;
            return listView.Focused && (listView.SelectedIndices.Count > 0);
        }

        internal void Paste()
        {
            if (IsLoading)
                return;

            VsUIShell.SetWaitCursor();
            Controller.ClipPaste();
        }

        /// <summary>
        /// Offered for a file drop list from the shell or for data stored under the full type name
        /// of IBlobItem[], the format name DataObject.SetData gives such an array in the drag
        /// handlers.
        /// </summary>
        internal bool CanPaste()
        {
            return (!IsLoading && (Clipboard.ContainsFileDropList() || Clipboard.ContainsData(typeof(IBlobItem[]).ToString())));
        }

        /// <summary>
        /// Returns the list's current view mode.
        /// </summary>
        internal View CanSwitchView()
        {
            return listView.View;
        }

        /// <summary>
        /// Cached rows were built with the image list of the old view, small or large, so the cache
        /// is cleared and RetrieveVirtualItem rebuilds each row with the right images.
        /// </summary>
        internal void SwitchView(View view)
        {
            listView.View = view;
            Controller.Model.ClearCachedItem();
        }

        /// <summary>
        /// In the list, properties are available with nothing selected too; they then show the
        /// current directory itself.
        /// </summary>
        internal bool CanShowProperties()
        {
            if (treeView.Focused)
                return (treeView.SelectedNode != null);
            else
                return (listView.Focused) && ((listView.SelectedIndices.Count > 0) || ((Controller != null) && Controller.Model.CurrentDirectory != null));
        }

        /// <summary>
        /// Collects the objects to show: the selected node's Tag, the selected list items, or the
        /// current directory when the list has focus but no selection.
        /// </summary>
        internal void ShowProperties()
        {
            Object[] items = null;
            if (treeView.Focused)
            {
                if (treeView.SelectedNode != null)
                    items = new[] { treeView.SelectedNode.Tag };
            }
            else if (listView.Focused)
            {
                if (listView.SelectedIndices.Count > 0)
                    items = listView.SelectedIndices.Cast<int>().Select(idx => Controller.Model.CurrentItems[idx]).ToArray();
                else if (Controller.Model.CurrentDirectory != null)
                    items = new [] { Controller.Model.CurrentDirectory };
            }

            if (items != null)
            {
                var properties = new BlobPropertiesController(items);
                properties.Show();
            }
        }

        /// <summary>
        /// Shows the shell context menu with the given id from the tool window's command set, at a
        /// point in screen coordinates.
        /// </summary>
        private void ShowContextMenu(int cmdid, Point p)
        {
            VsUIShell.ShowContextMenu(new CommandID(GuidList.guidBlobToolWindowCmdSet, cmdid), p, ToolWindow);
        }

        private void ShowTreeViewContextMenu(Point p)
        {
            // The point is converted from tree client coordinates to screen coordinates.
            ShowContextMenu(288, treeView.PointToScreen(p));
        }

        /// <summary>
        /// A selection gets the items menu; an empty selection gets the menu for the current
        /// directory.
        /// </summary>
        private void ShowListViewContextMenu(Point p)
        {
            if (listView.SelectedIndices.Count > 0)
                ShowListViewItemsContextMenu(p);
            else
                ShowListViewFolderContextMenu(p);
        }

        private void ShowListViewFolderContextMenu(Point p)
        {
            ShowContextMenu(320, listView.PointToScreen(p));
        }

        private void ShowListViewItemsContextMenu(Point p)
        {
            ShowContextMenu(352, listView.PointToScreen(p));
        }

        /// <summary>
        /// Uploads the files chosen in the open dialog into the current directory. For a block
        /// blob, holding Alt alone at that moment opens an options form whose Compress choice is
        /// passed on, and cancelling it drops the upload; page blobs never get that form.
        /// </summary>
        private void UploadBlob(bool asPageBlob)
        {
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                bool compress = false;
                if (!asPageBlob && (ModifierKeys == Keys.Alt))
                {
                    using (UploadOptionsForm form = new UploadOptionsForm())
                        if (DialogHelper.ShowDialog(form) == DialogResult.Cancel)
                            return;
                        else
                            compress = form.Controller.Model.Compress;
                }
                Controller.UploadItems(openFileDialog.FileNames, Controller.Model.CurrentDirectory, asPageBlob, false, false, compress);
            }
        }

        /// <summary>
        /// Uploads the chosen files as block blobs.
        /// </summary>
        internal void UploadBlockBlob()
        {
            UploadBlob(false);
        }

        internal bool CanUploadBlockBlob()
        {
            return !IsLoading;
        }

        /// <summary>
        /// Uploads the chosen files as page blobs.
        /// </summary>
        internal void UploadPageBlob()
        {
            UploadBlob(true);
        }

        internal bool CanUploadPageBlob()
        {
            return !IsLoading;
        }

        #region Preview

        /// <summary>
        /// The preview counts as on only while its pane is expanded and no listing runs, so Preview
        /// does nothing during a listing.
        /// </summary>
        internal bool IsPreviewEnabled()
        {
            return !IsLoading && this.PreviewManager != null && !previewSplitContainer.Panel2Collapsed;
        }

        /// <summary>
        /// Toggles the item preview pane on/off
        /// </summary>
        internal void TogglePreview()
        {
            if (IsPreviewEnabled())
            {
                previewSplitContainer.Panel2Collapsed = true;
                Preview(null);
            }
            else
            {
                // The pane is expanded before Preview runs, so IsPreviewEnabled passes; only a
                // single selected row is previewed, and zero or several selected rows give null.
                previewSplitContainer.Panel2Collapsed = false;
                Preview(listView.SelectedIndices.Count == 0 || listView.SelectedIndices.Count > 1 ? null : listView.Items[listView.SelectedIndices[0]]);
            }

            VsUIShell.UpdateCommandUI();
        }

        /// <summary>
        /// Preview modes change only while the pane is shown and no listing runs; PreviewAsHex and
        /// PreviewAsImage follow the same rule.
        /// </summary>
        internal void PreviewAsText()
        {
            if (IsPreviewEnabled())
                this.PreviewManager.SetPreviewMode(PreviewMode.Text);
        }

        internal void PreviewAsHex()
        {
            if (IsPreviewEnabled())
                this.PreviewManager.SetPreviewMode(PreviewMode.Hex);
        }

        internal void PreviewAsImage()
        {
            if (IsPreviewEnabled())
                this.PreviewManager.SetPreviewMode(PreviewMode.Image);
        }

        #endregion

        /// <summary>
        /// The list is checked first; with neither pane focused nothing happens.
        /// </summary>
        internal void Download()
        {
            if (listView.Focused)
                DownloadItems();
            else if (treeView.Focused)
                DownloadNodes();
        }

        /// <summary>
        /// True for a list with a selection or a tree with a selected node, and false during a
        /// listing.
        /// </summary>
        internal bool CanDownload()
        {
            return !IsLoading && (
                (listView.Focused && (listView.SelectedIndices.Count > 0)) ||
                (treeView.Focused && (treeView.SelectedNode != null)));
        }

        /// <summary>
        /// Copies the selected tree item or list items to a target picked in a folder browser; with
        /// nothing selected, items is null and the dialog is never shown.
        /// </summary>
        internal void BlobCopy()
        {
            VsUIShell.SetWaitCursor();

            // The items are taken before the dialog, which leaves the focus elsewhere when it closes.
            var items = treeView.Focused && (treeView.SelectedNode != null) ? new[] { (IBlobItem)treeView.SelectedNode.Tag }
                : listView.Focused && (listView.SelectedIndices.Count > 0) ? Controller.GetItems(listView.SelectedIndices.Cast<int>().ToArray()) : null;
            using (BrowseFolderForm form = new BrowseFolderForm())
            {
                if (items != null && DialogHelper.ShowDialog(form) == DialogResult.OK)
                {
                    // The third argument is false here and true in BlobMove, which is the only
                    // difference between the two commands.
                    Controller.CopyItems(items, form.Controller.Model.Target, false, false);
                }
            }
        }

        /// <summary>
        /// Not offered for development storage accounts or during a listing; in the tree the node
        /// must be tagged with a blob item.
        /// </summary>
        internal bool CanBlobCopy()
        {
            return !IsLoading && (Controller != null)
                && !Controller.Model.Container.Account.IsDevStorage && (
                (listView.Focused && (listView.SelectedIndices.Count > 0)) ||
                (treeView.Focused && (treeView.SelectedNode != null) && treeView.SelectedNode.Tag is IBlobItem));
        }

        /// <summary>
        /// Same flow as BlobCopy, but passes true so Controller moves the items.
        /// </summary>
        internal void BlobMove()
        {
            VsUIShell.SetWaitCursor();

            // The items are taken before the dialog, which leaves the focus elsewhere when it closes.
            var items = treeView.Focused && (treeView.SelectedNode != null) ? new[] { (IBlobItem)treeView.SelectedNode.Tag }
                : listView.Focused && (listView.SelectedIndices.Count > 0) ? Controller.GetItems(listView.SelectedIndices.Cast<int>().ToArray()) : null;
            using (BrowseFolderForm form = new BrowseFolderForm())
            {
                if (items != null && DialogHelper.ShowDialog(form) == DialogResult.OK)
                {
                    Controller.CopyItems(items, form.Controller.Model.Target, true, false);
                }
            }
        }

        internal bool CanBlobMove()
        {
            return !IsLoading && (Controller != null)
                && !Controller.Model.Container.Account.IsDevStorage && (
                (listView.Focused && (listView.SelectedIndices.Count > 0)) ||
                (treeView.Focused && (treeView.SelectedNode != null) && treeView.SelectedNode.Tag is IBlobItem));
        }

        /// <summary>
        /// Reloads the selected directory with refresh true, so no journal entry is added.
        /// </summary>
        internal void RefreshData()
        {
            if (treeView.SelectedNode != null)
            {
                // make sure you send true, ChangeSelection will not work for same node
                ChangeSelection(treeView.SelectedNode, true);
            }
        }

        internal bool CanRefreshData()
        {
            return !IsLoading;
        }

        #region Add Node

        /// <summary>
        /// Binary search for the first child whose Text is not less than text, ignoring case in the
        /// current culture; the result keeps the children sorted. Children "alpha", "delta",
        /// "omega" and text "Beta": i=1 gives hi=1, i=0 gives lo=1, so the result is 1. With no
        /// children it is 0.
        /// </summary>
        private static int GetNodeIndex(TreeNode node, string text)
        {
            int lo = 0;
            int hi = node.Nodes.Count;
            while (lo < hi)
            {
                int i = lo + ((hi - lo) / 2);
                if (string.Compare(node.Nodes[i].Text, text, StringComparison.CurrentCultureIgnoreCase) < 0)
                    lo = i + 1;
                else
                    hi = i;
            }
            return lo;
        }

        /// <summary>
        /// Creates a node for the item with a placeholder child, so each new directory node starts
        /// unloaded and expandable. With insert it goes to its sorted place; otherwise it is
        /// appended, which PopulateNode uses after the caller has sorted the list.
        /// </summary>
        private TreeNode AddNode(TreeNode node, IBlobItem item, bool insert)
        {
            var newNode = new TreeNode
                {
                    Tag = item,
                    Text = item.Name,
                };

            newNode.Nodes.Add(new NotLoadedNode());

            // GetNodeIndex never returns a negative value, so index is -1 only when insert is
            // false.
            int index = (insert) ? GetNodeIndex(node, newNode.Text) : -1;
            if (index >= 0)
            {
                if (node == null)
                    treeView.Nodes.Insert(index, newNode);
                else
                    node.Nodes.Insert(index, newNode);
            }
            else
            {
                if (node == null)
                    treeView.Nodes.Add(newNode);
                else
                    node.Nodes.Add(newNode);
            }

            return newNode;
        }

        /// <summary>
        /// Adds child nodes for the listed subfolders, but only while the node is still in a tree
        /// and has no children, so a node that was removed or already filled is left alone. On the
        /// async path it then clears the loading marks BeforeExpand set, expands the node and
        /// restores the tree cursor.
        /// </summary>
        private void PopulateNode(TreeNode node, IEnumerable<BlobDirectory> subfolders, bool useAsync)
        {
            if ((subfolders != null) && (node.TreeView != null) && (node.Nodes.Count == 0))
            {
                foreach (BlobDirectory child in subfolders)
                    AddNode(node, child, false);
            }

            // A failed async listing passes null, which leaves the node empty; an empty node
            // counts as loaded, and selecting it later refills it in ChangeSelection.
            if (useAsync)
            {
                if (node.TreeView != null)
                {
                    node.Checked = false;
                    // Cuts the text back to its last space, dropping the Resources.Working suffix
                    // BeforeExpand appended.
                    node.Text = node.Text.Substring(0, node.Text.LastIndexOf(' '));
                    node.Expand();
                }
                treeView.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A node counts as loaded when it has no children or its first child is a real node; only
        /// the placeholder in first place marks it unloaded.
        /// </summary>
        private static bool IsNodePopulated(TreeNode node)
        {
            return node.Nodes.Count == 0 || !(node.Nodes[0] is NotLoadedNode);
        }

        #endregion

        /// <summary>
        /// Shows the node's container or directory in the list. On the UI thread it empties the
        /// list, cache and preview, raises Timestamp and sets IsLoading; a worker lists and sorts
        /// the blobs, and BeginInvoke then runs changeSelectionDelegate, which stores
        /// CurrentDirectory and CurrentItems, sizes the virtual list and brings the node's child
        /// directories in line with the listing.
        /// </summary>
        private void ChangeSelection(TreeNode node, bool refresh)
        {
            object item = node.Tag;

            // disable an list view and clear an list view
            listView.VirtualListSize = 0;
            // Cleared after the virtual size drops to 0, so RetrieveVirtualItem is not asked for a
            // row that no longer exists.
            Controller.Model.ClearCachedItem();
            Controller.Model.CurrentItems.Clear();

            // clear preview
            Preview(null);

            // take a stamp for refresh process
            int currentStamp = Timestamp = Timestamp + 1;

            // add to an journal list
            if (!refresh)
                Controller.AddToJournal(node);

            // Written by the worker and read by the delegate on the UI thread; both closures share
            // this variable.
            IEnumerable<IBlobItem> items = null;
            MethodInvoker changeSelectionDelegate = delegate
            {
                // CurrentDirectory changes only here, so during a listing commands that use it,
                // such as CreateDirectory, still act on the previous directory.
                Controller.Model.CurrentDirectory = item;
                Controller.Model.SetCurrentItems(items);
                IsLoading = false;

                // enable an virtual list view
                listView.VirtualListSize = items.Count();

                // update an tree view
                treeView.BeginUpdate();
                // BeginUpdate is paired with EndUpdate in finally, so the tree repaints even if
                // the reconcile throws.
                try
                {
                    // if this is not a valid "SubDirectory" then clear all.
                    if (!items.Any(i => i is BlobDirectory))
                    {
                        // With no subdirectories in the listing the node loses every child, its
                        // placeholder included, and shows no expand button.
                        node.Nodes.Clear();
                    }
                        // if item was populated then just refresh one
                    else if (IsNodePopulated(node) && !node.Checked)
                    {
                        // make a copy of the dictionary, take only the directories
                        var dictionary = items.Where(it => it is BlobDirectory).ToDictionary(
                             it => it.Name, /* key */
                             it => it, /* value */
                               StringComparer.CurrentCulture);

                        // go through all nodes, remove the ones that are not in the copied dictionary
                        for (int i = node.Nodes.Count - 1; i >= 0; --i)
                        {
                            // Children are walked from last to first, so RemoveAt leaves the
                            // indices still to be visited unchanged.
                            TreeNode child = node.Nodes[i];
                            var blobItem = (IBlobItem)child.Tag;
                            // A child not in the listing is removed; a child still listed is taken
                            // out of the dictionary, so only new directories remain. Children
                            // "a","b" and listing "b","c": "a" is removed, "b" kept, and "c" added
                            // below.
                            if (!dictionary.ContainsKey(blobItem.Name))
                            {
                                node.Nodes.RemoveAt(i);
                                continue;
                            }
                            dictionary.Remove(blobItem.Name);
                        }

                        // just add a new directory
                        foreach (var child in dictionary.Values)
                        {
                            // Inserted at its sorted place, after the matching step above has left
                            // only new names.
                            AddNode(node, child, true);
                        }
                    }
                }
                finally
                {
                    treeView.EndUpdate();
                }

                // The wait cursor set before the worker started is reset here.
                Cursor = Cursors.Default;
                VsUIShell.UpdateCommandUI();
            };

            // Set before the work is queued, so commands are disabled at once; UpdateCommandUI
            // refreshes the shell's command state.
            IsLoading = true;
            Cursor = Cursors.WaitCursor;
            VsUIShell.UpdateCommandUI();

            // The listing runs on a pool thread; only the BeginInvoke callbacks touch controls.
            ThreadPool.QueueUserWorkItem((state) =>
            {
                try
                {
                    // Distinct drops entries equal by Equals; the list is sorted by the model's
                    // SortType here, so a sort chosen during the listing still applies.
                    if (item is Container)
                        items = ((Container)item).ListBlobs().Distinct().ToList();
                    else
                        items = ((BlobDirectory)item).ListBlobs().Distinct().ToList();

                    ((List<IBlobItem>)items).Sort(new BlobItemComparer(Controller.Model.SortType));

                    // use an invoke instead
                    if (IsHandleCreated)
                        BeginInvoke((MethodInvoker)delegate
                        {
                            // The control can be disposed between queuing and running the
                            // callback.
                            if (IsDisposed)
                                return;

                            // only update if these are the results we expected
                            if (currentStamp == Timestamp)
                            {
                                // Reached only when no newer ChangeSelection has raised Timestamp;
                                // otherwise the results are dropped, and IsLoading is left for the
                                // newer run to clear.
                                changeSelectionDelegate();

                                Cursor = Cursors.Default;
                            }
                        });
                }
                catch (Exception)
                {
                    // On failure the list stays empty and CurrentDirectory keeps its old value;
                    // only the loading state and cursor are reset, again only for the latest
                    // selection.
                    if (IsHandleCreated)
                        BeginInvoke((MethodInvoker)delegate
                        {
                            if (IsDisposed)
                                return;

                            if (currentStamp == Timestamp)
                            {
                                IsLoading = false;
                                Cursor = Cursors.Default;

                                VsUIShell.UpdateCommandUI();
                            }
                        });
                }
            });
        }

        /// <summary>
        /// Handles the AfterSelect event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.TreeViewEventArgs"/> instance containing the event data.</param>
        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Every selection change, by the user or by code such as GoUp, GoBack or a
            // notification, lists the node and adds a journal entry.
            if (e.Node != null)
                ChangeSelection(e.Node, false);
        }

        /// <summary>
        /// Handles the BeforeExpand event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.TreeViewCancelEventArgs"/> instance containing the event data.</param>
        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            // Loads an unloaded node's subdirectories. When the node is the directory the list
            // already shows, they come from CurrentItems at once; otherwise a worker lists them,
            // the expand is cancelled, and PopulateNode expands the node when results arrive.
            // Meanwhile Checked and a text suffix mark the node, and ChangeSelection skips
            // reconciling a node with Checked set.
            var node = e.Node;
            if (IsNodePopulated(node))
                return;

            // With the placeholder gone the node counts as loaded, so further expands return early
            // instead of starting a second listing.
            node.Nodes.Clear();

            if (object.ReferenceEquals(Controller.Model.CurrentDirectory, node.Tag))
            {
                VsUIShell.SetWaitCursor();
                var items = Controller.Model.CurrentItems.OfType<BlobDirectory>().ToArray();
                // Sorted by name in the current culture, because PopulateNode appends nodes in the
                // order given.
                Array.Sort(items, (x, y) => string.Compare(x.Name, y.Name, StringComparison.CurrentCulture));

                PopulateNode(node, items, false);
            }
            else
            {
                // The suffix and Checked are the loading marks that PopulateNode removes.
                node.Text += Resources.Working;
                node.Checked = true;
                treeView.Cursor = Cursors.AppStarting;

                ThreadPool.QueueUserWorkItem((state) =>
                {
                    {
                        IEnumerable<BlobDirectory> items = null;
                        try
                        {
                            if (node.Tag is Container)
                                items = ((Container)node.Tag).ListBlobs().OfType<BlobDirectory>().Distinct().ToList();
                            else
                                items = ((BlobDirectory)node.Tag).ListBlobs().OfType<BlobDirectory>().Distinct().ToList();

                            ((List<BlobDirectory>)items).Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase));
                        }
                        catch (Exception)
                        {
                            items = null;
                        }
                        finally
                        {
                            // Runs in finally so PopulateNode always clears the loading marks,
                            // even when the listing failed and items is null.
                            if (IsHandleCreated)
                                BeginInvoke((MethodInvoker)delegate { if (!IsDisposed) PopulateNode(node, items, true); });
                        }
                    }
                });
                // Cancelled now; PopulateNode calls Expand once children exist, and that second
                // BeforeExpand returns early because the node is loaded.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Builds one list row: the name or the shell display name, an icon, a tooltip and five
        /// sub-items (size, date, type, blob kind, content type) for the designer's columns after
        /// the name. The ShellInfo is stored on item.Tag, so later rows for the same item reuse it;
        /// a lookup failure that is not critical leaves the row without shell details.
        /// </summary>
        private static ListViewItem CreateListViewItem(IBlobItem item, ImageList images, bool small)
        {
            var newItem = new ListViewItem { Tag = item, Text = item.Name };

            var info = item.Tag as ShellInfo;
            if (info == null)
            {
                try
                {
                    info = BlobHelper.GetShellInfo(item, images, small);
                    // Cached on the item, so a row rebuilt after a view switch skips the shell
                    // lookup.
                    item.Tag = info;
                }
                catch (Exception ex)
                {
                    // Only exceptions ExceptionHelper classes as critical propagate; any other
                    // failure leaves info null.
                    if (ExceptionHelper.IsExceptionCritical(ex))
                        throw;
                }
            }

            if (info != null)
            {
                if (!string.IsNullOrEmpty(info.DisplayName))
                    newItem.Text = info.DisplayName;

                // Icons are keyed by IconIndex as an invariant-culture string; IndexOfKey returns
                // -1 for a missing key, which shows no icon.
                newItem.ImageIndex = images.Images.IndexOfKey(info.IconIndex.ToString(CultureInfo.InvariantCulture));
                // Literal \r\n sequences in the template become real line breaks; a file's tooltip
                // shows name, type, formatted size, raw length, date and URI.
                newItem.ToolTipText = (item is BlobDirectory)
                    ? /* no tooltip for directory items */ null
                    : string.Format(CultureInfo.CurrentCulture, Resources.ItemInfoTip.Replace(@"\r\n", Environment.NewLine),
                            newItem.Text, info.TypeName, info.Size, ((Blob)item).Properties.Length, info.LastModified, item.Uri);
            }
            else
            {
                newItem.ImageIndex = -1;
                newItem.ToolTipText = newItem.Text;
            }

            // Sub-items follow the column order after the name; without shell info the first three
            // stay empty, and non-blob items leave the blob kind and content type empty.
            newItem.SubItems.AddRange(
                new[]
                {
                    (info == null) ? string.Empty : info.Size,
                    (info == null) ? string.Empty : info.LastModified,
                    (info == null) ? string.Empty : info.TypeName,
                    item is Blob ? 
                        ((Blob)item).Properties.BlobType == BlobType.BlockBlob ? Resources.BlockBlob : Resources.PageBlob : string.Empty,
                    (item is Blob) ? ((Blob)item).Properties.ContentType ?? string.Empty : string.Empty
                });

            return newItem;
        }

        /// <summary>
        /// Virtual mode asks for rows by index: a cached row is returned if present, otherwise one
        /// is built from CurrentItems and cached under the same index. LargeIcon view uses the
        /// large image list; every other view uses the small one.
        /// </summary>
        private void listView_RetrieveVirtualItem(object sender, RetrieveVirtualItemEventArgs e)
        {
            e.Item = Controller.Model.GetCachedItem(e.ItemIndex);
            if (e.Item == null)
            {
                IBlobItem item = Controller.Model.CurrentItems[e.ItemIndex];
                e.Item = CreateListViewItem(item, (listView.View != View.LargeIcon) ? listViewSmallImageList : listViewLargeImageList, (listView.View != View.LargeIcon));
                Controller.Model.SetCachedItem(e.ItemIndex, e.Item);
            }
        }
        
        /// <summary>
        /// Opens the focused row: a directory by selecting its tree node, a file by downloading it
        /// to the temp folder and starting it. listView_KeyDown also calls this for Enter with null
        /// args, so e stays unused.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (listView.FocusedItem == null)
                return;

            var item = (IBlobItem)listView.FocusedItem.Tag;
            if (item is BlobDirectory)
            {
                var treeNode = treeView.SelectedNode;
                if (treeNode == null)
                    return;

                // A tree node still loading (Checked) or unloaded is refilled from CurrentItems,
                // so the child for the chosen directory exists; a pending async PopulateNode then
                // finds children and only clears the loading marks.
                if (treeNode.Checked || !IsNodePopulated(treeNode))
                {
                    treeNode.Nodes.Clear();
                    IEnumerable<IBlobItem> items = Controller.Model.CurrentItems;
                    if (items == null)
                        items = Enumerable.Empty<IBlobItem>();

                    var subfolders = items.OfType<BlobDirectory>().ToList();
                    subfolders.Sort((x, y) => string.Compare(x.Name, y.Name, StringComparison.CurrentCulture));

                    PopulateNode(treeNode, subfolders, false);
                }

                // The child is matched by exact name in the current culture; selecting it raises
                // AfterSelect, which lists that directory.
                foreach (TreeNode child in treeNode.Nodes)
                {
                    if (String.Compare(((IBlobItem)child.Tag).Name, item.Name, StringComparison.CurrentCulture) == 0)
                    {
                        treeView.SelectedNode = child;
                        break;
                    }
                }
            }
            else
            {
                // Files go to the temp folder; downloadBlob is read now because FocusedItem can
                // change before the download callback runs.
                string path = Path.GetTempPath();
                var downloadBlob = listView.FocusedItem.Tag as Blob;
                Controller.DownloadItems(
                    new[] { listView.FocusedItem.Index }, // zero-based index to object
                    path,
                    true, 
                    success =>
                    {
                        // The callback acts only on a successful download.
                        if (!success)
                            return;

                        // The blob was taken from FocusedItem when the download started.
                        var blob = downloadBlob;
                        // The gzip content encoding is recorded now so a re-upload keeps the blob
                        // compressed.
                        bool isCompressed = "gzip".Equals(blob.Properties.ContentEncoding, StringComparison.OrdinalIgnoreCase);

                        try
                        {
                            string fileName = Path.Combine(path, BlobHelper.BlobNameToFileName(blob.Name));
                            // Write time taken before launch; a later time after the program exits
                            // counts as an edit.
                            DateTime lastChanged = new FileInfo(fileName).LastWriteTimeUtc;
                            Process process = new Process
                            {
                                EnableRaisingEvents = true, // required for the Exited event to fire, and indicates whether the Exited event should be raised when the process terminates.
                                SynchronizingObject = this, // gets or sets the object used to synchronize event handler calls in the Process instance after an asynchronous operation has completed.
                                StartInfo = new ProcessStartInfo
                                {
                                    WorkingDirectory = path,
                                    FileName = fileName,
                                },
                            };

                            // Only block blobs get the watch-and-upload handler; other blob types
                            // are just opened.
                            if (blob.Properties.BlobType == BlobType.BlockBlob)
                            {
                                // capture the context
                                object currentDirectory = Controller.Model.CurrentDirectory;
                                // SynchronizingObject makes Exited run on this control's UI
                                // thread, so the message boxes and Controller call below run
                                // there; currentDirectory makes the upload go to the directory
                                // shown when the file was opened, not at exit.
                                process.Exited += (ss, ee) =>
                                {
                                    bool keepFile = false;
                                    try
                                    {
                                        if ((new FileInfo(fileName).LastWriteTimeUtc > lastChanged) && VsMessageBox.Show(
                                            String.Format("File {0} has changed. Upload?", fileName),
                                            null, // title
                                            MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
                                        {
                                            // The blob is uploaded again with its original gzip
                                            // state, judged by ContentEncoding. The temp file is
                                            // kept: the upload reads it in the background after
                                            // this returns, and the edits stay in it if it fails.
                                            keepFile = true;
                                            Controller.UploadItems(new[] { fileName }, currentDirectory, false, false, true, isCompressed);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        keepFile = true;
                                        VsMessageBox.Show(ex.ToString(), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                    finally
                                    {
                                        // The temp file is deleted only when no upload started and
                                        // no error occurred; a delete failure is ignored.
                                        if (!keepFile)
                                        try
                                        {
                                            File.Delete(fileName);
                                        }
                                        catch { }
                                    }
                                };
                            }

                            // A failure to start the file, such as no associated program, is shown
                            // in a message box.
                            process.Start();
                        }
                        catch (Exception ex)
                        {
                            VsMessageBox.Show(ex.ToString(), null, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    });
            }
        }

        /// <summary>
        /// Downloads the selected node's item, the root container included, into a folder chosen in
        /// the dialog.
        /// </summary>
        private void DownloadNodes()
        {
            VsUIShell.SetWaitCursor();
            if (treeView.SelectedNode == null || folderBrowserDialog.ShowDialog() != DialogResult.OK)
                return;

            Controller.DownloadItems(new[] { treeView.SelectedNode.Tag }, folderBrowserDialog.SelectedPath, false, null);
        }

        /// <summary>
        /// Downloads the selected rows into a folder chosen in the dialog; with nothing selected no
        /// dialog opens.
        /// </summary>
        private void DownloadItems()
        {
            VsUIShell.SetWaitCursor();
            if (listView.SelectedIndices.Count == 0 || folderBrowserDialog.ShowDialog() != DialogResult.OK)
                return;

            Controller.DownloadItems(listView.SelectedIndices.Cast<int>().ToArray(), folderBrowserDialog.SelectedPath, false, null);
        }

        /// <summary>
        /// LabelEdit is turned on here because listView_MouseDown turns it off for anything but a
        /// plain left click. For a blob with an extension only the base name is preselected:
        /// "report.txt" selects its first 6 characters, while ".txt" has a base of length 0 and
        /// keeps its default selection.
        /// </summary>
        private void RenameItems()
        {
            ListViewItem item = listView.FocusedItem;
            if (item == null)
                return;

            listView.LabelEdit = true;
            item.BeginEdit();

            var blob = item.Tag as Blob;
            if (blob != null)
            {
                string extension = Path.GetExtension(blob.Name);
                if (!String.IsNullOrEmpty(extension) && (blob.Name.Length - extension.Length) > 0)
                {
                    var editControl = NativeHelper.GetEditControl(listView);
                    // A zero handle means no edit box was found, so the default selection is left.
                    if (editControl.Handle != IntPtr.Zero)
                        NativeHelper.SetEditControlSelection(editControl, 0, blob.Name.Length - extension.Length);
                }
            }
            VsUIShell.UpdateCommandUI();
        }

        /// <summary>
        /// No prompt appears when nothing is selected; any answer other than Yes deletes nothing.
        /// </summary>
        private void DeleteItems()
        {
            if (listView.SelectedIndices.Count == 0 ||
                VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;

            Controller.DeleteItems(listView.SelectedIndices.Cast<int>().ToArray());
        }

        /// <summary>
        /// Handled is set first and reset in default, so only the keys listed here are kept from
        /// the list's own handling.
        /// </summary>
        private void listView_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;

            switch (e.KeyData)
            {
                case Keys.A | Keys.Control:
                    NativeHelper.SelectAll(listView);
                    break;
                case Keys.Enter:
                    // Enter reuses the double-click action, passing null event args.
                    listView_MouseDoubleClick(sender, null);
                    break;
                // Shift+Delete is handled the same way as Delete.
                case Keys.Delete | Keys.Shift:
                case Keys.Delete:
                    DeleteItems();
                    break;
                case Keys.Insert:
                    CreateDirectory();
                    break;
                case Keys.F5:
                    RefreshData();
                    break;
                case Keys.F2:
                    RenameItems();
                    break;
                case Keys.Up | Keys.Alt: // Goto an parent directory
                    GoUp();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Prefix match ignoring case in the current culture; on a hit the index is written to
        /// e.Index.
        /// </summary>
        private bool IsSearchMatch(int index, SearchForVirtualItemEventArgs e)
        {
            if (Controller.Model.CurrentItems[index].Name.StartsWith(e.Text, StringComparison.CurrentCultureIgnoreCase))
            {
                e.Index = index;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Type-ahead search in virtual mode. Down searches from StartIndex to the end, then wraps
        /// from 0; Up searches back to 0, then wraps from the last item. Five items, StartIndex 3,
        /// Down: 3, 4, then 0, 1, 2. With no match e.Index is not set.
        /// </summary>
        private void listView_SearchForVirtualItem(object sender, SearchForVirtualItemEventArgs e)
        {
            if ((Controller.Model.CurrentItems != null) && (Controller.Model.CurrentItems.Count > 0))
            {
                if (e.Direction == SearchDirectionHint.Down)
                {
                    for (int i = e.StartIndex; i < Controller.Model.CurrentItems.Count; i++)
                        if (IsSearchMatch(i, e)) return;

                    for (int i = 0; i < e.StartIndex; i++)
                        if (IsSearchMatch(i, e)) return;
                }
                else if (e.Direction == SearchDirectionHint.Up)
                {
                    for (int i = e.StartIndex; i >= 0; i--)
                        if (IsSearchMatch(i, e)) return;

                    for (int i = Controller.Model.CurrentItems.Count - 1; i > e.StartIndex; i--)
                        if (IsSearchMatch(i, e)) return;
                }
            }
        }

        /// <summary>
        /// SortType packs a column and direction as column*2 for ascending and column*2+1 for
        /// descending; a click on the column sorted ascending flips it to descending, and any other
        /// click sorts ascending. Column 2 with SortType 4 gives 5; with 5 it gives 4.
        /// </summary>
        private void listView_ColumnClick(object sender, ColumnClickEventArgs e)
        {
            int column = e.Column;
            SortType sort = ((int)Controller.Model.SortType == (column * 2))
                ? (SortType)((column * 2) + 1)
                : (SortType)(column * 2);

            SortItems(sort);
        }

        /// <summary>
        /// The header arrow and Model.SortType change at once; the items are sorted only when no
        /// listing runs, since a running listing already sorts with the updated SortType.
        /// </summary>
        private void SortItems(SortType sort)
        {
            Controller.Model.SortType = sort;
            NativeHelper.SetSortIcon(listView, (int)sort / 2, ((int)sort % 2 == 0) ? SortOrder.Ascending : SortOrder.Descending);

            if (!IsLoading)
            {
                VsUIShell.SetWaitCursor();
                Controller.SortItems(sort);
                listView.Invalidate();
            }
        }

        // defer calling the ShowContextMenu method until after the underlying control's context menu has closed
        private void listView_MouseUp(object sender, MouseEventArgs e)
        {
            // e.Location is in list client coordinates; the menu methods convert it to screen
            // coordinates.
            if (e.Button == MouseButtons.Right)
                SynchronizationContext.Current.Post(_ => { ShowListViewContextMenu(e.Location); }, null);
        }

        private void listView_MouseDown(object sender, MouseEventArgs e)
        {
            // A plain click on a row of a multiple selection selects that row alone. Mono's list
            // (with LabelEdit) would deselect the others while it walks the selection, and fail.
            var item = listView.GetItemAt(e.X, e.Y);
            if (e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && item != null && item.Selected && listView.SelectedIndices.Count > 1)
                listView.SelectedIndices.Clear();

            // Mono begins a label edit on any click of a selected row (a right click for the menu, a
            // ctrl-click that deselects it). Only a plain left click edits; the rename command turns it on.
            listView.LabelEdit = e.Button == MouseButtons.Left && Control.ModifierKeys == Keys.None && item != null;
        }

        /// <summary>
        /// Restarting the 500 ms timer on each change means a burst of selection changes gives one
        /// command update and preview once the selection settles.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            selectionTimer.Stop();
            selectionTimer.Start();
        }

        /// <summary>
        /// Stopped first, so the timer fires once per settled selection; only a single selected row
        /// is previewed.
        /// </summary>
        private void selectionTimer_Tick(object sender, EventArgs e)
        {
            selectionTimer.Stop();
            VsUIShell.UpdateCommandUI();
            Preview(listView.SelectedIndices.Count == 0 || listView.SelectedIndices.Count > 1 ? null : listView.Items[listView.SelectedIndices[0]]);
        }

        /// <summary>
        /// Edits the selected node's label; treeView_BeforeLabelEdit cancels it for the root
        /// container.
        /// </summary>
        private void RenameNode()
        {
            TreeNode node = treeView.SelectedNode;
            if (node != null)
            {
                node.BeginEdit();
                VsUIShell.UpdateCommandUI();
            }
        }

        /// <summary>
        /// The root container cannot be deleted, and nothing happens unless the user answers Yes.
        /// </summary>
        private void DeleteNode()
        {
            TreeNode node = treeView.SelectedNode;
            if (node != null && !(node.Tag is Container) && 
                VsMessageBox.Show(Resources.SureToDelete, null, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Controller.DeleteItems(new[] { (IBlobItem)node.Tag });
            }
        }

        /// <summary>
        /// Same Handled pattern as listView_KeyDown, for the keys the tree supports.
        /// </summary>
        private void treeView_KeyDown(object sender, KeyEventArgs e)
        {
            e.Handled = true;
            switch (e.KeyData)
            {
                case Keys.Delete | Keys.Shift:
                case Keys.Delete:
                    DeleteNode();
                    break;
                case Keys.F2:
                    RenameNode();
                    break;
                case Keys.F5:
                    RefreshData();
                    break;
                default:
                    e.Handled = false;
                    break;
            }
        }

        /// <summary>
        /// Sets the hover item.
        /// </summary>
        /// <param name="item">The item.</param>
        private void SetHoverItem(ListViewItem item)
        {
            // A call with the already highlighted row does nothing, so repeated DragOver events
            // over one row make no native calls; otherwise the old row is unhighlighted before the
            // new one is highlighted.
            if (!ReferenceEquals(item, HoverItem))
            {
                if (HoverItem != null)
                    NativeHelper.HighlightItem(listView, HoverItem, false);

                HoverItem = item;

                if (HoverItem != null)
                    NativeHelper.HighlightItem(listView, HoverItem, true);
            }
        }

        /// <summary>
        /// Sets the hover node.
        /// </summary>
        /// <param name="node">The node.</param>
        private void SetHoverNode(TreeNode node)
        {
            // Same rule as SetHoverItem, for tree nodes.
            if (!ReferenceEquals(node, HoverNode))
            {
                if (HoverNode != null)
                    NativeHelper.HighlightNode(treeView, HoverNode, false);

                HoverNode = node;

                if (HoverNode != null)
                    NativeHelper.HighlightNode(treeView, HoverNode, true);
            }
        }

        /// <summary>
        /// Finalies the drag and drop.
        /// </summary>
        private void FinalizeDragDrop()
        {
            // Clears both drop highlights and stops any pending auto-expand; both DragDrop
            // handlers call it on every path.
            SetHoverItem(null);
            SetHoverNode(null);

            expandTimer.Stop();
        }

        /// <summary>
        /// Does the drag drop.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.ItemDragEventArgs"/> instance containing the event data.</param>
        private void listView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // Only a left-button drag starts; copy and move are both allowed, and each target
            // decides the effect in its DragOver handler.
            if (e.Button == MouseButtons.Left)
            {
                DataObject data = new DataObject();
                data.SetData(Controller.GetItems(listView.SelectedIndices.Cast<int>().ToArray()));

                // initiate a drag-and-drop operation
                listView.DoDragDrop(
                    data, /* data object */
                    DragDropEffects.Copy | DragDropEffects.Move /* allowed effects */);
            }
        }

        /// <summary>
        /// Handles the DragEnter event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void listView_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Handles the DragDrop event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void listView_DragDrop(object sender, DragEventArgs e)
        {
            // if accepted effects don't include either move or copy, n.e.
            if (((e.Effect & DragDropEffects.Move) == 0) && ((e.Effect & DragDropEffects.Copy) == 0))
            {
                FinalizeDragDrop();
                return;
            }

            // Drop coordinates are in screen space; a drop on a directory row goes into that
            // directory, and any other spot goes into the current directory.
            Point clientPoint = listView.PointToClient(new Point(e.X, e.Y));
            ListViewItem item = listView.GetItemAt(clientPoint.X, clientPoint.Y);
            if ((item != null) && (item.Tag is BlobDirectory))
            {
                Controller.DoDrop(item.Tag, e.Data, e.Effect);
            }
            else
            {
                Controller.DoDrop(Controller.Model.CurrentDirectory, e.Data, e.Effect);
            }
            
            FinalizeDragDrop();
        }

        /// <summary>
        /// Handles the DragOver event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void listView_DragOver(object sender, DragEventArgs e)
        {
            Point clientPoint = listView.PointToClient(new Point(e.X, e.Y));
            ListViewItem item = listView.GetItemAt(clientPoint.X, clientPoint.Y);
            // an item cannot be dragged over to another location!
            if (item != null && item.Tag == null)
            {
                SetHoverItem(null);
                e.Effect = DragDropEffects.None;
                return;
            }
            
            // A directory row becomes the target and is highlighted; a file row or empty space
            // targets the current directory without a highlight.
            Object target;
            if (item != null)
            {
                item.EnsureVisible();
                target = item.Tag;
                SetHoverItem((target is BlobDirectory) ? item : null);
                if (!(target is BlobDirectory))
                {
                    target = Controller.Model.CurrentDirectory;
                }
            }
            else
            {
                target = Controller.Model.CurrentDirectory;
                SetHoverItem(null);
            }

            // Controller picks the effect from the target, the dragged data and the key state, so
            // modifier keys can switch between copy and move.
            e.Effect = Controller.GetDragDropEffectsForTarget(target, e.Data, e.KeyState);
        }

        /// <summary>
        /// Handles the DragLeave event of the listView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void listView_DragLeave(object sender, EventArgs e)
        {
            SetHoverItem(null);
        }

        /// <summary>
        /// Does the drag drop.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.ItemDragEventArgs"/> instance containing the event data.</param>
        private void treeView_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The root container node cannot be dragged.
            var treeNode = (TreeNode)e.Item;
            if ((treeNode == null) || (treeNode.Tag is Container))
                return;

            if (e.Button == MouseButtons.Left)
            {
                DataObject data = new DataObject();
                data.SetData(new[] { (IBlobItem)treeNode.Tag });

                // initiate a drag-and-drop operation
                treeView.DoDragDrop(
                    data, /* data object */
                    DragDropEffects.Copy | DragDropEffects.Move /* allowed effects */);
            }
        }

        /// <summary>
        /// Handles the DragDrop event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void treeView_DragDrop(object sender, DragEventArgs e)
        {
            // if accepted effects don't include either move or copy, n.e.
            if (((e.Effect & DragDropEffects.Move) == 0) && ((e.Effect & DragDropEffects.Copy) == 0))
            {
                FinalizeDragDrop();
                return;
            }

            // A drop on empty tree space does nothing but still clears the highlights.
            Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));
            TreeNode node = treeView.GetNodeAt(clientPoint.X, clientPoint.Y);
            if (node != null)
                Controller.DoDrop(node.Tag, e.Data, e.Effect);

            FinalizeDragDrop();
        }

        /// <summary>
        /// Handles the DragEnter event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void treeView_DragEnter(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Handles the DragLeave event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void treeView_DragLeave(object sender, EventArgs e)
        {
            SetHoverNode(null);

            expandTimer.Stop();
        }

        /// <summary>
        /// Handles the DragOver event of the treeView control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Forms.DragEventArgs"/> instance containing the event data.</param>
        private void treeView_DragOver(object sender, DragEventArgs e)
        {
            // Hovering a collapsed node that has children, placeholder included, starts the 500 ms
            // expand timer; moving to another node stops it and restarts it for that node. An
            // unloaded node expanded this way goes through BeforeExpand.
            Point clientPoint = treeView.PointToClient(new Point(e.X, e.Y));
            TreeNode node = treeView.GetNodeAt(clientPoint.X, clientPoint.Y);
            if (node == null)
            {
                e.Effect = DragDropEffects.None;
                return;
            }

            SetHoverNode(node);

            node.EnsureVisible();

            if (!ReferenceEquals(node, expandTimer.Tag))
                expandTimer.Stop();

            if (!node.IsExpanded && node.Nodes.Count > 0)
            {
                expandTimer.Tag = node;
                expandTimer.Start();
            }

            // No highlight is cleared when the effect is None; the hovered node stays highlighted
            // until leave or drop.
            e.Effect = Controller.GetDragDropEffectsForTarget(node.Tag, e.Data, e.KeyState);
        }

        private void expandTimer_Tick(object sender, EventArgs e)
        {
            // The node may have been removed from the tree since the timer started, so TreeView is
            // checked before Expand.
            TreeNode node = (TreeNode)expandTimer.Tag;
            if ((node != null) && (node.TreeView != null))
                node.Expand();

            expandTimer.Tag = null;
            expandTimer.Stop();
        }

        /// <summary>
        /// Connects a clipboard watcher to this control's window handle so cut marks can be cleared
        /// when the clipboard changes.
        /// </summary>
        private void BlobUIControl_Load(object sender, EventArgs e)
        {
            // hook up the clipboard to keep track of the clip status for items
            ClipboardNotifier = new ClipboardChangeNotifier();
            ClipboardNotifier.ClipboardChanged += ClipChange_ClipboardChanged;
            ClipboardNotifier.AssignHandle(Handle);
            ClipboardNotifier.Install();
        }

        /// <summary>
        /// Any clipboard change ends the cut look: CutNode is cleared natively if still in a tree,
        /// otherwise forgotten, and all list cut marks are cleared.
        /// </summary>
        private void ClipChange_ClipboardChanged(object sender, EventArgs e)
        {
            if (CutNode != null)
            {
                if (CutNode.TreeView != null)
                    NativeHelper.ClearCutNode(treeView, CutNode);
                else
                    CutNode = null;
            }
            NativeHelper.ClearCutItems(listView);
        }

        /// <summary>
        /// A recreated window gets a new handle, so the clipboard watcher is attached and installed
        /// again.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            if (ClipboardNotifier != null)
            {
                ClipboardNotifier.AssignHandle(Handle);
                ClipboardNotifier.Install();
            }
        }

        // http://code.msdn.microsoft.com/KB919344
        protected override void WndProc(ref Message m)
        {
            // WM_APPCOMMAND carries mouse and keyboard application commands such as the back and
            // forward buttons.
            const int WM_APPCOMMAND = 0x319;

            if (m.Msg == WM_APPCOMMAND && AppCommand(ref m))
            {
                // Returning TRUE tells Windows the command was handled; otherwise base processing
                // passes it on.
                m.Result = new IntPtr(1);
                return;
            }

            base.WndProc(ref m);
        }

        /// <summary>
        /// The command sits in the high word of LParam with its top four device bits masked off;
        /// back and forward run only when the history allows, and otherwise false lets the message
        /// continue.
        /// </summary>
        protected virtual bool AppCommand(ref Message m)
        {
            uint cmd = (uint)((int)m.LParam >> 16) & 0x0FFF;
            switch (cmd)
            {
                case 1: // BACKWARD
                    if (CanGoBack())
                    {
                        GoBack();
                        return true;
                    }
                    break;
                case 2: // FORWARD
                    if (CanGoForward())
                    {
                        GoForward();
                        return true;
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// The container root's name cannot be edited; any other node is recorded as being edited.
        /// </summary>
        private void treeView_BeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            if (e.Node.Tag is Container)
            {
                e.CancelEdit = true;
                return;
            }
            LabelEditItem = e.Node;
        }

        private void treeView_AfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Label is null when the edit is cancelled; an empty name also skips the rename.
            bool cancelEdit = e.CancelEdit || String.IsNullOrEmpty(e.Label);
            if (!cancelEdit)
                Controller.RenameNode(e.Node, e.Label);

            // always cancel the edit, because data source is refreshed
            e.CancelEdit = true;
            LabelEditItem = null;
        }

        private void listView_BeforeLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Records the row for ProcessEscapeKey, which ends only tree edits.
            LabelEditItem = e.Item;
        }

        private void listView_AfterLabelEdit(object sender, LabelEditEventArgs e)
        {
            // Same rule as the tree: a null or empty label skips the rename.
            bool cancelEdit = e.CancelEdit || String.IsNullOrEmpty(e.Label);
            if (!cancelEdit)
                Controller.RenameItem(e.Item, e.Label);

            // always cancel the edit, because data source is refreshed
            e.CancelEdit = true;
            LabelEditItem = null;
        }

        private void treeView_MouseUp(object sender, MouseEventArgs e)
        {
            // The menu opens only over a node; treeView_MouseDown has already selected it.
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo hit = treeView.HitTest(new Point(e.X, e.Y));
                if (hit.Node != null)
                    ShowTreeViewContextMenu(e.Location);
            }
        }

        private void treeView_MouseDown(object sender, MouseEventArgs e)
        {
            // A right click selects the node first, so the menu acts on it; this selection also
            // raises AfterSelect and lists the node.
            if (e.Button == MouseButtons.Right)
            {
                TreeViewHitTestInfo hit = treeView.HitTest(new Point(e.X, e.Y));
                if (hit.Node != null)
                    treeView.SelectedNode = hit.Node;
            }
        }

        private void treeView_KeyUp(object sender, KeyEventArgs e)
        {
            // The Apps key opens the menu at the selected node's top-left corner.
            if (e.KeyData == Keys.Apps)
            {
                TreeNode node = treeView.SelectedNode;
                if (node != null)
                {
                    ShowTreeViewContextMenu(node.Bounds.Location);
                    e.Handled = true;
                }
            }
        }

        private void listView_KeyUp(object sender, KeyEventArgs e)
        {
            // The Apps key opens the menu at the focused row, or at the list's origin when no row
            // has focus.
            if (e.KeyData == Keys.Apps)
            {
                ListViewItem item = listView.FocusedItem;
                ShowListViewContextMenu(item != null ? item.Bounds.Location : new Point(0, 0));
                e.Handled = true;
            }
        }

        #region Blob ListView Cache

        /// <summary>
        /// Does nothing while the pane is hidden or a listing runs; null clears the preview.
        /// </summary>
        private void Preview(ListViewItem item)
        {
            if (IsPreviewEnabled())
            {
                VsUIShell.SetWaitCursor();
                this.PreviewManager.Preview((item == null) ? null : item.Tag as IBlobItem, true);
            }
        }

        #endregion Blob ListView Cache

        private void previewSplitContainer_Panel2_Resize(object sender, EventArgs e)
        {
            // Keeps the not-available notice centred whenever the preview pane is resized.
            ControlsHelper.CenterInParent(previewSplitContainer.Panel2, previewNotAvailable);
        }

        /// <summary>
        /// Uninstalls the clipboard watcher and the change notifiers before disposing the designer
        /// components.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (ClipboardNotifier != null)
                {
                    ClipboardNotifier.Uninstall();
                    ClipboardNotifier = null;
                }

                foreach (var notifier in Notifiers)
                    notifier.Uninstall();

                if (components != null)
                    components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
