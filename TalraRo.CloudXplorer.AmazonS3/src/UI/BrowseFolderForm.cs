/*
 * Dialog for picking an S3 account, bucket or folder from a tree that loads on demand. Load fills
 * the roots with either the writable S3 accounts or, when a source was given, that source's
 * children. Each node gets a NotLoadedNode child so it shows an expand arrow. Expanding a node
 * swaps that placeholder for real children through LoadItems, which fetches them from the
 * controller. Selecting a node stores its Tag as the model's Target.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TalraRo.CloudXplorer.AmazonS3.Helpers;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;

using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AmazonS3.UI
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
        /// A node counts as populated when it has no children or its first child is not the
        /// placeholder. Only unpopulated nodes load on expand.
        /// </summary>
        private static bool IsNodePopulated(TreeNode node)
        {
            return node.Nodes.Count == 0 || !(node.Nodes[0] is NotLoadedNode);
        }

        /// <summary>
        /// A null parent puts items at the tree root, which is the initial load when a source is
        /// given. IsDisposed is checked after the await because the dialog can close while the
        /// request runs.
        /// </summary>
        private async Task LoadItems(TreeNode parent, object source)
        {
            this.Cursor = Cursors.AppStarting;
            try
            {
                IEnumerable<object> items;
                try
                {
                    items=await Controller.LoadItemsAsync(source);
                    if (!IsDisposed)
                    {
                        treeView.BeginUpdate();
                        try
                        {
                            // Image indexes follow the order set in Load and here: 0 is account, 1
                            // is bucket and 2 is folder.
                            if (items is IEnumerable<S3Bucket>)
                            {
                                foreach (var item in (IEnumerable<S3Bucket>)items)
                                {
                                    var node = new TreeNode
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
                            else if (items is IEnumerable<S3Folder>)
                            {
                                foreach (var folder in (IEnumerable<S3Folder>)items)
                                {
                                    // The folder icon is added only while the list holds at most
                                    // the two icons from Load, so it goes in once at index 2.
                                    if (imageList.Images.Count <= 2)
                                    {
                                        var folderIcon = ImageListHelper.GetSystem32FolderIcon();
                                        if (folderIcon != null)
                                        {
                                            imageList.Images.Add(folderIcon);
                                        }
                                    }
                                    var node = new TreeNode
                                    {
                                        Tag = folder,
                                        Text = folder.Name,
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
                            if (parent != null)
                            {
                                // Expanding here is needed because BeforeExpand cleared the node's
                                // children before loading.
                                parent.Expand();
                            }
                        }
                        finally
                        {
                            treeView.EndUpdate();
                        }
                    }
                }
                catch(System.Exception ex)
                {
                    if (!IsDisposed)
                    {
                        // Collapsing after restoring the placeholder lets the user retry by
                        // expanding the node again.
                        if (parent != null)
                        {
                            // Puts the placeholder back so the node loads again when next expanded.
                            parent.Nodes.Clear();
                            parent.Nodes.Add(new NotLoadedNode());
                            parent.Collapse();
                        }
                        TaskDialogMessageBox.Show(this, ExceptionHelper.GetExceptionMessage(ex), Resources.CloudXplorer, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
            finally
            {
                if (!IsDisposed)
                {
                    this.Cursor = Cursors.Default;
                    if (parent != null && parent.TreeView != null)
                    {
                        // Cuts the text at its last space, removing the loading marker that
                        // BeforeExpand appended. Nodes no longer in a tree are skipped.
                        parent.Text = parent.Text.Substring(0, parent.Text.LastIndexOf(' '));
                    }
                }
            }
        }

        /// <summary>
        /// Icons 0 and 1 are added here, before any node is created, so the fixed image indexes
        /// resolve.
        /// </summary>
        private async void BrowseFolderForm_Load(object sender, EventArgs e)
        {
            NativeMethods.SetWindowTheme(new HandleRef(this, treeView.Handle), "explorer", null);

            imageList.ImageSize = SystemInformation.SmallIconSize;
            imageList.Images.Add(new Icon(Resources.StorageAccountIcon, SystemInformation.SmallIconSize));
            imageList.Images.Add(new Icon(Resources.HardDrive, SystemInformation.SmallIconSize));

            this.Cursor = Cursors.AppStarting;
            // With no source, the roots are the accounts. This work is posted with BeginInvoke so
            // it runs after Load returns, on the UI thread.
            if (Controller.Model.Source == null)
            {
                this.BeginInvoke(new MethodInvoker(() => {
                    var accounts = IoC.Resolve<IAccountManager>().Accounts;
                    if (accounts != null)
                    {
                        treeView.BeginUpdate();
                        try
                        {
                            // Only Amazon S3 accounts that are not read-only are listed.
                            foreach (var account in accounts.Where(x => x.Type == StorageAccountType.AmazonS3).Where(x => !x.IsReadOnly))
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
                    this.Cursor = Cursors.Default;                    

                }));
            }
            else
            {
                // call the method asynchronously and
                // wait for the task to complete
                await LoadItems(null, Controller.Model.Source);

            }
        }

        /// <summary>
        /// The placeholder is cleared and a loading marker appended before the await. The node
        /// stays empty until LoadItems adds children and expands it, or restores the placeholder on
        /// failure.
        /// </summary>
        private async void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            var treeNode = e.Node;
            if (!IsNodePopulated(treeNode) && treeNode.Tag != null)
            {
                treeNode.Nodes.Clear();
                treeNode.Text = treeNode.Text + Resources.Expanding;
                this.Cursor = Cursors.AppStarting;

                await LoadItems(treeNode, treeNode.Tag);

            }
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
            {
                // Target is updated on every non-null selection, even when OK then stays disabled.
                Controller.Model.Target = e.Node.Tag;
            }
            // With account roots (no source), level-0 account nodes cannot be chosen. With a
            // source, any node can be chosen.
            okButton.Enabled = e.Node != null && (Controller.Model.Source != null || e.Node.Level > 0);
        }

        /// <summary>
        /// Marker type: when it is a node's first child, that node's children have not been loaded
        /// yet.
        /// </summary>
        private class NotLoadedNode : TreeNode
        {
            public NotLoadedNode()
            {
            }
        }

    }//class
}//namespace
