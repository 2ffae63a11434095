/*
 * Shows a dialog for picking a Google Storage destination as a tree of accounts, buckets and
 * folders that loads one level at a time. Each unloaded node carries a single NotLoadedNode
 * placeholder child so that it shows an expand arrow. Expanding such a node clears the
 * placeholder, appends a suffix to its text and asks the controller for its children. Selecting a
 * node stores its Tag as the model's Target. With no source the roots are the writable Google
 * Storage accounts; otherwise the roots are the children of the source.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;
using TalraRo.CloudXplorer.GoogleStorage.Helpers;
using TalraRo.CloudXplorer.GoogleStorage.Properties;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal partial class BrowseFolderForm : Form
    {
        public BrowseFolderController Controller { get; private set; }

        public BrowseFolderForm(object source)
        {
            InitializeComponent();
            FormHelper.Init(this);

            Controller = new BrowseFolderController(source);
        }

        /// <summary>
        /// Marker used as the only child of a node whose children have not been fetched; it has no
        /// members, so only its type matters.
        /// </summary>
        private class NotLoadedNode : TreeNode
        {
        }

        private static bool IsNodePopulated(TreeNode node)
        {
            // A node counts as loaded when it has no children or its first child is real; an empty
            // folder ends up with zero children and so is never fetched again.
            return node.Nodes.Count == 0 || !(node.Nodes[0] is NotLoadedNode);
        }

        /// <summary>
        /// Adds the fetched children under parent, or at the tree root when parent is null; the
        /// runtime type of the result picks the icon (1 for buckets, 2 for folders), and any other
        /// sequence adds nothing.
        /// </summary>
        private async Task LoadItemsAsync(TreeNode parent, object source)
        {
            Cursor = Cursors.AppStarting;

            try
            {
                var items = await Controller.LoadItemsAsync(source);

                // The await can finish after the dialog has closed, so every UI access after it
                // checks IsDisposed first.
                if (!IsDisposed)
                {
                    treeView.BeginUpdate();

                    try
                    {
                        TreeNode node;

                        if (items is IEnumerable<GsBucket>)
                        {
                            foreach (var item in (IEnumerable<GsBucket>)items)
                            {
                                node = new TreeNode()
                                {
                                    Tag = item,
                                    Text = item.Name,
                                    SelectedImageIndex = 1,
                                    ImageIndex = 1
                                };
                                node.Nodes.Add(new NotLoadedNode());
                                if (parent != null)
                                {
                                    parent.Nodes.Add(node);
                                }
                                else
                                {
                                    treeView.Nodes.Add(node);
                                }
                            }
                        }
                        else if (items is IEnumerable<GsFolder>)
                        {
                            foreach (var item in (IEnumerable<GsFolder>)items)
                            {
                                // The folder icon becomes image 2 the first time folders arrive;
                                // the count check stops it from being added again.
                                if (imageList.Images.Count <= 2)
                                {
                                    Icon icon = ImageListHelper.GetSystem32FolderIcon();
                                    if (icon != null)
                                    {
                                        imageList.Images.Add(icon);
                                    }
                                }

                                node = new TreeNode()
                                {
                                    Tag = item,
                                    Text = item.Name,
                                    SelectedImageIndex = 2,
                                    ImageIndex = 2
                                };
                                node.Nodes.Add(new NotLoadedNode());
                                if (parent != null)
                                {
                                    parent.Nodes.Add(node);
                                }
                                else
                                {
                                    treeView.Nodes.Add(node);
                                }
                            }
                        }

                        // Expanding here raises BeforeExpand again, but the node now has real
                        // children or none, so IsNodePopulated returns true and no second load
                        // starts.
                        if (parent != null)
                        {
                            parent.Expand();
                        }
                    }
                    finally
                    {
                        treeView.EndUpdate();
                    }
                }
            }
            catch (Exception ex)
            {
                if (!IsDisposed)
                {
                    if (parent != null)
                    {
                        // Puts the placeholder back so the node loads again when next expanded.
                        parent.Nodes.Clear();
                        parent.Nodes.Add(new NotLoadedNode());
                        parent.Collapse();
                    }

                    TaskDialogMessageBox.Show(this, ex.GetExceptionMessage(), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    Cursor = Cursors.Default;

                    if (parent != null && parent.TreeView != null)
                    {
                        // Removes the expanding suffix by cutting the text at its last space,
                        // which relies on the suffix starting with a space. This is skipped for
                        // the root load and for a node that has left the tree.
                        parent.Text = parent.Text.Substring(0, parent.Text.LastIndexOf(' '));
                    }
                }
            }
        }

        private async void BrowseFolderForm_Load(object sender, EventArgs e)
        {
            // Gives the tree the Explorer visual style through the native SetWindowTheme call.
            NativeMethods.SetWindowTheme(new HandleRef(this, treeView.Handle), "explorer", null);

            imageList.ImageSize = SystemInformation.SmallIconSize;
            // Images 0 and 1 are the account and bucket icons; their order must match the
            // ImageIndex values given to nodes.
            imageList.Images.Add(new Icon(Resources.StorageAccountIcon, SystemInformation.SmallIconSize));
            imageList.Images.Add(new Icon(Resources.HardDrive, SystemInformation.SmallIconSize));

            if (Controller.Model.Source == null)
            {
                Cursor = Cursors.AppStarting;

                // BeginInvoke posts the account listing to the message queue, so Load returns and
                // the form can appear before the tree is filled.
                BeginInvoke((MethodInvoker)delegate()
                {
                    var accounts = IoC.Resolve<IAccountManager>().Accounts;
                    if (accounts != null)
                    {
                        treeView.BeginUpdate();

                        try
                        {
                            // Only Google Storage accounts that are not read-only are offered as
                            // destinations.
                            foreach (var account in accounts.Where(x => x.Type == StorageAccountType.GoogleStorage).Where(x => x.IsReadOnly == false))
                            {
                                var node = new TreeNode()
                                {
                                    Tag = account,
                                    Text = String.IsNullOrEmpty(account.DisplayName) ? account.AccountInfo.AccountName : account.DisplayName,
                                    SelectedImageIndex = 0,
                                    ImageIndex = 0
                                };
                                node.Nodes.Add(new NotLoadedNode());
                                treeView.Nodes.Add(node);
                            }
                        }
                        finally
                        {
                            treeView.EndUpdate();
                        }
                    }

                    Cursor = Cursors.Default;
                });
            }
            else
            {
                await LoadItemsAsync(null, Controller.Model.Source);
            }
        }

        private async void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            TreeNode parent = e.Node;

            // A node without a Tag gives the controller nothing to load from.
            if (IsNodePopulated(parent) || parent.Tag == null)
            {
                return;
            }

            // Clearing removes the placeholder; if the load fails, the catch block in
            // LoadItemsAsync puts it back.
            parent.Nodes.Clear();
            parent.Text = parent.Text + Resources.Expanding;

            await LoadItemsAsync(parent, parent.Tag);
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                Controller.Model.Target = e.Node.Tag;
            }

            // With a source, any node can be accepted. Without one, level 0 holds accounts, so
            // only buckets and folders enable OK; for example, selecting an account node sets
            // Target but leaves OK disabled.
            okButton.Enabled = e.Node != null && (Controller.Model.Source != null || e.Node.Level > 0);
        }
    }
}
