/*
 * Drives a dialog for picking a container or folder under a writable AzureBlobs account, filling
 * the tree lazily. Loading adds one node per account, each with a placeholder child so it can be
 * expanded; expanding swaps the placeholder for children fetched through the controller, each
 * again with a placeholder. Selecting a node stores its Tag in the controller's model as the
 * target. Image list indices are shared state: 0 accounts, 1 containers, 2 folders.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AzureBlobs.Helpers;
using TalraRo.CloudXplorer.AzureBlobs.Infrastructure;
using TalraRo.CloudXplorer.AzureBlobs.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using Container = TalraRo.CloudXplorer.AzureBlobs.Infrastructure.Container;

#endregion

namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    /// <summary>
    /// A dialog that allows the user to browse and select
    /// a container or folder in a storage account.
    /// </summary>
    internal partial class BrowseFolderForm : Form
    {
        #region Controller

        /// <summary>
        /// Gets the controller.
        /// </summary>
        /// <value>The controller.</value>
        public BrowseFolderController Controller { get; private set; }

        #endregion

        #region Construction

        public BrowseFolderForm()
        {
            InitializeComponent();

            FormHelper.Init(this);

            this.Controller = new BrowseFolderController();
        }

        #endregion

        #region methods

        /// <summary>
        /// A node counts as loaded when it has no children or its first child is not the
        /// placeholder, so a node whose load found nothing is never reloaded.
        /// </summary>
        private static bool IsNodePopulated(TreeNode node)
        {
            // is empty or first node is not a *node* item      
            return node.Nodes.Count == 0 || !(node.Nodes[0] is NotLoadedNode);
        }

        /// <summary>
        /// Placeholder child marking a node whose real children have not been fetched yet.
        /// </summary>
        private class NotLoadedNode : TreeNode { }

        #endregion

        #region events

        private void BrowseFolderForm_Load(object sender, EventArgs e)
        {
            NativeMethods.SetWindowTheme(new HandleRef(this, treeView.Handle), "explorer", null);

            // Images 0 and 1 are added here in this order, and the ImageIndex values set on nodes
            // depend on it.
            imageList.ImageSize = SystemInformation.SmallIconSize;
            imageList.Images.Add(new Icon(Resources.StorageAccountIcon, SystemInformation.SmallIconSize));
            imageList.Images.Add(new Icon(Resources.HardDrive, SystemInformation.SmallIconSize));

            Cursor = Cursors.AppStarting;

            // Account nodes are added in a posted callback, so the Load handler returns before the
            // account list is read.
            BeginInvoke(new MethodInvoker(() =>
            {
                var accounts = IoC.Resolve<IAccountManager>().Accounts;
                if (accounts != null)
                {
                    treeView.BeginUpdate();
                    try
                    {
                        // Only AzureBlobs accounts that are not read-only are offered.
                        foreach (var account in accounts.Where(x => x.Type == StorageAccountType.AzureBlobs).Where(x => !x.IsReadOnly))
                        {
                            var node = new TreeNode
                            {
                                Tag = account,
                                Text = string.IsNullOrEmpty(account.DisplayName) ? account.AccountInfo.AccountName : account.DisplayName,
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
            }));
        }

        private async void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            var node = e.Node;
            if (IsNodePopulated(node) || node.Tag == null)
            {
                return;
            }

            // Dropping the placeholder before the await keeps a second expand from starting
            // another load, because the node then counts as loaded.
            node.Nodes.Clear();
            node.Text += Resources.LoadingTreeView;

            Cursor = Cursors.AppStarting;

            try
            {
                var items = await Controller.LoadItemsAsync(node.Tag);

                // The form may have closed, or the node may have been removed, while the load ran;
                // then nothing is added.
                if (IsDisposed || node.TreeView == null) return;

                treeView.BeginUpdate();
                try
                {
                    // A container list and a folder list are told apart by their element type;
                    // anything else adds no children.
                    var containers = items as IEnumerable<Container>;
                    if (containers != null)
                    {
                        foreach (var container in containers)
                        {
                            var child = new TreeNode
                            {
                                Tag = container,
                                Text = container.Name,
                                SelectedImageIndex = 1,
                                ImageIndex = 1
                            };
                            child.Nodes.Add(new NotLoadedNode());
                            node.Nodes.Add(child);
                        }
                    }
                    else
                    {
                        var folders = items as IEnumerable<Folder>;
                        if (folders != null)
                        {
                            foreach (var folder in folders)
                            {
                                // The folder icon goes in at index 2 once, while only the two
                                // load-time images exist; if none is found, folder nodes show no
                                // image and the lookup repeats for the next folder.
                                if (imageList.Images.Count <= 2)
                                {
                                    var folderIcon = ImageListHelper.GetSystem32FolderIcon();
                                    if (folderIcon != null)
                                    {
                                        imageList.Images.Add(folderIcon);
                                    }
                                }

                                var child = new TreeNode
                                {
                                    Tag = folder,
                                    Text = folder.Name,
                                    SelectedImageIndex = 2,
                                    ImageIndex = 2
                                };
                                child.Nodes.Add(new NotLoadedNode());
                                node.Nodes.Add(child);
                            }
                        }
                    }

                    // The handler returned to the tree view at the await while the node had no
                    // children, so the node is expanded again now that they exist.
                    node.Expand();
                }
                finally
                {
                    treeView.EndUpdate();
                }
            }
            catch (Exception ex)
            {
                if (!IsDisposed && node.TreeView != null)
                {
                    // On failure the placeholder is restored and the node collapsed, so a later
                    // expand retries the load.
                    node.Nodes.Clear();
                    node.Nodes.Add(new NotLoadedNode());
                    node.Collapse();
                    TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    Cursor = Cursors.Default;
                    // The loading suffix is removed by cutting the text at its last space.
                    node.Text = node.Text.Substring(0, node.Text.LastIndexOf(' '));
                }
            }
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                // Account nodes also set the target, but OK stays disabled for them; only nodes
                // below the root level, containers and folders, can be accepted.
                Controller.Model.Target = e.Node.Tag;
            }

            okButton.Enabled = e.Node != null && e.Node.Level > 0;
        }

        #endregion
    }
}
