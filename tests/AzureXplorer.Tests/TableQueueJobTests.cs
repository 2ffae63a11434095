using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services;
using TalraRo.AzureXplorer.Services.QueueService;
using TalraRo.AzureXplorer.Services.TableService;
using VSXtra.Windows;
using Xunit;
using static AzureXplorer.Tests.StorageJobTests;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The table and queue window jobs from the explorer, driven as StorageJobTests drives them:
    /// the windows' commands open the dialogs, which the tests fill in and confirm.
    /// </summary>
    public class TableQueueJobTests : IDisposable
    {
        static readonly Guid QueueCommands = new Guid("D06C3952-BF20-401C-ABC4-FB01DF6CB546");
        readonly StorageJobTests explorer = new StorageJobTests();

        public void Dispose()
        {
            explorer.Dispose();
        }

        IToolWindowPane OpenQueue(string name)
        {
            return explorer.Open(explorer.Child(explorer.Folder("Queues"), name));
        }

        [Fact]
        public void XmlExport_IsImportedIntoAnotherTable()
        {
            string source = Unique("t"), target = Unique("t");
            var file = Path.Combine(explorer.settings, "export.xml");
            new TableStorage(Dev).CreateTable(source);
            new TableStorage(Dev).CreateTable(target);
            Insert(source, Entity("p", "1", "Name", "one", "N", 7));

            string shown = null;
            Command(explorer.OpenTable(source), TableCommands, 0x250, Dialogs(DialogResult.OK, f => { shown = Find<ComboBox>(f, "tableComboBox").Text; Enter(f, "destTextBox", file); Click(f, "exportButton"); }));
            Assert.Equal(source, shown);
            Command(explorer.OpenTable(target), TableCommands, 0x251, Dialogs(DialogResult.OK, f => { Enter(f, "sourceTextBox", file); Click(f, "importButton"); }));
            var row = Rows(target).Single();
            Assert.Equal("p|1|one|7", string.Join("|", row.PartitionKey, row.RowKey, row.Properties.Single(p => p.Name == "Name").Value, row.Properties.Single(p => p.Name == "N").Value));
        }

        static Microsoft.VisualStudio.Shell.OleMenuCommand Status(IToolWindowPane pane, Guid set, int id)
        {
            var command = pane.Commands[new System.ComponentModel.Design.CommandID(set, id)];
            VSXtra.Commands.CommandBinder.UpdateStatus(command);
            return command;
        }

        /// <summary>Fills the entity dialog's last property row, adding one when asked.</summary>
        static void Property(Form form, bool add, string name, string value)
        {
            if (add) Click(form, "addPropertyButton");
            var row = Descendants(form).Last(c => c.GetType().Name == "EntityPropertyTemplate");
            Find<TextBox>(row, "nameTextBox").Text = name;
            Find<TextBox>(row, "valueTextBox").Text = value;
            Click(form, "saveButton");
        }

        [Fact]
        public void TableWindow_AddsAndEditsEntitiesUnlessReadOnly()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            var pane = explorer.OpenTable(table);
            var grid = Grid(pane);
            WaitFor(() => Status(pane, TableCommands, 512).Enabled);

            // Rows added past the panel's height, and Add property after them, never overlap.
            var overlap = false;
            Command(pane, TableCommands, 512, Dialogs(DialogResult.OK, f =>
            {
                Enter(f, "partitionKeyTextBox", "p"); Enter(f, "rowKeyTextBox", "1");
                for (var i = 0; i < 12; i++)
                {
                    Click(f, "addPropertyButton");
                    var rows = Find<FlowLayoutPanel>(f, "flowLayoutPanel").Controls.Cast<Control>().Select(c => c.Bounds).ToList();
                    overlap |= rows.Any(a => rows.Count(a.IntersectsWith) > 1);
                }
                Property(f, true, "Name", "one");
            }));
            WaitFor(() => grid.Rows.Count == 1);
            Assert.False(overlap);
            Assert.Equal("one", Rows(table).Single().Properties.Single(p => p.Name == "Name").Value);

            grid.CurrentCell = grid.Rows[0].Cells[0];
            Command(pane, TableCommands, 513, Dialogs(DialogResult.OK, f => Property(f, false, "Name", "two")));
            WaitFor(() => "two".Equals(Rows(table).Single().Properties.Single(p => p.Name == "Name").Value));

            Command(pane, TableCommands, 519);
            Assert.True(Status(pane, TableCommands, 519).Checked);
            Assert.False(Status(pane, TableCommands, 513).Enabled);
            var preview = Status(pane, TableCommands, 520).Checked;
            Command(pane, TableCommands, 520);
            Assert.NotEqual(preview, Status(pane, TableCommands, 520).Checked);
        }

        [Fact]
        public void TableWindow_KeepsABinaryValueThatIsNoBase64AsItsText()
        {
            var helper = typeof(TalraRo.AzureXplorer.AzureXplorerPackage).Assembly.GetType("TalraRo.AzureXplorer.Helpers.EntityPropertyHelper");
            Assert.Equal(System.Text.Encoding.UTF8.GetBytes("base64:no base64!"), helper.GetMethod("GetConvertedValue").Invoke(null, new object[] { EntityPropertyType.Binary, "base64:no base64!" }));
        }

        [Fact]
        public void TableWindow_FetchesMoreAndAllAndKeepsSearches()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            for (var batch = 0; batch < 11; batch++)
                Insert(table, Enumerable.Range(batch * 100, batch < 10 ? 100 : 5).Select(i => Entity("p", i.ToString("D4"))).ToArray());
            var pane = explorer.Open(explorer.Child(explorer.Folder("Tables"), table));
            var grid = Grid(pane);
            WaitFor(() => grid.Rows.Count == 1000 && Status(pane, TableCommands, 768).Enabled);

            Command(pane, TableCommands, 768);
            WaitFor(() => grid.Rows.Count == 1005 && Status(pane, TableCommands, 516).Enabled);
            Assert.False(Status(pane, TableCommands, 768).Enabled);

            Command(pane, TableCommands, 516);
            WaitFor(() => grid.Rows.Count == 1000 && Status(pane, TableCommands, 769).Enabled);
            Command(pane, TableCommands, 769, Dialogs(DialogResult.Yes));
            WaitFor(() => grid.Rows.Count == 1005);

            foreach (var term in new[] { "0001", "0002", "0001" })
                pane.Commands[new System.ComponentModel.Design.CommandID(TableCommands, 1024)].Invoke(term, IntPtr.Zero);
            var variant = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(32);
            pane.Commands[new System.ComponentModel.Design.CommandID(TableCommands, 1025)].Invoke(null, variant);
            Assert.Equal(new[] { "0002", "0001" }, (string[])System.Runtime.InteropServices.Marshal.GetObjectForNativeVariant(variant));
            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(variant);
        }

        [Fact]
        public void TableSignature_WithAStoredPolicy_ReadsTheTable()
        {
            var table = Unique("t");
            var tables = new TableStorage(Dev);
            tables.CreateTable(table);
            Insert(table, Entity("p", "1", "Name", "one"));
            var acl = new TablePermissions();
            acl.SharedAccessPolicies.Add(new TalraRo.AzureXplorer.Services.SharedAccessPolicy("readers") { ExpiryTime = DateTime.UtcNow.AddHours(1), Permissions = TalraRo.AzureXplorer.Services.SharedAccessPermissions.Read });
            tables.SetAcl(table, acl);
            // Read back as the service answers it, the stored expiry is kept.
            Assert.NotNull(tables.GetAcl(table).SharedAccessPolicies.Single().ExpiryTime);
            string url = null;

            Command(explorer.OpenTable(table), TableCommands, 521, f =>
            {
                if (f.GetType().Name == "TablePolicyForm")
                {
                    var list = Find<ListView>(f, "listView");
                    WaitFor(() => list.Items.Count == 1);
                    list.Items[0].Checked = true;
                    Click(f, "okButton");
                    return;
                }
                Click(f, "browseButton");
                url = Find<TextBox>(f, "signatureTextBox").Text;
                f.Close();
            });
            Assert.Contains("si=readers", url);
            Assert.Contains("<d:Name>one</d:Name>", new System.Net.WebClient().DownloadString(url.Replace("?", "()?")));
        }

        /// <summary>
        /// Table properties and the services' analytics settings are offered for accounts outside
        /// development storage: one is added for the same local services (TableServiceUrl,
        /// QueueServiceUrl in App.config).
        /// </summary>
        [Fact]
        public void AccountOutsideDevelopmentStorage_SavesTablePoliciesAndAnalytics()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            var storage = explorer.tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Storage Accounts");
            explorer.Explorer(storage, 0x1104, Dialogs(DialogResult.OK, f =>
            {
                var connection = f.Controls.OfType<PropertyGrid>().Single().SelectedObject;
                connection.GetType().GetProperty("AccountName").SetValue(connection, "devstoreaccount1");
                connection.GetType().GetProperty("AccountKey").SetValue(connection, StorageServicesTests.DevKey);
                Click(f, "okButton");
            }));
            var account = storage.Nodes.Cast<TreeNode>().Last(n => n.Text == "devstoreaccount1");
            account.Expand();
            Func<string, TreeNode> folder = text => { var node = account.Nodes.Cast<TreeNode>().Single(n => n.Text == text); node.Expand(); return node; };

            explorer.Explorer(explorer.Child(folder("Tables"), table), 0x1103);
            var form = OpenForm("TablePropertiesForm");
            WaitFor(() => Property(Property(Property(form, "Controller"), "Model"), "Policies") != null);
            Answering(() => Click(form, "policiesButton"), f =>
            {
                if (f.GetType().Name == "PolicyEditForm")
                {
                    Enter(f, "idTextBox", "readers");
                    Click(f, "okButton");
                    return;
                }
                Button(f, "&New...").PerformClick();
                Button(f, "OK").PerformClick();
            });
            Click(form, "okButton");
            WaitFor(() => new TableStorage(Dev).GetAcl(table).SharedAccessPolicies.Any(p => p.Id == "readers"));

            var cloud = new StorageAccount("devstoreaccount1", StorageServicesTests.DevKey);
            foreach (var service in new[] { Tuple.Create("Tables", (Func<StorageServiceProperties>)(() => new TableStorage(cloud).GetProperties()), (Action<StorageServiceProperties>)new TableStorage(cloud).SetProperties),
                                            Tuple.Create("Queues", (Func<StorageServiceProperties>)(() => new QueueStorage(cloud).GetProperties()), (Action<StorageServiceProperties>)new QueueStorage(cloud).SetProperties) })
            {
                service.Item3(new StorageServiceProperties());
                explorer.Explorer(folder(service.Item1), 0x1103, f =>
                {
                    WaitFor(() => Find<Button>(f, "okButton").Enabled);
                    Find<CheckBox>(f, "logWriteReqsCheckBox").Checked = true;
                    Click(f, "okButton");
                });
                WaitFor(() => service.Item2().LogWriteRequests);
            }
        }

        [Fact]
        public void QueueWindow_AddsShowsAndClearsMessages()
        {
            var name = Unique("q");
            var queue = new QueueStorage(Dev).CreateQueue(name);
            var pane = OpenQueue(name);
            var list = Find<ListView>(pane.Frame.Form, "queueListView");
            WaitFor(() => Command0(pane, 513).Enabled);

            Command(pane, QueueCommands, 512, Dialogs(DialogResult.OK, f => { Enter(f, "messageTextBox", "hello"); Click(f, "saveButton"); }));
            WaitFor(() => list.Items.Count == 1);

            string text = null, hex = null;
            list.FocusedItem = list.Items[0];
            var control = pane.Frame.Form.Controls.Find("queueListView", true).Single().Parent;
            Answering(() => control.GetType().GetMethod("queueListView_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { list, null }), f =>
            {
                Find<RadioButton>(f, "encodingUtf8RadioButton").Checked = true;
                text = Find<TextBox>(f, "messageTextBox").Text;
                Find<RadioButton>(f, "hexRadioButton").Checked = true;
                hex = Find<TextBox>(f, "hexBox").Text;
                f.Close();
            });
            Assert.Equal("hello", text);
            Assert.Contains("68 65 6C 6C 6F", hex);

            WaitFor(() => Command0(pane, 513).Enabled);
            Command(pane, QueueCommands, 513, Dialogs(DialogResult.Yes));
            WaitFor(() => list.Items.Count == 0 && !queue.PeekMessages().Any());
        }

        static Form OpenForm(string type)
        {
            WaitFor(() => Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == type && f.Visible));
            return Application.OpenForms.Cast<Form>().Last(f => f.GetType().Name == type);
        }

        static object Property(object target, string name)
        {
            return target.GetType().GetProperty(name).GetValue(target);
        }

        static Button Button(Form form, string text)
        {
            return Descendants(form).OfType<Button>().Single(b => b.Text == text);
        }

        [Fact]
        public void QueueProperties_SaveMetadataAndAStoredPolicy()
        {
            var name = Unique("q");
            var queue = new QueueStorage(Dev).CreateQueue(name);
            var pane = OpenQueue(name);
            Command(pane, QueueCommands, 515);
            var form = OpenForm("QueuePropertiesForm");
            var grid = Find<DataGridView>(form, "metaDataGridView");
            var model = Property(Property(form, "Controller"), "Model");
            WaitFor(() => Property(model, "Policies") != null);

            var row = grid.Rows[grid.Rows.Add()];
            row.Cells[0].Value = "color";
            row.Cells[1].Value = "blue";
            Answering(() => Click(form, "policiesButton"), f =>
            {
                if (f.GetType().Name == "PolicyEditForm")
                {
                    Enter(f, "idTextBox", "readers");
                    Find<DateTimePicker>(f, "expiryDateTimePicker").Checked = true;
                    Click(f, "okButton");
                }
                else
                {
                    Button(f, "&New...").PerformClick();
                    Button(f, "OK").PerformClick();
                }
            });
            Click(form, "okButton");
            int? count;
            WaitFor(() => queue.GetMetadata(out count)["color"] == "blue" && queue.GetAcl().SharedAccessPolicies.Any(p => p.Id == "readers" && p.ExpiryTime.HasValue));
        }

        [Fact]
        public void QueueSignature_ReadsTheQueue()
        {
            var name = Unique("q");
            var queue = new QueueStorage(Dev).CreateQueue(name);
            queue.PutMessage("hello", TimeSpan.FromHours(1));
            var pane = OpenQueue(name);
            string url = null;
            Command(pane, QueueCommands, 516, f =>
            {
                Find<CheckBox>(f, "readCheckBox").Checked = true;
                url = Find<TextBox>(f, "signatureTextBox").Text;
                f.Close();
            });
            Assert.Contains("sig=", url);
            var uri = new Uri(url);
            var messages = new System.Net.WebClient().DownloadString(uri.GetLeftPart(UriPartial.Path) + "/messages" + uri.Query + "&peekonly=true");
            Assert.Contains("<MessageText>", messages);
        }

        static Microsoft.VisualStudio.Shell.OleMenuCommand Command0(IToolWindowPane pane, int id)
        {
            var command = pane.Commands[new System.ComponentModel.Design.CommandID(QueueCommands, id)];
            VSXtra.Commands.CommandBinder.UpdateStatus(command);
            return command;
        }
    }
}
