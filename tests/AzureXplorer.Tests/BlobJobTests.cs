using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using TalraRo.AzureXplorer;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using VSXtra.Windows;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The blob jobs, as the host example runs them: a container of the development account is
    /// double-clicked in the explorer to open its blob window, whose commands are invoked as the
    /// window's menu does; the dialogs they open are answered. Azurite serves the blobs.
    /// </summary>
    public class BlobJobTests : IDisposable
    {
        static readonly Guid BlobCommands = new Guid("C83DCDB2-4A78-442A-8D1B-F9118E4F9EDB");
        static readonly StorageAccount Dev = StorageServicesTests.DevAccount();

        readonly string settings = Path.Combine(Path.GetTempPath(), "axblobs-" + Guid.NewGuid().ToString("N"));
        readonly List<IToolWindowPane> panes = new List<IToolWindowPane>();
        readonly AzureXplorerPackage package;
        readonly TreeView tree;
        readonly TreeNode containers;
        readonly Container container;
        IToolWindowPane pane;

        public BlobJobTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
            var accounts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "accounts.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(accounts));
            // A second account on azurite, reached as a cloud account by its host (stubs/start-services.sh names it).
            var protect = Type.GetType("System.Security.Cryptography.ProtectedData, System.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a").GetMethod("Protect");
            var key = Convert.ToBase64String((byte[])protect.Invoke(null, new object[] { Encoding.UTF8.GetBytes(Dev.AccountKey), null, 0 }));
            File.WriteAllText(accounts, "<Accounts><Account><IsDevStorage>true</IsDevStorage><Host>127.0.0.1</Host></Account>" +
                "<Account><Name>devstoreaccount2</Name><Key>" + key + "</Key><Host>127.0.0.1:10000/devstoreaccount2/</Host></Account></Accounts>");
            package = new AzureXplorerPackage();
            package.ToolWindowCreated += (s, e) => panes.Add(e.Pane);
            package.SetSite(null);
            package.MenuCommandService.GlobalInvoke(new CommandID(new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E"), 0x101));
            tree = package.FindToolWindow<AzureXplorerToolWindow>(0, false).HierarchyWindow.TreeView;
            var account = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Storage Accounts").Nodes.Cast<TreeNode>().Single(n => n.Text == "devstoreaccount1");
            account.Expand();
            containers = account.Nodes.Cast<TreeNode>().Single(n => n.Text == "Blob Containers");
            container = new BlobStorage(Dev).CreateContainer("b" + Guid.NewGuid().ToString("N").Substring(0, 10));
        }

        public void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            new BlobStorage(Dev).DeleteContainer(container.Name);
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }

        static void WaitFor(Func<bool> condition, [System.Runtime.CompilerServices.CallerLineNumber] int line = 0)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition(), "line " + line);
        }

        void Put(params string[] names)
        {
            foreach (var name in names)
                container.GetBlockBlobReference(name).Put(new MemoryStream(Encoding.UTF8.GetBytes(name)));
        }

        string[] Names(Func<IBlobItem, bool> where = null)
        {
            return container.ListBlobs().Cast<IBlobItem>().Where(where ?? (b => true)).Select(b => b.Name).OrderBy(n => n).ToArray();
        }

        /// <summary>Double-clicks the container in the explorer and waits for its listing.</summary>
        void Open(int count)
        {
            containers.Expand();
            WaitFor(() => containers.Nodes.Cast<TreeNode>().Any(n => n.Text == container.Name));
            var node = containers.Nodes.Cast<TreeNode>().Single(n => n.Text == container.Name);
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            pane = panes.Last();
            Assert.IsType<BlobToolWindow>(pane);
            WaitFor(() => Command(0x203).Enabled && Listed().Length == count);
        }

        BlobUIControl Control { get { return ((BlobToolWindow)pane).UIControl; } }
        ListView List { get { return (ListView)Control.Controls.Find("listView", true).Single(); } }
        TreeView Tree { get { return (TreeView)Control.Controls.Find("treeView", true).Single(); } }

        string[] Listed()
        {
            return Enumerable.Range(0, List.VirtualListSize).Select(i => List.Items[i].Text).ToArray();
        }

        /// <summary>Focuses the list and selects the named items, as a click does.</summary>
        void Select(params string[] names)
        {
            List.Focus();
            WaitFor(() => List.Focused);
            List.SelectedIndices.Clear();
            var items = Listed();
            foreach (var name in names) List.SelectedIndices.Add(Array.IndexOf(items, name));
            List.FocusedItem = List.Items[Array.IndexOf(items, names[0])];
        }

        OleMenuCommand Command(int id)
        {
            var command = pane.Commands[new CommandID(BlobCommands, id)];
            VSXtra.Commands.CommandBinder.UpdateStatus(command);
            return command;
        }

        OleMenuCommand Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID id)
        {
            var command = pane.Commands[new CommandID(Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97, (int)id)];
            VSXtra.Commands.CommandBinder.UpdateStatus(command);
            return command;
        }

        /// <summary>Runs the enabled command while answer acts on each dialog it opens.</summary>
        static void Run(OleMenuCommand command, Action<Form> answer = null)
        {
            Assert.True(command.Enabled);
            Answering(() => command.Invoke(null, IntPtr.Zero), answer);
        }

        static void Answering(Action action, Action<Form> answer)
        {
            var seen = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null || form.GetType().Name == "HourGlassForm") return;
                seen.Add(form);
                if (answer != null) form.BeginInvoke((Action)(() => answer(form)));
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
        }

        [Fact]
        public void Browser_OpensFoldersByPrefixAndGoesBackForwardAndUp()
        {
            Put("a.txt", "dir/b.txt", "dir/sub/c.txt");
            Open(2);
            Select("dir");
            typeof(BlobUIControl).GetMethod("listView_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, new object[] { List, null });
            WaitFor(() => Listed().OrderBy(n => n).SequenceEqual(new[] { "b.txt", "sub" }));
            Assert.Equal("dir", Tree.SelectedNode.Text);

            Run(Command(0x202));
            WaitFor(() => Listed().Contains("a.txt"));
            Run(Command(0x200));
            WaitFor(() => Listed().Contains("b.txt"));
            Run(Command(0x201));
            WaitFor(() => Listed().Contains("a.txt"));
            Assert.False(Command(0x201).Enabled);

            Run(Command(0x302));
            Assert.Equal(View.List, List.View);
            Assert.True(Command(0x302).Checked);
            Assert.False(Command(0x301).Checked);
        }
            void OpenFolder(string name)
        {
            Select(name);
            typeof(BlobUIControl).GetMethod("listView_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, new object[] { List, null });
            WaitFor(() => Tree.SelectedNode.Text == name && Command(0x203).Enabled);
        }

        static string[] Names(IEnumerable<IBlobItem> items)
        {
            return items.Select(b => b.Name).OrderBy(n => n).ToArray();
        }

        /// <summary>Answers a message box with the given result; other dialogs go to form.</summary>
        static Action<Form> Dialogs(DialogResult message, Action<Form> form = null)
        {
            return f =>
            {
                if (f.GetType().Name == "MessageBoxForm") f.DialogResult = message;
                else if (form != null) form(f);
            };
        }

        [Fact]
        public void Browser_CopiesCutsPastesRenamesMakesFoldersAndDeletes()
        {
            Put("a.txt", "b.txt");
            Open(2);
            Run(Command(628), f => { f.Controls.Find("textBox", true).Single().Text = "new"; ((Button)f.AcceptButton).PerformClick(); });
            WaitFor(() => Listed().Contains("new"));

            Select("a.txt");
            Run(Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Copy));
            OpenFolder("new");
            Run(Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Paste));
            WaitFor(() => container.GetBlockBlobReference("new/a.txt").Exists());
            WaitFor(() => Listed().Contains("a.txt"));
            Run(Command(0x202));
            WaitFor(() => Listed().Contains("b.txt"));

            Select("b.txt");
            Run(Command(625));
            typeof(BlobUIControl).GetMethod("listView_AfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Control, new object[] { List, new LabelEditEventArgs(List.FocusedItem.Index, "c.txt") });
            WaitFor(() => Listed().Contains("c.txt") && !Listed().Contains("b.txt"));

            Select("c.txt");
            Run(Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Cut));
            OpenFolder("new");
            Run(Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Paste));
            WaitFor(() => Listed().Contains("c.txt"));
            Assert.Equal(new[] { "a.txt", "new" }, Names(container.ListBlobs()));
            Assert.True(container.GetBlockBlobReference("new/c.txt").Exists());

            Run(Command(0x202));
            WaitFor(() => Listed().Contains("a.txt"));
            Select("a.txt");
            Run(Standard(Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete), Dialogs(DialogResult.Yes));
            WaitFor(() => !Listed().Contains("a.txt"));
            Assert.Equal(new[] { "new" }, Names(container.ListBlobs()));
        }
            T Opened<T>() where T : Form
        {
            WaitFor(() => Application.OpenForms.OfType<T>().Any());
            return Application.OpenForms.OfType<T>().Single();
        }

        [Fact]
        public void ListClicks_ARightClickOnASelectedBlobKeepsTheSelectionAndStartsNoRename()
        {
            Put("a.txt", "b.txt");
            Open(2);
            Select("a.txt", "b.txt");
            // Mono's list takes the click in its item control, which raises the list's MouseDown first.
            var items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(List);
            var edited = items.GetType().GetField("edit_item", BindingFlags.NonPublic | BindingFlags.Instance);
            var row = List.GetItemRect(List.FocusedItem.Index);
            items.GetType().GetMethod("ItemsMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(items,
                new object[] { items, new MouseEventArgs(MouseButtons.Right, 1, row.X + 5 - items.Left, row.Y + row.Height / 2 - items.Top, 0) });
            Assert.Null(edited.GetValue(items));
            Assert.Equal(2, List.SelectedIndices.Count);

            Run(Command(625));
            Assert.NotNull(edited.GetValue(items));
        }

        [Fact]
        public void SearchAndSizeReport_ListTheMatchingAndAllBlobs()
        {
            Put("log1.txt", "dir/log2.txt", "dir/other.bin");
            Open(2);
            Run(Command(601));
            var search = Application.OpenForms.Cast<Form>().Single(f => f.Name == "SearchForm");
            search.Controls.Find("searchTextBox", true).Single().Text = "log*";
            ((Button)search.Controls.Find("searchButton", true).Single()).PerformClick();
            var found = (ListView)search.Controls.Find("resultsListView", true).Single();
            WaitFor(() => (found.VirtualMode ? found.VirtualListSize : found.Items.Count) == 2);

            Run(Command(600));
            var report = Application.OpenForms.Cast<Form>().Single(f => f.Name == "ReportForm");
            var rows = (ListView)report.Controls.Find("resultsListView", true).Single();
            WaitFor(() => rows.VirtualListSize == 3);
            var row = Enumerable.Range(0, 3).Select(i => rows.Items[i]).Single(i => i.Text.EndsWith("other.bin"));
            Assert.Equal(new[] { "dir/other.bin", "1 KB" }, new[] { row.Text, row.SubItems[1].Text });
        }
            static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        /// <summary>Answers Mono's file dialog with the path, as typed in its name box.</summary>
        static Action<Form> FileDialog(string path)
        {
            return f =>
            {
                Descendants(f).OfType<ComboBox>().Single(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                Descendants(f).OfType<Button>().Single(b => b.Text == "Open").PerformClick();
            };
        }

        [Fact]
        public void UploadAndDownload_BlockAndPageBlobs()
        {
            var local = Path.Combine(settings, "up");
            Directory.CreateDirectory(local);
            // Mono's file dialogs open on the desktop folder and warn when it is missing.
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Desktop"));
            File.WriteAllText(Path.Combine(local, "block.txt"), "block");
            File.WriteAllBytes(Path.Combine(local, "page.vhd"), Enumerable.Range(0, 1024).Select(i => (byte)i).ToArray());
            Open(0);
            Run(Command(0x250), FileDialog(Path.Combine(local, "block.txt")));
            WaitFor(() => Listed().Contains("block.txt"));
            Run(Command(0x251), FileDialog(Path.Combine(local, "page.vhd")));
            WaitFor(() => Listed().Contains("page.vhd"));
            Assert.Equal(new[] { BlobType.BlockBlob, BlobType.PageBlob }, container.ListBlobs().Cast<Blob>().OrderBy(b => b.Name).Select(b => b.Properties.BlobType).ToArray());

            var target = Path.Combine(settings, "down");
            Directory.CreateDirectory(target);
            Select("block.txt", "page.vhd");
            // The folder dialog opens on the path it holds, as after an earlier download there.
            ((FolderBrowserDialog)typeof(BlobUIControl).GetField("folderBrowserDialog", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Control)).SelectedPath = target;
            Run(Command(0x252), f => Descendants(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick());
            // The file appears when its download starts; the hourglass window hides once all have ended.
            WaitFor(() => File.Exists(Path.Combine(target, "page.vhd")) && !Application.OpenForms.Cast<Form>().Any(f => f.Visible && f.GetType().Name == "HourGlassForm"));
            Assert.Equal(File.ReadAllBytes(Path.Combine(local, "page.vhd")), File.ReadAllBytes(Path.Combine(target, "page.vhd")));
            Assert.Equal("block", File.ReadAllText(Path.Combine(target, "block.txt")));
        }

        [Fact]
        public void ContentTypes_AMappedExtensionTypesTheUploadedBlob()
        {
            var local = Path.Combine(settings, "up");
            Directory.CreateDirectory(local);
            Directory.CreateDirectory(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Desktop"));
            File.WriteAllText(Path.Combine(local, "data.tlx"), "tlx");
            Open(0);
            Run(Command(0x253), f =>
            {
                if (f.GetType().Name != "ContentTypesForm") return;
                Answering(() => Descendants(f).OfType<Button>().Single(b => b.Text == "&Add...").PerformClick(), e =>
                {
                    // Typed as a user does: each box keeps the focus while it is filled, so leaving it
                    // hands its text to the model.
                    foreach (var box in new[] { Find<TextBox>(e, "extensionTextBox"), Find<TextBox>(e, "contentTypeTextBox") })
                    {
                        box.Focus();
                        WaitFor(() => box.Focused);
                        box.Text = box.Name == "extensionTextBox" ? ".tlx" : "application/x-tlx";
                    }
                    Find<Button>(e, "okButton").Focus();
                    Find<Button>(e, "okButton").PerformClick();
                });
                Descendants(f).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
            });
            Assert.Contains("application/x-tlx", File.ReadAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "mimetypes.xml")));
            Run(Command(0x250), FileDialog(Path.Combine(local, "data.tlx")));
            var blob = container.GetBlockBlobReference("data.tlx");
            WaitFor(() => blob.Exists() && blob.GetProperties() && blob.Properties.ContentType == "application/x-tlx");
        }
            Control Preview(string type)
        {
            Func<Control> find = () => Descendants(Control).FirstOrDefault(c => c.GetType().Name == type && c.Visible);
            WaitFor(() => find() != null);
            return find();
        }

        [Fact]
        public void Preview_ShowsTheBlobAsHexTextAndImage()
        {
            Put("a.txt");
            var png = new MemoryStream();
            using (var bitmap = new System.Drawing.Bitmap(4, 3)) bitmap.Save(png, System.Drawing.Imaging.ImageFormat.Png);
            container.GetBlockBlobReference("i.png").Put(new MemoryStream(png.ToArray()));
            Open(2);
            Select("a.txt");
            Run(Command(0x254));
            var hex = Descendants(Preview("HexPreviewUI")).Single(c => c.GetType().Name == "HexBox");
            WaitFor(() => hex.GetType().GetProperty("ByteProvider").GetValue(hex) != null);
            Assert.Equal(5L, ((Be.Windows.Forms.IByteProvider)hex.GetType().GetProperty("ByteProvider").GetValue(hex)).Length);

            Run(Command(0x255));
            WaitFor(() => Preview("TextPreviewUI").Text == "a.txt");

            Select("i.png");
            Run(Command(0x256));
            var image = (PictureBox)Preview("ImagePreviewUI");
            WaitFor(() => image.Image != null && image.Image.Width == 4);
        }
            static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        [Fact]
        public void Properties_SetHeadersMetadataPublicAccessAndGiveASignedUrl()
        {
            Put("a.txt");
            Open(1);
            Select("a.txt");
            Run(Command(0x204));
            var form = Application.OpenForms.Cast<Form>().Single(f => f.Name == "BlobPropertiesForm");
            Answering(() => Find<Button>(form, "advancedButton").PerformClick(), f => { Find<TextBox>(f, "contentTypeTextBox").Text = "text/x-test"; Find<Button>(f, "okButton").PerformClick(); });
            var tabs = Find<TabControl>(form, "tabControl");
            tabs.SelectedTab = Find<TabPage>(form, "metaDataTabPage");
            var grid = Find<DataGridView>(form, "metaDataGridView");
            WaitFor(() => grid.Enabled);
            var row = grid.Rows[grid.Rows.Add()];
            row.Cells[0].Value = "owner";
            row.Cells[1].Value = "test";
            string url = null;
            tabs.SelectedTab = Find<TabPage>(form, "generalTabPage");
            Answering(() => Find<Button>(form, "signaturesButton").PerformClick(), f =>
            {
                // The default expiry, an hour on, signs the URL.
                var signature = ((BindingSource)Find<DataGridView>(f, "signaturesGridView").DataSource)[0];
                url = (string)signature.GetType().GetProperty("Signature").GetValue(signature);
                f.Close();
            });
            Assert.Equal("a.txt", new System.Net.WebClient().DownloadString(url));
            Find<Button>(form, "okButton").PerformClick();
            var blob = container.GetBlockBlobReference("a.txt");
            WaitFor(() => blob.GetProperties() && blob.Properties.ContentType == "text/x-test");
            Assert.Equal("test", blob.GetMetadata()["owner"]);

            var node = containers.Nodes.Cast<TreeNode>().Single(n => n.Text == container.Name);
            tree.SelectedNode = node;
            package.MenuCommandService.GlobalInvoke(new CommandID(new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E"), 0x1103));
            form = Application.OpenForms.Cast<Form>().Last(f => f.Name == "BlobPropertiesForm" && !f.IsDisposed);
            Find<TabControl>(form, "tabControl").SelectedTab = Find<TabPage>(form, "policiesTabPage");
            var acl = Find<ComboBox>(form, "aclComboBox");
            WaitFor(() => acl.Enabled);
            acl.SelectedIndex = (int)ContainerAccessControl.Blob;
            Find<Button>(form, "okButton").PerformClick();
            WaitFor(() => container.GetAcl().PublicAccess == ContainerAccessControl.Blob);
        }

        [Fact]
        public void Properties_ListOnlyTheBlobsOwnSnapshots()
        {
            Put("a.txt", "a.txt.bak");
            container.GetBlockBlobReference("a.txt").CreateSnapshot();
            container.GetBlockBlobReference("a.txt.bak").CreateSnapshot();
            Open(2);
            Select("a.txt");
            Run(Command(0x204));
            var form = Application.OpenForms.Cast<Form>().Single(f => f.Name == "BlobPropertiesForm");
            Find<TabControl>(form, "tabControl").SelectedTab = Find<TabPage>(form, "snapshotsTabPage");
            var list = Find<ListView>(form, "snapshotsListView");
            WaitFor(() => list.Enabled);
            Assert.Equal(1, list.Items.Count);
        }

        [Fact]
        public void Policies_StoreAContainerPolicyThatSignsABlobUrl()
        {
            Put("a.txt");
            Open(1);
            containers.Expand();
            tree.SelectedNode = containers.Nodes.Cast<TreeNode>().Single(n => n.Text == container.Name);
            package.MenuCommandService.GlobalInvoke(new CommandID(new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E"), 0x1103));
            var form = Application.OpenForms.Cast<Form>().Last(f => f.Name == "BlobPropertiesForm");
            Find<TabControl>(form, "tabControl").SelectedTab = Find<TabPage>(form, "policiesTabPage");
            WaitFor(() => Find<ComboBox>(form, "aclComboBox").Enabled);
            Answering(() => Find<Button>(form, "policiesButton").PerformClick(), f =>
            {
                if (f.GetType().Name == "PolicyEditForm")
                {
                    Find<TextBox>(f, "idTextBox").Text = "reader";
                    Find<CheckBox>(f, "readBlobCheckBox").Checked = true;
                    Find<DateTimePicker>(f, "startDateTimePicker").Checked = true;
                    Find<DateTimePicker>(f, "startDateTimePicker").Value = DateTime.Now.AddHours(-1);
                    Find<Button>(f, "okButton").PerformClick();
                    return;
                }
                Descendants(f).OfType<Button>().Single(b => b.Text == "&New...").PerformClick();
                ((Button)f.AcceptButton).PerformClick();
            });
            Find<Button>(form, "okButton").PerformClick();
            // The start is read back, as the policy form shows it on reopening.
            WaitFor(() => container.GetAcl().SharedAccessPolicies.Any(p => p.Id == "reader" && p.StartTime.HasValue));

            Select("a.txt");
            Run(Command(0x204));
            form = Application.OpenForms.Cast<Form>().Last(f => f.Name == "BlobPropertiesForm" && !f.IsDisposed);
            string url = null;
            Answering(() => Find<Button>(form, "signaturesButton").PerformClick(), f =>
            {
                if (f.Name == "ContainerPolicyForm")
                {
                    var policies = Find<ListView>(f, "listView");
                    WaitFor(() => policies.Items.Count == 1);
                    policies.Items[0].Checked = true;
                    Find<Button>(f, "okButton").PerformClick();
                    return;
                }
                Find<Button>(f, "browseButton").PerformClick();
                // The policy leaves the expiry open, so the signature gives it.
                Find<DateTimePicker>(f, "expiryDateTimePicker").Checked = true;
                Find<DateTimePicker>(f, "expiryDateTimePicker").Value = DateTime.Now.AddHours(2);
                var signature = ((BindingSource)Find<DataGridView>(f, "signaturesGridView").DataSource)[0];
                url = (string)signature.GetType().GetProperty("Signature").GetValue(signature);
                f.Close();
            });
            Assert.Contains("si=reader", url);
            Assert.Equal("a.txt", new System.Net.WebClient().DownloadString(url));
        }

        static readonly StorageAccount Other = new StorageAccount("devstoreaccount2", Dev.AccountKey) { DomainName = "127.0.0.1:10000/devstoreaccount2/" };

        /// <summary>The blob services node of the second account, a cloud account on azurite.</summary>
        TreeNode OtherBlobs()
        {
            var account = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Storage Accounts").Nodes.Cast<TreeNode>().Single(n => n.Text == "devstoreaccount2");
            account.Expand();
            return account.Nodes.Cast<TreeNode>().Single(n => n.Text == "Blob Containers");
        }

        void Properties(TreeNode node, Action<Form> answer)
        {
            tree.SelectedNode = node;
            Answering(() => package.MenuCommandService.GlobalInvoke(new CommandID(new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E"), 0x1103)), answer);
        }

        [Fact]
        public void Analytics_SetTheBlobServiceLogging()
        {
            var storage = new BlobStorage(Other);
            storage.SetProperties(new StorageServiceProperties());
            Properties(OtherBlobs(), f =>
            {
                var ok = Find<Button>(f, "okButton");
                WaitFor(() => ok.Enabled);
                Find<CheckBox>(f, "logReadReqsCheckBox").Checked = true;
                Find<CheckBox>(f, "loggingRetentionCheckBox").Checked = true;
                Find<NumericUpDown>(f, "loggingRetentionNumericUpDown").Value = 3;
                ok.PerformClick();
            });
            var properties = storage.GetProperties();
            // Azurite keeps the logging half; the Metrics element of this API version it drops.
            Assert.Equal(new object[] { true, false, 3 }, new object[] { properties.LogReadRequests, properties.LogWriteRequests, properties.LogRetentionDays });
        }

        [Fact]
        public void CopyAndMove_BlobsFromAnotherAccount()
        {
            var source = new BlobStorage(Other).CreateContainer("b" + Guid.NewGuid().ToString("N").Substring(0, 10));
            foreach (var name in new[] { "a.txt", "b.txt" })
                source.GetBlockBlobReference(name).Put(new MemoryStream(Encoding.UTF8.GetBytes(name)));
            var folder = OtherBlobs();
            folder.Expand();
            WaitFor(() => folder.Nodes.Cast<TreeNode>().Any(n => n.Text == source.Name));
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(folder.Nodes.Cast<TreeNode>().Single(n => n.Text == source.Name), MouseButtons.Left, 2, 0, 0) });
            pane = panes.Last();
            WaitFor(() => Command(0x203).Enabled && Listed().Length == 2);

            Action<Form> target = f =>
            {
                if (f.GetType().Name == "MessageBoxForm") return;
                var accounts = Descendants(f).OfType<TreeView>().Single();
                WaitFor(() => accounts.Nodes.Cast<TreeNode>().Any(n => n.Text == "devstoreaccount1"));
                var dev = accounts.Nodes.Cast<TreeNode>().Single(n => n.Text == "devstoreaccount1");
                dev.Expand();
                WaitFor(() => dev.Nodes.Cast<TreeNode>().Any(n => n.Text == container.Name));
                accounts.SelectedNode = dev.Nodes.Cast<TreeNode>().Single(n => n.Text == container.Name);
                ((Button)f.AcceptButton).PerformClick();
            };
            Select("a.txt");
            Run(Command(0x260), target);
            WaitFor(() => container.GetBlockBlobReference("a.txt").Exists());
            Select("b.txt");
            Run(Command(0x261), target);
            WaitFor(() => container.GetBlockBlobReference("b.txt").Exists() && !source.GetBlockBlobReference("b.txt").Exists());
            Assert.True(source.GetBlockBlobReference("a.txt").Exists());
            new BlobStorage(Other).DeleteContainer(source.Name);
        }
    }
}
