using System.Collections;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.BlobService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Picks the target container or folder of a copy or move: the saved accounts, their
    /// containers and folders, loaded as they are opened.
    /// </summary>
    internal class BrowseFolderForm : Form
    {
        private const string LoadingText = "Loading...";
        private readonly TreeView treeView = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private readonly Button okButton = new Button { Text = "OK", DialogResult = DialogResult.OK, Enabled = false };
        private readonly Button cancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public BrowseFolderController Controller { get; private set; }

        public BrowseFolderForm()
        {
            Controller = new BrowseFolderController();
            Text = "Browse for Folder";
            Font = VsUIShell.GetShellFont() ?? System.Drawing.SystemFonts.IconTitleFont;
            Width = 360;
            Height = 420;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            AcceptButton = okButton;
            CancelButton = cancelButton;
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, Dock = DockStyle.Bottom, AutoSize = true };
            buttons.Controls.Add(cancelButton);
            buttons.Controls.Add(okButton);
            Controls.Add(treeView);
            Controls.Add(buttons);

            Load += (sender, e) => Controller.LoadAccounts((exc, result) => Fill(treeView.Nodes, exc, result));
            treeView.BeforeExpand += (sender, e) =>
            {
                if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Tag == null)
                {
                    var node = e.Node;
                    Controller.LoadItems(node.Tag, (exc, result) => Fill(node.Nodes, exc, result));
                }
            };
            treeView.AfterSelect += (sender, e) =>
            {
                Controller.Model.Target = e.Node.Tag is IStorageAccount ? null : e.Node.Tag;
                okButton.Enabled = Controller.Model.Target != null;
            };
        }

        private void Fill(TreeNodeCollection nodes, System.Exception exc, object items)
        {
            if (IsDisposed)
                return;
            nodes.Clear();
            if (exc != null)
            {
                VsMessageBox.Show(exc.Message, icon: MessageBoxIcon.Stop);
                return;
            }
            foreach (var item in (IEnumerable)items)
            {
                var node = nodes.Add(item is IStorageAccount ? ((IStorageAccount)item).AccountName : item is IBlobItem ? ((IBlobItem)item).Name : item is Container ? ((Container)item).Name : item.ToString());
                node.Tag = item;
                node.Nodes.Add(LoadingText);
            }
        }
    }
}
