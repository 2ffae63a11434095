using System;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using TalraRo.AzureXplorer;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The SQL Azure and Service Bus jobs from the explorer, as the host example runs them. The
    /// tests start their own SQL Azure management and Service Bus stand-ins on the ports that
    /// App.config points AzureXplorer.Services and the Service Bus stub at; the subscription's management
    /// certificate is made for the run with openssl.
    /// </summary>
    public class SqlAzureServiceBusTests : IDisposable
    {
        static readonly Guid ExplorerCommands = new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E");
        const int Refresh = 4354, Properties = 4355, AddSqlServer = 4375, ResetPassword = 4376, FirewallRules = 4377,
            AddNamespace = 4384, ModifyNamespace = 4385, AddQueue = 4386, AddTopic = 4387, AddSubscription = 4388, AddRule = 4389;
        static readonly XNamespace Sql = "http://schemas.microsoft.com/sqlazure/2010/12/";
        static readonly string SqlStore = Path.Combine(Path.GetTempPath(), "sqlazure-" + Guid.NewGuid().ToString("N"));
        static readonly string BusStore = Path.Combine(Path.GetTempPath(), "servicebus-" + Guid.NewGuid().ToString("N"));
        static readonly object Servers = StartServers();

        readonly string settings = Path.Combine(Path.GetTempPath(), "axsql-" + Guid.NewGuid().ToString("N"));
        readonly string subscriptionId = Guid.NewGuid().ToString();
        readonly string ns = "ns" + Guid.NewGuid().ToString("N").Substring(0, 10);
        AzureXplorerPackage package;
        TreeView tree;

        static object StartServers()
        {
            var sql = new TalraRo.Stubs.SqlAzureServer.SqlAzureServer("127.0.0.1:10224", SqlStore);
            sql.Start();
            var bus = new TalraRo.Stubs.ServiceBusServer.ServiceBusServer("127.0.0.1:10225", BusStore);
            bus.Start();
            return new object[] { sql, bus };
        }

        public SqlAzureServiceBusTests()
        {
            GC.KeepAlive(Servers);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer");
            Directory.CreateDirectory(folder);
            var certificate = Path.Combine(settings, "management.cer");
            Process.Start(new ProcessStartInfo("openssl", "req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=AzureXplorerTest -outform DER -keyout \"" + Path.Combine(settings, "key.pem") + "\" -out \"" + certificate + "\"")
            { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            new XElement("Subscriptions", new XElement("Subscription", new XElement("ID", subscriptionId), new XElement("DisplayName", "Test subscription"),
                new XElement("Certificate", new XElement("IsStore", "false"), new XElement("Path", certificate)))).Save(Path.Combine(folder, "subscriptions.xml"));
            package = new AzureXplorerPackage();
            package.SetSite(null);
            package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, 0x101));
            tree = package.FindToolWindow<AzureXplorerToolWindow>(0, false).HierarchyWindow.TreeView;
        }

        public void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }

        static TreeNode Child(TreeNode parent, string text)
        {
            return parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
        }

        static TreeNode Expanded(TreeNode node)
        {
            node.Expand();
            return node;
        }

        static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 200 && !condition(); i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>Runs the command on the node; answer acts on each dialog the command opens.</summary>
        void Exec(TreeNode node, int id, Action<Form> answer = null)
        {
            tree.SelectedNode = node;
            var timer = new Timer { Interval = 100 };
            var seen = Application.OpenForms.Cast<Form>().ToList();
            var opened = seen.ToList();
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null) return;
                seen.Add(form);
                form.BeginInvoke((Action)(() =>
                {
                    try
                    {
                        answer(form);
                    }
                    catch (Exception x)
                    {
                        // An unlooked-for dialog (an error box) fails the test with its text.
                        failure = failure ?? new Exception(string.Join(" ", Descendants(form).Select(c => c.Text).Concat(form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form)))), x);
                        foreach (var open in Application.OpenForms.Cast<Form>().Except(opened).Reverse().ToList()) open.Close();
                    }
                }));
            };
            if (answer != null) timer.Start();
            try
            {
                package.MenuCommandService.GlobalInvoke(new CommandID(id == 0 ? Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97 : ExplorerCommands, id == 0 ? (int)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete : id));
            }
            finally
            {
                timer.Dispose();
            }
            if (failure != null) throw failure;
        }

        Exception failure;

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Descendants));
        }

        /// <summary>A control of the dialog, by its field name.</summary>
        static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(form);
        }

        /// <summary>Runs the action once the condition holds, polling on the dialog's thread.</summary>
        void When(Form form, Func<bool> condition, Action action)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (!condition()) return;
                timer.Dispose();
                try
                {
                    action();
                }
                catch (Exception x)
                {
                    failure = failure ?? x;
                    form.Close();
                }
            };
            timer.Start();
        }

        TreeNode SqlServers()
        {
            var subscription = Expanded(Child(tree.Nodes[0], "Subscriptions").Nodes[0]);
            return Expanded(Child(subscription, "SQL Servers"));
        }

        /// <summary>A server made at the stand-in, as another program would; returns its name.</summary>
        string SeedServer()
        {
            var body = new XElement(Sql + "Server", new XElement(Sql + "AdministratorLogin", "admin"), new XElement(Sql + "AdministratorLoginPassword", "First1!"), new XElement(Sql + "Location", "West Europe"));
            return XElement.Parse(Call("POST", "", body)).Value;
        }

        string Call(string method, string path, XElement body = null)
        {
            using (var client = new WebClient())
            {
                client.Headers["x-ms-version"] = "1.0";
                var url = "http://127.0.0.1:10224/" + subscriptionId + "/servers" + path;
                return body == null ? client.DownloadString(url) : client.UploadString(url, method, body.ToString());
            }
        }

        XElement Stored(string server)
        {
            return XElement.Load(Path.Combine(SqlStore, "store.xml")).Elements("Subscription").Single(x => (string)x.Attribute("Id") == subscriptionId)
                .Elements("Server").SingleOrDefault(x => (string)x.Attribute("Name") == server);
        }

        [Fact]
        public void SqlServers_AreListedCreatedAndDeleted()
        {
            var seeded = SeedServer();
            var folder = SqlServers();
            WaitFor(() => Child(folder, seeded + " (West Europe)") != null);

            Exec(folder, AddSqlServer, form =>
            {
                Assert.False(Field<Button>(form, "okButton").Enabled);
                Field<TextBox>(form, "loginTextBox").Text = "boss";
                Field<TextBox>(form, "passwordTextBox").Text = "Secret1!";
                Field<ComboBox>(form, "locationComboBox").SelectedItem = "North Europe";
                Field<Button>(form, "okButton").PerformClick();
            });
            var created = folder.Nodes.Cast<TreeNode>().Single(n => n.Text.EndsWith(" (North Europe)"));
            var name = created.Text.Split(' ')[0];
            Assert.Equal("boss", (string)Stored(name).Attribute("Login"));

            Exec(created, 0, form => form.DialogResult = DialogResult.Yes);
            WaitFor(() => Child(folder, created.Text) == null);
            Assert.Null(Stored(name));
            Assert.NotNull(Stored(seeded));
        }

        [Fact]
        public void SqlServer_ResetsTheAdministratorPassword()
        {
            var server = SeedServer();
            var folder = SqlServers();
            WaitFor(() => Child(folder, server + " (West Europe)") != null);

            Exec(Child(folder, server + " (West Europe)"), ResetPassword, form =>
            {
                Field<TextBox>(form, "passwordTextBox").Text = "Second2!";
                Field<Button>(form, "okButton").PerformClick();
            });
            Assert.Equal("Second2!", (string)Stored(server).Attribute("Password"));
        }

        [Fact]
        public void SqlServer_FirewallRulesAreListedAddedDetectedAndDeleted()
        {
            var server = SeedServer();
            Call("PUT", "/" + server + "/firewallrules/office", new XElement(Sql + "FirewallRule", new XElement(Sql + "StartIpAddress", "10.0.0.1"), new XElement(Sql + "EndIpAddress", "10.0.0.9")));
            var folder = SqlServers();
            WaitFor(() => Child(folder, server + " (West Europe)") != null);

            var edits = 0;
            Exec(Child(folder, server + " (West Europe)"), FirewallRules, form =>
            {
                if (form.GetType().Name == "EditFirewallRuleForm")
                {
                    var auto = edits++ == 0;
                    Field<TextBox>(form, "nameTextBox").Text = auto ? "mine" : "lab";
                    Field<CheckBox>(form, "autoDetectCheckBox").Checked = auto;
                    Field<TextBox>(form, "startTextBox").Text = auto ? "" : "192.168.1.10";
                    Field<TextBox>(form, "endTextBox").Text = auto ? "" : "192.168.1.20";
                    Field<Button>(form, "okButton").PerformClick();
                    return;
                }
                var list = Field<ListView>(form, "listView");
                When(form, () => list.Items.Count == 1, () =>
                {
                    Assert.Equal(new[] { "office", "10.0.0.1", "10.0.0.9" }, list.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(x => x.Text));
                    list.Items[0].Selected = true;
                    Field<Button>(form, "deleteButton").PerformClick();
                    Field<Button>(form, "addButton").PerformClick();
                    Field<Button>(form, "addButton").PerformClick();
                    Field<Button>(form, "okButton").PerformClick();
                });
            });
            var rules = XElement.Parse(Call("GET", "/" + server + "/firewallrules")).Elements(Sql + "FirewallRule")
                .ToDictionary(x => (string)x.Element(Sql + "Name"), x => (string)x.Element(Sql + "StartIpAddress") + "-" + (string)x.Element(Sql + "EndIpAddress"));
            Assert.Equal(2, rules.Count);
            Assert.Equal("127.0.0.1-127.0.0.1", rules["mine"]);
            Assert.Equal("192.168.1.10-192.168.1.20", rules["lab"]);
        }

        [Fact]
        public void SqlServer_AFirewallRuleAddedAndDeletedBeforeSavingIsNotSent()
        {
            var server = SeedServer();
            Call("PUT", "/" + server + "/firewallrules/office", new XElement(Sql + "FirewallRule", new XElement(Sql + "StartIpAddress", "10.0.0.1"), new XElement(Sql + "EndIpAddress", "10.0.0.9")));
            var folder = SqlServers();
            WaitFor(() => Child(folder, server + " (West Europe)") != null);
            Exec(Child(folder, server + " (West Europe)"), FirewallRules, form =>
            {
                if (form.GetType().Name == "EditFirewallRuleForm")
                {
                    Field<TextBox>(form, "nameTextBox").Text = "lab";
                    Field<TextBox>(form, "startTextBox").Text = "192.168.1.10";
                    Field<TextBox>(form, "endTextBox").Text = "192.168.1.20";
                    Field<Button>(form, "okButton").PerformClick();
                    return;
                }
                var list = Field<ListView>(form, "listView");
                When(form, () => list.Items.Count == 1, () =>
                {
                    Field<Button>(form, "addButton").PerformClick();
                    list.Items[1].Selected = true;
                    Field<Button>(form, "deleteButton").PerformClick();
                    Field<Button>(form, "okButton").PerformClick();
                });
            });
            Assert.Equal(new[] { "office" }, XElement.Parse(Call("GET", "/" + server + "/firewallrules")).Elements(Sql + "FirewallRule").Select(x => (string)x.Element(Sql + "Name")));
        }

        /// <summary>Fills the namespace dialog's model and confirms it.</summary>
        static void EnterNamespace(Form form, string name, string issuer, string secret)
        {
            var controller = form.GetType().GetProperty("Controller").GetValue(form);
            var model = controller.GetType().GetProperty("Model").GetValue(controller);
            var properties = model.GetType().GetProperty("ServiceNamespace").GetValue(model);
            properties.GetType().GetProperty("Name").SetValue(properties, name);
            properties.GetType().GetProperty("IssuerName").SetValue(properties, issuer);
            properties.GetType().GetProperty("IssuerSecret").SetValue(properties, secret);
            Field<Button>(form, "okButton").PerformClick();
        }

        TreeNode AddNamespaceNode(string issuer, string secret)
        {
            var bus = Child(tree.Nodes[0], "Service Bus");
            Exec(bus, AddNamespace, form => EnterNamespace(form, ns, issuer, secret));
            return Expanded(Child(bus, ns));
        }

        /// <summary>Fills a create dialog's text boxes (by field name) and confirms it.</summary>
        static Action<Form> Enter(params string[] fieldsAndTexts)
        {
            return form =>
            {
                for (var i = 0; i < fieldsAndTexts.Length; i += 2)
                {
                    Field<TextBox>(form, fieldsAndTexts[i]).Text = fieldsAndTexts[i + 1];
                }
                Field<Button>(form, "okButton").PerformClick();
            };
        }

        static TreeNode Loaded(TreeNode folder)
        {
            folder.Expand();
            WaitFor(() => folder.Nodes.Cast<TreeNode>().All(n => n.Text != "Loading..." && n.Text != "Not loaded"));
            return folder;
        }

        XElement Bus()
        {
            return XElement.Load(Path.Combine(BusStore, ns + ".xml"));
        }

        [Fact]
        public void ServiceNamespaces_AreAddedSavedAndModifiedAndTheirSecretIsChecked()
        {
            // The namespace's owner made a queue with the namespace's credentials.
            using (var client = new WebClient())
            {
                client.Headers["Authorization"] = "SharedSecret " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("owner:right"));
                client.UploadString("http://127.0.0.1:10225/" + ns + "/queues/existing", "PUT", "<Entity><LockDuration>PT30S</LockDuration></Entity>");
            }
            var node = AddNamespaceNode("owner", "wrong");
            var saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "namespaces.xml");
            WaitFor(() => File.Exists(saved) && ExplorerTests.ReadWhileSaving(saved) is var text && text.Contains("<Name>" + ns + "</Name>") && !text.Contains("wrong"));

            var queues = Loaded(Child(node, "Queues"));
            Assert.Contains("security token", queues.Nodes.Cast<TreeNode>().Single().Text);

            Exec(node, ModifyNamespace, form => EnterNamespace(form, ns, "owner", "right"));
            queues.Collapse();
            Loaded(queues);
            Assert.NotNull(Child(queues, "existing"));
        }

        [Fact]
        public void ServiceBusQueues_AreCreatedListedShownAndDeleted()
        {
            var queues = Loaded(Child(AddNamespaceNode("owner", "secret"), "Queues"));
            Assert.Empty(queues.Nodes);

            Exec(queues, AddQueue, form =>
            {
                // OK waits for a name.
                Assert.False(Field<Button>(form, "okButton").Enabled);
                Field<NumericUpDown>(form, "lockDurationNumericUpDown").Value = 45;
                Enter("pathTextBox", "orders")(form);
            });
            Assert.NotNull(Child(queues, "orders"));
            Assert.Equal("PT45S", (string)Bus().Elements("Queue").Single(x => (string)x.Attribute("Path") == "orders").Element("LockDuration"));

            Exec(queues, Refresh);
            WaitFor(() => Child(queues, "orders") != null);
            Exec(Child(queues, "orders"), Properties);
            var window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Properties");
            var metadata = window.Controls.OfType<PropertyGrid>().Single().SelectedObject;
            Assert.Equal("orders", metadata.GetType().GetProperty("Path").GetValue(metadata));
            Assert.Equal(TimeSpan.FromSeconds(45), metadata.GetType().GetProperty("LockDuration").GetValue(metadata));
            window.Close();

            Exec(Child(queues, "orders"), 0, form => form.DialogResult = DialogResult.Yes);
            Assert.Null(Child(queues, "orders"));
            Assert.Empty(Bus().Elements("Queue"));
        }

        [Fact]
        public void ServiceBusTopics_SubscriptionsAndRules_AreCreatedListedAndDeleted()
        {
            var topics = Loaded(Child(AddNamespaceNode("owner", "secret"), "Topics"));
            Exec(topics, AddTopic, Enter("pathTextBox", "events"));
            var topic = Child(topics, "events");
            Exec(topic, AddSubscription, Enter("pathTextBox", "audit"));
            var subscription = Loaded(Child(Loaded(topic), "audit"));
            Assert.Equal(new[] { "$Default" }, subscription.Nodes.Cast<TreeNode>().Select(n => n.Text));

            Exec(subscription, AddRule, Enter("pathTextBox", "high", "filterTextBox", "priority > 5", "actionTextBox", "SET level = 'high'"));
            Assert.NotNull(Child(subscription, "high"));
            var rule = Bus().Elements("Rule").Single(x => (string)x.Attribute("Name") == "high");
            Assert.Equal("priority > 5", (string)rule.Element("Filter"));
            Assert.Equal("SET level = 'high'", (string)rule.Element("Action"));

            Exec(Child(subscription, "high"), 0, form => form.DialogResult = DialogResult.Yes);
            Assert.Single(Bus().Elements("Rule"));
            Exec(subscription, 0, form => form.DialogResult = DialogResult.Yes);
            Assert.Empty(Bus().Elements("Subscription"));
            Exec(topic, 0, form => form.DialogResult = DialogResult.Yes);
            Assert.Null(Child(topics, "events"));
            Assert.Empty(Bus().Elements("Topic"));
        }

        [Fact]
        public void ServiceBusSubscription_WithATimeToLivePastTimeSpansRangeIsCreated()
        {
            var topics = Loaded(Child(AddNamespaceNode("owner", "secret"), "Topics"));
            Exec(topics, AddTopic, Enter("pathTextBox", "events"));
            Exec(Child(topics, "events"), AddSubscription, form =>
            {
                // The spinner starts at TimeSpan's last whole second; the next one is past it.
                Field<NumericUpDown>(form, "ttlNumericUpDown").Value += 1;
                Enter("pathTextBox", "audit")(form);
            });
            Assert.NotNull(Child(Loaded(Child(topics, "events")), "audit"));
        }
    }
}
