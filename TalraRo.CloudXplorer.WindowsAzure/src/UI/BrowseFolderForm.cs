/*
 * Folder picker that shows a tree of cloud storage accounts, their containers and the blob
 * directories below them, loaded one level at a time. Each node that has not been loaded carries a
 * single NotLoadedNode placeholder, so the tree shows an expand arrow for it. On expand, the form
 * removes the placeholder and calls LoadItems on the controller, which lists the children on a
 * background task and calls back on the UI thread. Selecting a node writes its Tag into the
 * model's Target, while OK is enabled only for nodes below the account level.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.CloudXplorer.Common;
using TalraRo.CloudXplorer.Common.Infrastructure;
using TalraRo.CloudXplorer.Common.Storage;
using TalraRo.CloudXplorer.WindowsAzure.BlobService;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    internal partial class BrowseFolderForm : Form
    {
        public BrowseFolderController Controller { get; private set; }

        public BrowseFolderForm()
        {
            InitializeComponent();
            Font = SystemFonts.DialogFont;
            Controller = new BrowseFolderController();
        }

        /// <summary>
        /// A node counts as populated when it has no children or its first child is not a
        /// placeholder, so a node holding only the placeholder still needs loading.
        /// </summary>
        private static bool IsNodePopulated(TreeNode node)
        {
            return node.Nodes.Count == 0 || !(node.Nodes[0] is NotLoadedNode);
        }

        private void BrowseFolderForm_Load(object sender, EventArgs e)
        {
            // The "explorer" theme gives the tree the same look as Windows Explorer's tree view.
            NativeMethods.SetWindowTheme(new HandleRef(this, treeView.Handle), "explorer", null);

            // Image index 0 is used for accounts and index 1 for containers, while index 2, a
            // folder icon, is added later when directories first appear.
            imageList.Images.Add(new Icon(Resources.StorageAccountIcon, SystemInformation.SmallIconSize));
            imageList.Images.Add(new Icon(Resources.HardDrive, SystemInformation.SmallIconSize));

            Cursor = Cursors.AppStarting;

            // BeginInvoke runs the account listing after Load has finished, so the form can appear
            // first with the busy cursor showing.
            BeginInvoke(new MethodInvoker(() =>
            {
                var accounts = IoC.Resolve<IAccountManager>().Accounts;
                if(accounts!=null)
                {
                    treeView.BeginUpdate();
                    try
                    {
                        // Only accounts of the WindowsAzure type are listed, so development
                        // storage accounts are left out.
                        foreach (var storageAccount in accounts.Where(x => x.Type == StorageAccountType.WindowsAzure))
                        {
                            var account = storageAccount;
                            var newNode = new TreeNode
                            {
                                Tag = account,
                                Text = string.IsNullOrEmpty(account.DisplayName) ? account.AccountInfo.AccountName : account.DisplayName,
                                SelectedImageIndex = 0,
                                ImageIndex = 0
                            };

                            newNode.Nodes.Add(new NotLoadedNode());

                            treeView.Nodes.Add(newNode);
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

        private void treeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            var node = e.Node;

            // Nodes that are already loaded, or whose Tag is null, are not loaded again.
            if (IsNodePopulated(node) || node.Tag == null)
                return;

            // With the placeholder gone, a second expand during loading finds the node populated
            // and does not start another load.
            node.Nodes.Clear();

            // The callback later removes this suffix by cutting the text at its last space.
            node.Text += Resources.LoadingTreeView;

            Cursor = Cursors.AppStarting;

            Controller.LoadItems(node.Tag, (exc, result) =>
            {
                // A result that arrives after the form is disposed, or after the node has been
                // removed from the tree, is ignored.
                if (IsDisposed || node.TreeView == null)
                    return;

                Cursor = Cursors.Default;

                // For example, the text "my account Loading" is cut back to "my account", since
                // the cut happens at the last space only.
                node.Text = node.Text.Substring(0, node.Text.LastIndexOf(' '));

                if (exc == null)
                {
                    treeView.BeginUpdate();
                    try
                    {
                        // The runtime type of the result decides the node kind: containers get
                        // image 1, and directories get image 2.
                        var ctrs = result as IEnumerable<Container>;
                        if (ctrs != null)
                        {
                            foreach (var container in ctrs)
                            {
                                var newNode = new TreeNode
                                {
                                    Tag = container,
                                    Text = container.Name,
                                    SelectedImageIndex = 1,
                                    ImageIndex = 1
                                };

                                newNode.Nodes.Add(new NotLoadedNode());

                                node.Nodes.Add(newNode);
                            }
                        }
                        else
                        {
                            var blobDrs = result as IEnumerable<BlobDirectory>;
                            if (blobDrs != null)
                            {
                                foreach (var blobDir in blobDrs)
                                {
                                    // The folder icon is added at most once, and if the lookup
                                    // returns null it is tried again for the next directory.
                                    if (imageList.Images.Count <= 2)
                                    {
                                        var folderIcon = ImageListHelper.GetSystem32FolderIcon();
                                        if (folderIcon != null)
                                            imageList.Images.Add(folderIcon);
                                    }

                                    var newNode = new TreeNode
                                    {
                                        Tag = blobDir,
                                        Text = blobDir.Name,
                                        SelectedImageIndex = 2,
                                        ImageIndex = 2
                                    };

                                    newNode.Nodes.Add(new NotLoadedNode());

                                    node.Nodes.Add(newNode);
                                }
                            }
                        }
                        // The node is expanded again because the original expand found it empty
                        // after the placeholder was removed.
                        node.Expand();
                    }
                    finally
                    {
                        treeView.EndUpdate();
                    }
                }
                else
                {
                    // The placeholder is put back so the node can be loaded again on the next
                    // expand.
                    node.Nodes.Add(new NotLoadedNode());
                    node.Collapse();
                    MessageBox.Show(this, exc.GetBaseException().Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            });
        }

        private void treeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (e.Node != null)
                Controller.Model.Target = e.Node.Tag;
            // Level 0 holds the accounts, so only containers and directories can be confirmed,
            // although Target is still set when a root node is selected.
            okButton.Enabled = e.Node != null && e.Node.Level > 0;
        }

        private class NotLoadedNode : TreeNode
        {
        }
    }

    /// <summary>
    /// Runs the listing calls for BrowseFolderForm and holds the model that records the chosen
    /// target.
    /// </summary>
    internal class BrowseFolderController
    {
        public BrowseFolderModel Model { get; private set; }

        public BrowseFolderController()
        {
            Model = new BrowseFolderModel();
        }

        /// <summary>
        /// The callback runs on the synchronization context that is current when LoadItems is
        /// called, which is the UI thread when the form calls it.
        /// </summary>
        public void LoadItems(object parent, Action<Exception, IEnumerable<object>> callback)
        {
            Task.Factory.StartNew<IEnumerable<object>>(() =>
            {
                if (parent is IStorageAccount)
                {
                    // ToList forces the listing to run on the background task instead of later,
                    // during enumeration on the UI thread.
                    return new BlobStorage((IStorageAccount)parent).ListContainers(null).ToList();
                }
                if (parent is Container)
                {
                    // Only BlobDirectory items are kept, so plain blobs never appear in the tree.
                    return ((Container)parent).ListBlobs().OfType<BlobDirectory>().ToList();
                }
                if (parent is BlobDirectory)
                {
                    return ((BlobDirectory)parent).ListBlobs().OfType<BlobDirectory>().ToList();
                }
                // A parent of any other type yields an empty list.
                return Enumerable.Empty<object>();
            }).ContinueWith(e =>
            {
                // Result is read only when the task did not fail, because reading it on a faulted
                // task would rethrow, and on failure the callback receives the AggregateException
                // with a null result.
                callback.Invoke(e.Exception, e.Exception == null ? e.Result : null);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
