using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using TalraRo.AzureXplorer;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.BlobService;
using TalraRo.AzureXplorer.Services.QueueService;
using TalraRo.AzureXplorer.Services.TableService;
using VSXtra.Windows;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The storage jobs from the explorer, as the host example runs them: nodes of the development
    /// account are double-clicked to open their tool windows, and commands go through the package's
    /// command service or the window's own commands. Azurite serves blobs and queues, the Atom table
    /// stand-in tables (see stubs/start-services.sh).
    /// </summary>
    public class StorageJobTests : IDisposable
    {
        internal static readonly Guid ExplorerCommands = new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E");
        internal static readonly Guid TableCommands = new Guid("2EDA92FD-8783-474E-BBF1-FFD74933EC8D");

        internal readonly string settings = Path.Combine(Path.GetTempPath(), "axjobs-" + Guid.NewGuid().ToString("N"));
        internal readonly List<IToolWindowPane> panes = new List<IToolWindowPane>();
        internal readonly AzureXplorerPackage package;
        internal readonly TreeView tree;
        internal readonly TreeNode account;
        internal static readonly StorageAccount Dev = StorageServicesTests.DevAccount();

        public StorageJobTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
            var accounts = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "accounts.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(accounts));
            File.WriteAllText(accounts, "<Accounts><Account><IsDevStorage>true</IsDevStorage><Host>127.0.0.1</Host></Account></Accounts>");
            package = new AzureXplorerPackage();
            package.ToolWindowCreated += (s, e) => panes.Add(e.Pane);
            package.SetSite(null);
            package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, 0x101));
            tree = package.FindToolWindow<AzureXplorerToolWindow>(0, false).HierarchyWindow.TreeView;
            account = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Storage Accounts").Nodes.Cast<TreeNode>().Single(n => n.Text == "devstoreaccount1");
            account.Expand();
        }

        public void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }

        internal static string Unique(string prefix)
        {
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        internal static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        internal TreeNode Folder(string text)
        {
            var folder = account.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
            folder.Expand();
            return folder;
        }

        internal TreeNode Child(TreeNode parent, string text)
        {
            WaitFor(() => parent.Nodes.Cast<TreeNode>().Any(n => n.Text == text));
            return parent.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

        /// <summary>Runs the action while answer acts on each dialog it opens.</summary>
        internal static void Answering(Action action, Action<Form> answer)
        {
            var seen = Application.OpenForms.Cast<Form>().ToList();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null) return;
                seen.Add(form);
                form.BeginInvoke((Action)(() => answer(form)));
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

        internal void Explorer(TreeNode node, int id, Action<Form> answer = null)
        {
            tree.SelectedNode = node;
            Action run = () => package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, id));
            if (answer == null) run(); else Answering(run, answer);
        }

        /// <summary>Double-clicks the node, as the user opens its tool window.</summary>
        internal IToolWindowPane Open(TreeNode node)
        {
            var count = panes.Count;
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            Assert.Equal(count + 1, panes.Count);
            return panes.Last();
        }

        internal static void Command(IToolWindowPane pane, Guid set, int id, Action<Form> answer = null)
        {
            var command = pane.Commands[new CommandID(set, id)];
            VSXtra.Commands.CommandBinder.UpdateStatus(command);
            Assert.True(command.Enabled);
            Action run = () => command.Invoke(null, IntPtr.Zero);
            if (answer == null) run(); else Answering(run, answer);
        }

        internal static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        internal static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        internal static TableEntity Entity(string pk, string rk, params object[] nameValues)
        {
            var e = new TableEntity { PartitionKey = pk, RowKey = rk };
            for (var i = 0; i < nameValues.Length; i += 2)
                e.Properties.Add(new TableEntityProperty { Name = (string)nameValues[i], Type = nameValues[i + 1] is int ? EntityPropertyType.Int32 : EntityPropertyType.String, Value = nameValues[i + 1] });
            return e;
        }

        internal static void Insert(string table, params TableEntity[] entities)
        {
            var ctx = new TableStorageDataServiceContext(Dev);
            foreach (var e in entities) ctx.CreateEntity(table, e);
            ctx.SaveBatchChangesWithRetries();
        }

        internal static List<TableEntity> Rows(string table)
        {
            string pk = null, rk = null;
            var rows = new List<TableEntity>();
            do rows.AddRange(new TableStorageDataServiceContext(Dev).GetEntities<TableEntity>(table, ref pk, ref rk)); while (pk != null);
            return rows;
        }

        static readonly CommandID Delete = new CommandID(Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97, (int)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete);

        /// <summary>Answers a message box with the given result; other dialogs go to form.</summary>
        internal static Action<Form> Dialogs(DialogResult message, Action<Form> form = null)
        {
            return f =>
            {
                if (f.GetType().Name == "MessageBoxForm") f.DialogResult = message;
                else if (form != null && f.GetType().Name != "HourGlassForm") form(f);
            };
        }

        internal static void Enter(Form form, string textBox, string text)
        {
            var box = Find<TextBox>(form, textBox);
            box.Text = text;
            foreach (Binding binding in box.DataBindings) binding.WriteValue();
        }

        internal static void Click(Form form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }

        internal IToolWindowPane OpenTable(string table)
        {
            var pane = Open(Child(Folder("Tables"), table));
            WaitFor(() => Grid(pane).Rows.Count == Rows(table).Count);
            return pane;
        }

        internal static DataGridView Grid(IToolWindowPane pane)
        {
            return Find<DataGridView>(pane.Frame.Form, "mainDataGridView");
        }

        [Fact]
        public void Tables_AreCreatedClearedAndDeletedFromTheExplorer()
        {
            var table = Unique("t");
            var folder = Folder("Tables");
            Explorer(folder, 0x1107, Dialogs(DialogResult.OK, f => { Find<TextBox>(f, "textBox").Text = table; Click(f, "okButton"); }));
            var node = Child(folder, table);
            Assert.Contains(table, new TableStorage(Dev).ListTables());

            // Past one batch of 100, so the progress after the first batch is reported.
            Insert(table, Enumerable.Range(0, 100).Select(i => Entity("p", i.ToString())).ToArray());
            Insert(table, Entity("q", "1"));
            Explorer(node, 0x1116, Dialogs(DialogResult.Yes));
            WaitFor(() => Rows(table).Count == 0);

            tree.SelectedNode = node;
            Answering(() => package.MenuCommandService.GlobalInvoke(Delete), Dialogs(DialogResult.Yes));
            WaitFor(() => !new TableStorage(Dev).ListTables().Contains(table));
            Assert.DoesNotContain(node, folder.Nodes.Cast<TreeNode>());
        }

        [Fact]
        public void TableWindow_QueriesTheTableAndDeletesTheSelectedEntities()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            Insert(table, Entity("p", "1", "Name", "one"), Entity("p", "2", "Name", "two"), Entity("q", "1", "Name", "three"));
            var pane = OpenTable(table);
            var grid = Grid(pane);
            Assert.Equal(new[] { "one", "two", "three" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["Name"].Value).ToArray());

            grid.ClearSelection();
            grid.Rows[0].Selected = grid.Rows[2].Selected = true;
            Command(pane, TableCommands, 0x205, Dialogs(DialogResult.Yes));
            WaitFor(() => grid.Rows.Count == 1);
            Assert.Equal("p|2", string.Join(",", Rows(table).Select(e => e.PartitionKey + "|" + e.RowKey)));
        }

        /// <summary>Picks the text format with the separator at index (0 comma, 1 semicolon).</summary>
        static void Delimited(Form form, int separator)
        {
            Find<RadioButton>(form, "csvRadioButton").Checked = true;
            Find<ComboBox>(form, "separatorComboBox").SelectedIndex = separator;
        }

        [Fact]
        public void Export_WritesTheTableAsDelimitedText()
        {
            var table = Unique("t");
            var file = Path.Combine(settings, "export.csv");
            new TableStorage(Dev).CreateTable(table);
            Insert(table, Entity("p", "1", "Name", "a \"quoted\", text", "N", 7));
            var pane = OpenTable(table);

            Command(pane, TableCommands, 0x250, Dialogs(DialogResult.OK, f => { Delimited(f, 1); Enter(f, "destTextBox", file); Click(f, "exportButton"); }));
            var lines = File.ReadAllLines(file);
            Assert.Equal("PartitionKey;RowKey;Timestamp;Name;N", lines[0]);
            Assert.StartsWith("\"p\";\"1\";", lines[1]);
            Assert.EndsWith(";\"a \"\"quoted\"\", text\";7", lines[1]);
        }

        [Fact]
        public void Import_ReadsADelimitedFileIntoTheTable()
        {
            var table = Unique("t");
            var file = Path.Combine(settings, "import.csv");
            File.WriteAllText(file, "PartitionKey,RowKey,Name,Extra\np,1,one\np,2,\"two, quoted\",x,ignored\n");
            new TableStorage(Dev).CreateTable(table);
            var pane = OpenTable(table);

            Command(pane, TableCommands, 0x251, Dialogs(DialogResult.OK, f => { Delimited(f, 0); Enter(f, "sourceTextBox", file); Click(f, "importButton"); }));
            var rows = Rows(table);
            Assert.Equal(new[] { "one", "two, quoted" }, rows.Select(e => e.Properties.Single(p => p.Name == "Name").Value).ToArray());
            Assert.Equal(new object[] { null, "x" }, rows.Select(e => e.Properties.SingleOrDefault(p => p.Name == "Extra")?.Value).ToArray());
        }

        [Fact]
        public void GenerateData_FillsTheTableWithGeneratedRows()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            var pane = OpenTable(table);
            bool editBegun = true, laidOut = false;

            Command(pane, TableCommands, 595, Dialogs(DialogResult.OK, f =>
            {
                // The table settings' designer is shown whole inside the dialog.
                var designer = Find<Panel>(f, "designerPanel").Controls[0];
                Assert.True(f.ClientRectangle.Contains(f.RectangleToClient(designer.RectangleToScreen(designer.ClientRectangle))));
                // A click on the selected Table row begins no label edit: Mono ends a refused one inside the click, and fails.
                var props = Find<ListView>(f, "propsListView");
                var items = (Control)typeof(ListView).GetField("item_control", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(props);
                var at = items.PointToClient(props.PointToScreen(props.Items[0].Bounds.Location + new System.Drawing.Size(5, 5)));
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(items, new object[] { new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0) });
                editBegun = items.Controls.OfType<TextBox>().Any();
                // A Double column named Value; its designer's controls each lie inside their group box, clear of the others. Sequential, delta 3, from 10.
                f.GetType().GetMethod("AddProperty", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
                var name = items.Controls.OfType<TextBox>().Single();
                name.Text = "Value";
                typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(name, new object[] { new KeyEventArgs(Keys.Return) });
                props.Items[3].Selected = true;
                Find<ComboBox>(f, "propTypeComboBox").SelectedIndex = (int)EntityPropertyType.Double;
                var doubles = Find<Panel>(f, "designerPanel").Controls[0];
                laidOut = doubles.Controls.OfType<GroupBox>().Select(box => box.Controls.Cast<Control>().ToList()).All(inner =>
                    inner.All(c => c.Parent.ClientRectangle.Contains(c.Bounds) && !inner.Any(o => o != c && o.Bounds.IntersectsWith(c.Bounds))));
                Find<RadioButton>(doubles, "sequentialRadioButton").Checked = true;
                Find<NumericUpDown>(doubles, "deltaNumericUpDown").Value = 3;
                Find<NumericUpDown>(doubles, "maxNumericUpDown").Value = 100000;
                Find<NumericUpDown>(doubles, "minNumericUpDown").Value = 10;
                Click(f, "genButton");
                f.BeginInvoke((Action)f.Close);
            }));
            var rows = Rows(table);
            Assert.Equal(1000, rows.Count);
            Assert.Equal(1000, rows.Select(e => e.RowKey).Distinct().Count());
            Assert.True(laidOut);
            Assert.Equal(Enumerable.Range(0, 1000).Select(i => 10.0 + 3 * i), rows.Select(e => (double)e.Properties.Single(p => p.Name == "Value").Value).OrderBy(v => v));
            Assert.False(editBegun);
        }

        [Fact]
        public void GenerateData_F2AfterAPropertyIsRemovedLeavesTheDialogOpen()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            var pane = OpenTable(table);
            int count = 0;
            Exception error = null;

            Command(pane, TableCommands, 595, Dialogs(DialogResult.OK, f =>
            {
                // A new property removed with Delete leaves no property selected, and F2 then has none to rename.
                var props = Find<ListView>(f, "propsListView");
                var keyDown = typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                f.GetType().GetMethod("AddProperty", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(f, null);
                props.Items[3].Selected = true;
                try
                {
                    keyDown.Invoke(props, new object[] { new KeyEventArgs(Keys.Delete) });
                    keyDown.Invoke(props, new object[] { new KeyEventArgs(Keys.F2) });
                }
                catch (TargetInvocationException e)
                {
                    error = e.InnerException;
                }
                count = props.Items.Count;
                f.BeginInvoke((Action)f.Close);
            }));
            Assert.Null(error);
            Assert.Equal(3, count);
        }

        [Fact]
        public void GenerateData_RandomInt64sSpanTheirMinToTheirMax()
        {
            var gen = new TalraRo.AzureXplorer.Gen.Int64Generator();
            gen.Initialize(new TalraRo.AzureXplorer.Gen.Int64GeneratorParameters { Low = -1, High = 1 });
            var values = Enumerable.Range(0, 300).Select(i => (long)gen.Next()).ToList();
            Assert.Equal(new long[] { -1, 0, 1 }, values.Distinct().OrderBy(v => v));
        }

        [Fact]
        public void GenerateData_ASeededGeneratorRepeatsItsValuesAfterAReset()
        {
            var gen = new TalraRo.AzureXplorer.Gen.Int64Generator();
            gen.Initialize(new TalraRo.AzureXplorer.Gen.Int64GeneratorParameters { Low = 0, High = 1000000, Seed = 7 });
            var first = Enumerable.Range(0, 20).Select(i => gen.Next()).ToList();
            gen.Reset();
            Assert.Equal(first, Enumerable.Range(0, 20).Select(i => gen.Next()));
        }

        [Fact]
        public void ContainersAndQueues_AreCreatedAndDeletedFromTheExplorer()
        {
            var name = Unique("c");
            var blobs = new BlobStorage(Dev);
            var queues = new QueueStorage(Dev);
            foreach (var kind in new[] { Tuple.Create("Blob Containers", 0x1106, (Func<bool>)(() => blobs.ListContainers(null).Any(c => c.Name == name))),
                                         Tuple.Create("Queues", 0x1108, (Func<bool>)(() => queues.ListQueues().Any(q => q.Name == name))) })
            {
                var folder = Folder(kind.Item1);
                Explorer(folder, kind.Item2, Dialogs(DialogResult.OK, f =>
                {
                    Descendants(f).OfType<TextBox>().First().Text = name;
                    ((Button)f.AcceptButton ?? Descendants(f).OfType<Button>().First(b => b.Name == "okButton")).PerformClick();
                }));
                var node = Child(folder, name);
                Assert.True(kind.Item3());

                tree.SelectedNode = node;
                Answering(() => package.MenuCommandService.GlobalInvoke(Delete), Dialogs(DialogResult.Yes));
                WaitFor(() => !kind.Item3());
            }
        }

        [Fact]
        public void QueueWindow_PeeksTheQueuesMessages()
        {
            var name = Unique("q");
            var queue = new QueueStorage(Dev).CreateQueue(name);
            queue.PutMessage("first", TimeSpan.FromHours(1));
            queue.PutMessage("second", TimeSpan.FromHours(1));
            var pane = Open(Child(Folder("Queues"), name));
            var list = Find<ListView>(pane.Frame.Form, "queueListView");
            WaitFor(() => list.Items.Count == 2);
        }

        [Fact]
        public void BlobWindow_ListsTheContainersFoldersAndBlobs()
        {
            var name = Unique("c");
            var container = new BlobStorage(Dev).CreateContainer(name);
            foreach (var blob in new[] { "a.txt", "dir/b.txt" })
                container.GetBlockBlobReference(blob).Put(new MemoryStream(System.Text.Encoding.UTF8.GetBytes(blob)));
            var pane = Open(Child(Folder("Blob Containers"), name));
            var list = Descendants(pane.Frame.Form).OfType<ListView>().First();
            Func<int> count = () => list.VirtualMode ? list.VirtualListSize : list.Items.Count;
            WaitFor(() => count() == 2);
            Assert.Equal(new[] { "a.txt", "dir" }, Enumerable.Range(0, count()).Select(i => list.Items[i].Text).OrderBy(t => t).ToArray());
        }
    }
}
