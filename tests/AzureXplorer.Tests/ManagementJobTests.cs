using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using TalraRo.AzureXplorer;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.ManagementService;
using VSXtra.Windows;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The subscription jobs from the explorer, as the host example runs them, against the service
    /// management stand-in (stubs/servers/ManagementServer), which the class starts on its test port
    /// (ManagementServiceUrl in App.config). Its storage account devstoreaccount1 has the keys of
    /// azurite (blob 10000) and the Atom table stand-in (10012), where BlobServiceUrl and
    /// TableServiceUrl send accounts outside development storage. Management certificates are made
    /// with openssl at run time.
    /// </summary>
    public class ManagementJobTests : IDisposable
    {
        static readonly Guid ExplorerCommands = new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E");
        const int Properties = 0x1103, AddSubscription = 0x1110, ModifySubscription = 0x1111, ImportSubscriptions = 0x111D, AddAffinityGroup = 0x110A,
            AddTrafficProfile = 0x1126, AddStorageAccount = 0x111C, AddToStorageServices = 0x1127, AddHostedService = 0x1115, ManageCertificates = 0x1113,
            LogViewerProduction = 0x111A;

        static readonly string Store = Path.Combine(Path.GetTempPath(), "axmgmt-" + Guid.NewGuid().ToString("N"));
        static readonly bool Started = StartServer();

        readonly string settings = Path.Combine(Path.GetTempPath(), "axmgmtjobs-" + Guid.NewGuid().ToString("N"));
        readonly List<IToolWindowPane> panes = new List<IToolWindowPane>();
        readonly string certificateFile;
        readonly string subscriptionId = Guid.NewGuid().ToString();
        AzureXplorerPackage package;
        TreeView tree;

        /// <summary>The stand-in runs in this process, with the storage stand-ins' development account.</summary>
        static bool StartServer()
        {
            Environment.SetEnvironmentVariable("AZURITE_ACCOUNTS", "devstoreaccount1:" + StorageServicesTests.DevKey);
            var address = new Uri(System.Configuration.ConfigurationManager.AppSettings["ManagementServiceUrl"]);
            new Thread(() => TalraRo.Stubs.ManagementServer.Program.Main(new[] { address.Authority, Store })) { IsBackground = true }.Start();
            Thread.Sleep(500);
            return true;
        }

        public ManagementJobTests()
        {
            Assert.True(Started);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
            Directory.CreateDirectory(settings);
            certificateFile = Certificate("management", null).Item1;
        }

        public void Dispose()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().ToList()) form.Dispose();
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }

        /// <summary>Makes a self-signed certificate: its DER file and a PFX with the password.</summary>
        Tuple<string, string> Certificate(string name, string password)
        {
            var pem = Path.Combine(settings, name + ".pem");
            Run("req -x509 -newkey rsa:2048 -nodes -keyout " + pem + ".key -out " + pem + " -days 30 -subj /CN=" + name);
            Run("x509 -in " + pem + " -outform der -out " + pem + ".cer");
            Run("pkcs12 -export -in " + pem + " -inkey " + pem + ".key -out " + pem + ".pfx -passout pass:" + password + " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            return Tuple.Create(pem + ".cer", pem + ".pfx");
        }

        static void Run(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }

        SubscriptionProperties Subscription(string id = null)
        {
            return new SubscriptionProperties { SubscriptionId = id ?? subscriptionId, DisplayName = "Test subscription", Certificate = new SubscriptionCertificate { Path = certificateFile } };
        }

        /// <summary>Starts the explorer; with a subscription, saved first as the explorer saves it.</summary>
        void Open(bool withSubscription = true)
        {
            if (withSubscription)
            {
                var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "subscriptions.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.WriteAllText(file, "<Subscriptions><Subscription><ID>" + subscriptionId + "</ID><DisplayName>Test subscription</DisplayName><Certificate><IsStore>false</IsStore><Path>" + certificateFile + "</Path></Certificate></Subscription></Subscriptions>");
            }
            package = new AzureXplorerPackage();
            package.ToolWindowCreated += (s, e) => panes.Add(e.Pane);
            package.SetSite(null);
            package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, 0x101));
            tree = package.FindToolWindow<AzureXplorerToolWindow>(0, false).HierarchyWindow.TreeView;
        }

        TreeNode Subscriptions { get { return Child(tree.Nodes[0], "Subscriptions"); } }

        TreeNode Folder(string text)
        {
            var subscription = Child(Subscriptions, "Test subscription");
            subscription.Expand();
            var folder = Child(subscription, text);
            folder.Expand();
            return folder;
        }

        static TreeNode Child(TreeNode parent, string text)
        {
            WaitFor(() => parent.Nodes.Cast<TreeNode>().Any(n => n.Text == text));
            return parent.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

        /// <summary>Up to 30 s: a slot's commands wait for the stand-in's status, 8-10 s here, and a save runs on a pool thread.</summary>
        static void WaitFor(Func<bool> condition)
        {
            for (var i = 0; i < 600 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        /// <summary>Runs the action while answer acts on each dialog it opens; a failed answer closes its dialog and fails the test.</summary>
        static void Answering(Action action, Action<Form> answer)
        {
            var seen = Application.OpenForms.Cast<Form>().ToList();
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            Exception failure = null;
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
                    catch (Exception exception)
                    {
                        failure = failure ?? exception;
                        form.Close();
                    }
                }));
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
            if (failure != null) throw new Exception("A dialog's answer failed", failure);
        }

        void Explorer(TreeNode node, int id, Action<Form> answer = null)
        {
            tree.SelectedNode = node;
            Action run = () => package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, id));
            if (answer == null) run(); else Answering(run, answer);
        }

        void Delete(TreeNode node)
        {
            tree.SelectedNode = node;
            Answering(() => package.MenuCommandService.GlobalInvoke(new CommandID(Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97, (int)Microsoft.VisualStudio.VSConstants.VSStd97CmdID.Delete)), Dialogs(DialogResult.Yes));
        }

        /// <summary>Answers a message box with the given result; other dialogs go to form.</summary>
        static Action<Form> Dialogs(DialogResult message, Action<Form> form = null)
        {
            return f =>
            {
                if (f.GetType().Name == "BalloonWindow") return;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Console.WriteLine("Message: " + f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f));
                    f.DialogResult = message;
                }
                else if (form != null && f.GetType().Name != "HourGlassForm") form(f);
            };
        }

        static IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }

        static T Find<T>(Control form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Picks the item whose text is given, once the dialog has loaded the list.</summary>
        static void Choose(ComboBox combo, string text)
        {
            WaitFor(() => combo.Items.Count > 0);
            combo.SelectedIndex = Enumerable.Range(0, combo.Items.Count).First(i => combo.GetItemText(combo.Items[i]) == text);
        }

        /// <summary>Types into a bound text box as the user does: the binding writes the model when the box is left.</summary>
        static void Enter(Control form, string textBox, string text)
        {
            var box = Find<TextBox>(form, textBox);
            box.Text = text;
            foreach (Binding binding in box.DataBindings) binding.WriteValue();
        }

        static void Click(Control form, string button)
        {
            Find<Button>(form, button).PerformClick();
        }

        [Fact]
        public void Subscription_WithoutId_IsRefusedAndTheDialogStaysOpen()
        {
            Open(false);
            bool? stayedOpen = null;
            Explorer(Subscriptions, AddSubscription, Dialogs(DialogResult.OK, f =>
            {
                Click(f, "okButton");
                var later = new System.Windows.Forms.Timer { Interval = 300 };
                later.Tick += (s, e) => { later.Dispose(); stayedOpen = f.Visible; f.DialogResult = DialogResult.Cancel; };
                later.Start();
            }));
            WaitFor(() => stayedOpen.HasValue);
            Assert.True(stayedOpen.Value);
        }

        [Fact]
        public void Subscriptions_AreAddedModifiedAndImported()
        {
            Open(false);
            var subscriptions = Subscriptions;

            // Add: id, name and a certificate file, through the property grid of the dialog.
            Explorer(subscriptions, AddSubscription, Dialogs(DialogResult.OK, f =>
            {
                var subscription = f.Controls.Find("propertyGrid", true).OfType<PropertyGrid>().Single().SelectedObject;
                subscription.GetType().GetProperty("SubscriptionId").SetValue(subscription, " " + subscriptionId + " ");
                subscription.GetType().GetProperty("DisplayName").SetValue(subscription, "Test subscription");
                subscription.GetType().GetProperty("Certificate").SetValue(subscription, new SubscriptionCertificate { Path = certificateFile });
                Click(f, "okButton");
            }));
            var node = Child(subscriptions, "Test subscription");
            WaitFor(() => Saved(subscriptionId));

            // Modify: the certificate now comes from the user's store, picked in the certificate dialog.
            var store = Certificate("store", "");
            var certificate = new X509Certificate2(store.Item2, "", X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet);
            var personal = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            personal.Open(OpenFlags.ReadWrite);
            personal.Add(certificate);
            personal.Close();
            var picked = PickStoreCertificate(certificate.Thumbprint);
            Explorer(node, ModifySubscription, Dialogs(DialogResult.OK, f =>
            {
                var subscription = f.Controls.Find("propertyGrid", true).OfType<PropertyGrid>().Single().SelectedObject;
                subscription.GetType().GetProperty("DisplayName").SetValue(subscription, "Renamed subscription");
                subscription.GetType().GetProperty("Certificate").SetValue(subscription, picked);
                Click(f, "okButton");
            }));
            Child(subscriptions, "Renamed subscription");
            WaitFor(() => Saved("<Thumbprint>" + certificate.Thumbprint));
            var folder = Child(Child(subscriptions, "Renamed subscription"), "Affinity Groups");
            folder.Expand();
            WaitFor(() => folder.Nodes.Count == 0);

            // Import: a .publishsettings file; its certificate goes into the user's store.
            var imported = Guid.NewGuid().ToString();
            var publish = Path.Combine(settings, "test.publishsettings");
            File.WriteAllText(publish, "<PublishData><PublishProfile PublishMethod=\"AzureServiceManagementAPI\" Url=\"https://management.core.windows.net/\" ManagementCertificate=\""
                + Convert.ToBase64String(File.ReadAllBytes(store.Item2)) + "\"><Subscription Id=\"" + imported + "\" Name=\"Imported\" /><Subscription Id=\"" + subscriptionId + "\" Name=\"Again\" /></PublishProfile></PublishData>");
            Explorer(subscriptions, ImportSubscriptions, f =>
            {
                // Mono's file dialog: the file name box follows the file type box.
                Descendants(f).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = publish;
                Descendants(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
            });
            Child(subscriptions, "Imported");
            Assert.Equal(2, subscriptions.Nodes.Count);
            WaitFor(() => Saved(imported));
        }

        /// <summary>The certificate dialog as the subscription's Certificate property opens it, on its store page.</summary>
        static SubscriptionCertificate PickStoreCertificate(string thumbprint)
        {
            var assembly = typeof(AzureXplorerPackage).Assembly;
            var controller = Activator.CreateInstance(assembly.GetType("TalraRo.AzureXplorer.UI.CertificateTypeEditorController"), new object[] { null });
            var form = (Form)controller.GetType().GetProperty("View").GetValue(controller);
            form.Show();
            Find<TabControl>(form, "tabControl").SelectedIndex = 1;
            Find<ComboBox>(form, "certStoreLocationComboBox").SelectedIndex = (int)StoreLocation.CurrentUser - 1;
            Find<ComboBox>(form, "certStoreNameComboBox").SelectedIndex = (int)StoreName.My - 1;
            Find<TextBox>(form, "certThumbprintTextBox").Text = thumbprint;
            Click(form, "okButton");
            Assert.Equal(DialogResult.OK, form.DialogResult);
            var model = controller.GetType().GetProperty("Model").GetValue(controller);
            return (SubscriptionCertificate)model.GetType().GetProperty("Certificate").GetValue(model);
        }

        bool Saved(string text)
        {
            try
            {
                return ExplorerTests.ReadWhileSaving(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "subscriptions.xml")).Contains(text);
            }
            catch (IOException)
            {
                return false;
            }
        }

        [Fact]
        public void AffinityGroups_AreCreatedShownAndDeleted()
        {
            Open();
            var folder = Folder("Affinity Groups");
            WaitFor(() => folder.Nodes.Count == 0);
            var name = "ag" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Explorer(folder, AddAffinityGroup, Dialogs(DialogResult.OK, f =>
            {
                Enter(f, "labelTextBox", name);
                Enter(f, "descriptionTextBox", "for the tests");
                Choose(Find<ComboBox>(f, "regionComboBox"), "West Europe");
                Click(f, "okButton");
            }));
            var node = Child(folder, name);
            Assert.Equal("West Europe", new AffinityGroupService(Subscription()).List().Single(g => g.Name == name).Location);

            string location = null;
            Explorer(node, Properties, f => { WaitFor(() => Find<TextBox>(f, "locTextBox").Text != ""); location = Find<TextBox>(f, "locTextBox").Text; f.Close(); });
            Assert.Equal("West Europe", location);

            Delete(node);
            WaitFor(() => !new AffinityGroupService(Subscription()).List().Any(g => g.Name == name));
        }

        [Fact]
        public void TrafficProfiles_AreCreatedListedAndDeleted()
        {
            Open();
            var folder = Folder("Traffic Profiles");
            var name = "tm" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Explorer(folder, AddTrafficProfile, Dialogs(DialogResult.OK, f =>
            {
                Enter(f, "nameTextBox", name);
                Enter(f, "domainNameTextBox", name);
                Click(f, "okButton");
            }));
            var node = Child(folder, name);
            Assert.Equal(name + ".trafficmanager.net", new TrafficProfileService(Subscription()).List().Single(p => p.Name == name).DomainName);

            Delete(node);
            WaitFor(() => !new TrafficProfileService(Subscription()).List().Any(p => p.Name == name));
        }

        [Fact]
        public void StorageAccounts_AreCreatedShownWithKeysAndAddedToStorageServices()
        {
            Open();
            var folder = Folder("Storage Accounts");
            Explorer(folder, AddStorageAccount, Dialogs(DialogResult.OK, f =>
            {
                Descendants(f).OfType<TextBox>().First().Text = "devstoreaccount1";
                Choose(Descendants(f).OfType<ComboBox>().First(), "West US");
                ((Button)f.AcceptButton).PerformClick();
            }));
            var node = Child(folder, "devstoreaccount1");

            string key = null;
            Explorer(node, Properties, f => { WaitFor(() => Find<TextBox>(f, "primaryKeyTextBox").Text != ""); key = Find<TextBox>(f, "primaryKeyTextBox").Text; f.Close(); });
            Assert.Equal(StorageServicesTests.DevKey, key);

            // The added account reaches its blobs with the key the service returned.
            var container = "sub" + Guid.NewGuid().ToString("N").Substring(0, 10);
            StorageServicesTests.AzuritePut(10000, container, true);
            Explorer(node, AddToStorageServices);
            var account = Child(Child(tree.Nodes[0], "Storage Accounts"), "devstoreaccount1");
            account.Expand();
            var blobs = Child(account, "Blob Containers");
            blobs.Expand();
            Child(blobs, container);
        }

        [Fact]
        public void HostedServices_AreCreatedGivenCertificatesAndDeleted()
        {
            Open();
            var folder = Folder("Hosted Services");
            var name = "hs" + Guid.NewGuid().ToString("N").Substring(0, 8);
            Explorer(folder, AddHostedService, Dialogs(DialogResult.OK, f =>
            {
                Enter(f, "nameTextBox", name);
                Enter(f, "labelTextBox", "Test service");
                Choose(Find<ComboBox>(f, "regionComboBox"), "North Europe");
                Click(f, "okButton");
            }));
            var node = Child(folder, name);
            var service = new HostedServiceService(Subscription()).List().Single(h => h.Name == name);

            // A PFX with its password is added and deleted again; the list is then read from the service.
            var pfx = Certificate("service", "secret").Item2;
            ListView certificates = null;
            Explorer(node, ManageCertificates, Dialogs(DialogResult.Yes, f =>
            {
                if (f.GetType().Name == "ManageCertificatesForm")
                {
                    certificates = Find<ListView>(f, "certListView");
                    WaitFor(() => Find<Button>(f, "addCertButton").Enabled);
                    Click(f, "addCertButton");
                    WaitFor(() => certificates.Items.Count == 1 && Find<Button>(f, "refreshButton").Enabled);
                    Assert.Single(service.ListCertificates());
                    certificates.Items[0].Selected = true;
                    Click(f, "deleteCertButton");
                    WaitFor(() => certificates.Items.Count == 0 && Find<Button>(f, "refreshButton").Enabled);
                    Click(f, "refreshButton");
                    WaitFor(() => Find<Button>(f, "refreshButton").Enabled);
                    Assert.Equal(0, certificates.Items.Count);
                    f.Close();
                }
                else if (f.GetType().Name == "CertificatePasswordForm")
                {
                    Enter(f, "passwordTextBox", "secret");
                    Click(f, "okButton");
                }
                else
                {
                    Descendants(f).Where(c => c.GetType() == typeof(ComboBox)).ElementAt(1).Text = pfx;
                    Descendants(f).OfType<Button>().First(b => b.Text.Replace("&", "") == "Open").PerformClick();
                }
            }));
            Assert.Empty(service.ListCertificates());

            Delete(node);
            WaitFor(() => !new HostedServiceService(Subscription()).List().Any(h => h.Name == name));
        }

        static string Configuration(int instances)
        {
            return "<ServiceConfiguration serviceName=\"svc\" osFamily=\"2\" osVersion=\"*\" xmlns=\"http://schemas.microsoft.com/ServiceHosting/2008/10/ServiceConfiguration\">"
                + "<Role name=\"WebRole1\"><Instances count=\"" + instances + "\" /></Role></ServiceConfiguration>";
        }

        /// <summary>A hosted service of the subscription with the storage account that takes its packages.</summary>
        HostedService NewHostedService()
        {
            var storage = new SubscriptionStorageAccountService(Subscription());
            if (!storage.List().Any(a => a.Name == "devstoreaccount1")) storage.Create("devstoreaccount1", null, "dev", "West US", null);
            var name = "hs" + Guid.NewGuid().ToString("N").Substring(0, 8);
            return new HostedServiceService(Subscription()).Create(name, name, null, null, "West US", null);
        }

        /// <summary>Double-clicks the hosted service and gives its window's two slot panels.</summary>
        Control[] OpenHostedService(string name)
        {
            Open();
            var node = Child(Folder("Hosted Services"), name);
            var count = panes.Count;
            typeof(TreeView).GetMethod("OnNodeMouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(tree, new object[] { new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 2, 0, 0) });
            Assert.Equal(count + 1, panes.Count);
            var form = panes.Last().Frame.Form;
            return new[] { Find<Control>(form, "productionDeployment"), Find<Control>(form, "stagingDeployment") };
        }

        /// <summary>Runs a slot panel's command as its command panel's button does.</summary>
        static void Slot(Control panel, string command, Action<Form> answer = null)
        {
            Answering(() => panel.GetType().GetMethod(command).Invoke(panel, null), answer ?? Dialogs(DialogResult.Yes));
        }

        [Fact]
        public void Deployments_AreCreatedFromAnUploadedPackageSwappedSuspendedAndDeleted()
        {
            var service = NewHostedService();
            var package = Path.Combine(settings, "service.cspkg");
            File.WriteAllText(package, "package");
            var config = Path.Combine(settings, "service.cscfg");
            File.WriteAllText(config, Configuration(2));
            var slots = OpenHostedService(service.Name);

            Slot(slots[1], "CreateDeployment", Dialogs(DialogResult.OK, f =>
            {
                var boxes = Descendants(f).OfType<TextBox>().ToList();
                boxes[0].Text = "first";
                boxes[1].Text = "First deployment";
                boxes[2].Text = package;
                boxes[3].Text = config;
                ((Button)f.AcceptButton).PerformClick();
            }));
            WaitFor(() => service.GetDeployment(DeploymentSlot.Staging)?.Status == DeploymentStatus.Running);
            Assert.Equal(2, service.GetDeployment(DeploymentSlot.Staging).RoleInstances.Count);

            var swap = Find<Button>(slots[0].FindForm(), "swapButton");
            WaitFor(() => swap.Visible);
            Answering(swap.PerformClick, Dialogs(DialogResult.Yes));
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production)?.Name == "first" && service.GetDeployment(DeploymentSlot.Staging) == null);

            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");
            Slot(slots[0], "SuspendDeployment");
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production).Status == DeploymentStatus.Suspended);
            Slot(slots[0], "RefreshDeployment");
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Suspended");
            Slot(slots[0], "ResumeDeployment");
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production).Status == DeploymentStatus.Running);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");

            Slot(slots[0], "SuspendAndDeleteDeployment");
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production) == null);
        }

        [Fact]
        public void Deployment_WithAMissingConfiguration_IsRefusedAndTheDialogStaysOpen()
        {
            var slots = OpenHostedService(NewHostedService().Name);
            bool? stayedOpen = null;
            Slot(slots[1], "CreateDeployment", Dialogs(DialogResult.OK, f =>
            {
                Descendants(f).OfType<TextBox>().ElementAt(3).Text = Path.Combine(settings, "missing.cscfg");
                ((Button)f.AcceptButton).PerformClick();
                var later = new System.Windows.Forms.Timer { Interval = 300 };
                later.Tick += (s, e) => { later.Dispose(); stayedOpen = f.Visible; f.DialogResult = DialogResult.Cancel; };
                later.Start();
            }));
            WaitFor(() => stayedOpen.HasValue);
            Assert.True(stayedOpen.Value);
        }

        [Fact]
        public void Deployment_WhosePackageHasNoStorageAccount_SaysSoAndKeepsTheSlotsCommands()
        {
            // The subscription has no storage account to take the package.
            var name = "hs" + Guid.NewGuid().ToString("N").Substring(0, 8);
            new HostedServiceService(Subscription()).Create(name, name, null, null, "West US", null);
            var package = Path.Combine(settings, "service.cspkg");
            File.WriteAllText(package, "package");
            var config = Path.Combine(settings, "service.cscfg");
            File.WriteAllText(config, Configuration(1));
            var slots = OpenHostedService(name);
            string message = null;
            Answering(() => { slots[0].GetType().GetMethod("CreateDeployment").Invoke(slots[0], null); WaitFor(() => message != null); }, f =>
            {
                if (f.GetType().Name == "MessageBoxForm")
                {
                    message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    f.DialogResult = DialogResult.OK;
                }
                else if (f.GetType().Name == "CreateUpgradeDeploymentForm")
                {
                    var boxes = Descendants(f).OfType<TextBox>().ToList();
                    boxes[2].Text = package;
                    boxes[3].Text = config;
                    ((Button)f.AcceptButton).PerformClick();
                }
            });
            Assert.Equal("Cannot create Production deployment in '" + name + "'." + Environment.NewLine + "No storage accounts found.", message);
            WaitFor(() => Find<Button>(slots[0], "createButton").Visible);
        }

        [Fact]
        public void Swap_RefusedByTheService_KeepsBothSlotsCommands()
        {
            var service = NewHostedService();
            service.CreateDeployment("first", "First", "http://127.0.0.1:10000/devstoreaccount1/packages/first.cspkg", Configuration(1), DeploymentSlot.Staging, true);
            var slots = OpenHostedService(service.Name);
            var swap = Find<Button>(slots[0].FindForm(), "swapButton");
            WaitFor(() => swap.Visible && Find<Button>(slots[0], "createButton").Visible);
            // Another client fills production meanwhile, so the swap names the wrong deployment there.
            service.CreateDeployment("second", "Second", "http://127.0.0.1:10000/devstoreaccount1/packages/second.cspkg", Configuration(1), DeploymentSlot.Production, true);
            var messages = new List<string>();
            Answering(() => { swap.PerformClick(); WaitFor(() => messages.Count == 2); }, f =>
            {
                if (f.GetType().Name == "MessageBoxForm") messages.Add((string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f));
                Dialogs(DialogResult.Yes)(f);
            });
            Assert.Equal("The deployments named in the swap are not in this hosted service.", messages[1]);
            WaitFor(() => Find<Button>(slots[0], "createButton").Visible && Find<Button>(slots[1], "upgradeButton").Visible);
        }

        [Fact]
        public void SlotPanel_ClosedBeforeItWasInitialized_IsDisposed()
        {
            var panel = (Control)Activator.CreateInstance(typeof(AzureXplorerPackage).Assembly.GetType("TalraRo.AzureXplorer.UI.DeploymentTemplateUI"), true);
            panel.Dispose();
            Assert.True(panel.IsDisposed);
        }

        [Fact]
        public void Deployments_AreConfiguredUpgradedRolledBackAndTheirInstancesRebootedAndReimaged()
        {
            var service = NewHostedService();
            service.CreateDeployment("first", "First", "http://127.0.0.1:10000/devstoreaccount1/packages/first.cspkg", Configuration(1), DeploymentSlot.Production, true);
            var slots = OpenHostedService(service.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");

            Slot(slots[0], "ConfigureDeployment", Dialogs(DialogResult.OK, f =>
            {
                Descendants(f).OfType<TextBox>().Single().Text = Configuration(3);
                ((Button)f.AcceptButton).PerformClick();
            }));
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production).RoleInstances.Count == 3);

            Slot(slots[0], "RollbackDeployment");
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production).RoleInstances.Count == 1);

            var config = Path.Combine(settings, "upgrade.cscfg");
            File.WriteAllText(config, Configuration(2));
            Slot(slots[0], "UpgradeDeployment", Dialogs(DialogResult.OK, f =>
            {
                var boxes = Descendants(f).OfType<TextBox>().ToList();
                boxes[1].Text = "Upgraded";
                boxes[2].Text = "http://127.0.0.1:10000/devstoreaccount1/packages/second.cspkg";
                boxes[3].Text = config;
                ((Button)f.AcceptButton).PerformClick();
            }));
            WaitFor(() => service.GetDeployment(DeploymentSlot.Production).Label == "Upgraded");
            Assert.Equal(2, service.GetDeployment(DeploymentSlot.Production).RoleInstances.Count);

            foreach (var command in new[] { "RebootRoleInstance", "ReimageRoleInstance" })
            {
                var operations = Operations();
                Slot(slots[0], command, Dialogs(DialogResult.OK, f =>
                {
                    var instances = Find<ListView>(f, "roleInstancesListView");
                    WaitFor(() => instances.Items.Count == 2);
                    instances.Items[1].Selected = true;
                    Click(f, "okButton");
                }));
                WaitFor(() => Operations() == operations + 1);
            }
        }

        /// <summary>The asynchronous operations the stand-in has accepted for the subscription.</summary>
        int Operations()
        {
            return System.Xml.Linq.XElement.Load(Path.Combine(Store, "management.xml")).Elements("Subscription").Where(x => (string)x.Attribute("Id") == subscriptionId)
                .SelectMany(x => x.Descendants(System.Xml.Linq.XName.Get("Operation", "http://schemas.microsoft.com/windowsazure"))).Count();
        }

        /// <summary>
        /// A running production deployment of one instance whose diagnostics agent has written its
        /// configuration, as a role instance does when it starts: a blob of wad-control-container.
        /// </summary>
        Tuple<HostedService, Deployment> RunningDeployment()
        {
            var service = NewHostedService();
            service.CreateDeployment("first", "First", "http://127.0.0.1:10000/devstoreaccount1/packages/first.cspkg", Configuration(1), DeploymentSlot.Production, true);
            var deployment = service.GetDeployment(DeploymentSlot.Production);
            var configuration = new MemoryStream();
            Agent.WriteObject(configuration, new Microsoft.WindowsAzure.Diagnostics.DiagnosticMonitorConfiguration());
            configuration.Position = 0;
            AgentBlob(deployment).Put(configuration);
            return Tuple.Create(service, deployment);
        }

        static readonly System.Runtime.Serialization.DataContractSerializer Agent = new System.Runtime.Serialization.DataContractSerializer(typeof(Microsoft.WindowsAzure.Diagnostics.DiagnosticMonitorConfiguration));

        /// <summary>The instance's configuration blob in the deployment's storage account.</summary>
        static TalraRo.AzureXplorer.Services.BlobService.Blob AgentBlob(Deployment deployment)
        {
            var blobs = new TalraRo.AzureXplorer.Services.BlobService.BlobStorage(StorageServicesTests.DevAccount());
            var container = blobs.ListContainers().SingleOrDefault(c => c.Name == "wad-control-container") ?? blobs.CreateContainer("wad-control-container");
            return container.GetBlockBlobReference(deployment.PrivateId + "/WebRole1/WebRole1_IN_0");
        }

        static Action<Form> SelectingTheInstance(Action<Form> then)
        {
            return Dialogs(DialogResult.OK, f =>
            {
                if (f.GetType().Name == "SelectRoleInstanceForm")
                {
                    var instances = Find<ListView>(f, "roleInstancesListView");
                    WaitFor(() => instances.Items.Count == 1);
                    instances.Items[0].Selected = true;
                    Click(f, "okButton");
                }
                else
                {
                    then(f);
                }
            });
        }

        [Fact]
        public void Diagnostics_ConfigurationIsReadAndWrittenForTheInstance()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");

            Slot(slots[0], "Diagnostics", SelectingTheInstance(f =>
            {
                if (f.GetType().Name == "DiagnosticsForm")
                {
                    WaitFor(() => Find<Button>(f, "okButton").Enabled);
                    Click(f, "adLogsConfigureButton");
                    Click(f, "okButton");
                }
                else
                {
                    Descendants(f).OfType<NumericUpDown>().First().Value = 42;
                    ((Button)f.AcceptButton).PerformClick();
                }
            }));
            var written = new MemoryStream();
            AgentBlob(running.Item2).Get(written, null);
            written.Position = 0;
            Assert.Equal(42, ((Microsoft.WindowsAzure.Diagnostics.DiagnosticMonitorConfiguration)Agent.ReadObject(written)).DiagnosticInfrastructureLogs.BufferQuotaInMB);
        }

        [Fact]
        public void Diagnostics_PerfCounterAndEventLogDialogsStartWithWhatTheirListAndFieldsAllow()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");
            var enabled = new List<bool>();
            Slot(slots[0], "Diagnostics", SelectingTheInstance(f =>
            {
                if (f.GetType().Name == "DiagnosticsForm")
                {
                    WaitFor(() => Find<Button>(f, "okButton").Enabled);
                    Click(f, "perfCountersConfigureButton");
                    Click(f, "eventLogsConfigureButton");
                }
                else if (f.GetType().Name == "PerfCountersConfigForm")
                {
                    // The list is empty: nothing to edit or remove.
                    enabled.Add(Find<Button>(f, "perfCounterEditButton").Enabled);
                    enabled.Add(Find<Button>(f, "perfCounterRemoveButton").Enabled);
                    Click(f, "perfCounterAddButton");
                }
                else if (f.GetType().Name == "WindowsEventLogsConfigForm")
                {
                    enabled.Add(Find<Button>(f, "removeButton").Enabled);
                }
                else
                {
                    // A new counter has neither category nor name yet.
                    enabled.Add(Find<Button>(f, "okButton").Enabled);
                }
                f.DialogResult = DialogResult.Cancel;
            }));
            Assert.Equal(new[] { false, false, false, false }, enabled);
        }

        [Fact]
        public void Diagnostics_EventLogAndCounterSummariesShowBothTheirLines()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");
            var fits = new List<bool>();
            Slot(slots[0], "Diagnostics", SelectingTheInstance(f =>
            {
                WaitFor(() => Find<Button>(f, "okButton").Enabled);
                foreach (var label in new[] { Find<Label>(f, "eventLogsLabel"), Find<Label>(f, "perfCountersLabel") })
                    fits.Add(TextRenderer.MeasureText(label.Text, label.Font, new System.Drawing.Size(label.Width, int.MaxValue), TextFormatFlags.WordBreak).Height <= label.Height);
                f.DialogResult = DialogResult.Cancel;
            }));
            Assert.Equal(new[] { true, true }, fits);
        }

        [Fact]
        public void Diagnostics_EventLogQuotaTypedIntoItsBoxIsWritten()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");

            // Typed as the keyboard types: into the box's own text box.
            Action<Form, string, string> type = (f, box, text) => Find<NumericUpDown>(f, box).Controls.OfType<TextBox>().Single().Text = text;
            Slot(slots[0], "Diagnostics", SelectingTheInstance(f =>
            {
                if (f.GetType().Name == "DiagnosticsForm")
                {
                    WaitFor(() => Find<Button>(f, "okButton").Enabled);
                    Click(f, "eventLogsConfigureButton");
                    Click(f, "okButton");
                }
                else if (f.GetType().Name == "WindowsEventLogsConfigForm")
                {
                    type(f, "logsTransferPeriodNumericUpDown", "2");
                    type(f, "logsBufferQuotaNumericUpDown", "7");
                    Click(f, "addButton");
                    ((Button)f.AcceptButton).PerformClick();
                }
                else
                {
                    Enter(f, "textBox", "System!*");
                    Click(f, "okButton");
                }
            }));
            var written = new MemoryStream();
            AgentBlob(running.Item2).Get(written, null);
            written.Position = 0;
            Assert.Equal(7, ((Microsoft.WindowsAzure.Diagnostics.DiagnosticMonitorConfiguration)Agent.ReadObject(written)).WindowsEventLog.BufferQuotaInMB);
        }

        [Fact]
        public void Diagnostics_EventLogRemovedAndAddedAgainIsWritten()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");

            Slot(slots[0], "Diagnostics", SelectingTheInstance(f =>
            {
                if (f.GetType().Name == "DiagnosticsForm")
                {
                    WaitFor(() => Find<Button>(f, "okButton").Enabled);
                    Click(f, "eventLogsConfigureButton");
                    Click(f, "okButton");
                }
                else if (f.GetType().Name == "WindowsEventLogsConfigForm")
                {
                    // Written only with a transfer period, typed as in the quota test.
                    Find<NumericUpDown>(f, "logsTransferPeriodNumericUpDown").Controls.OfType<TextBox>().Single().Text = "2";
                    Click(f, "addButton");
                    Find<ListView>(f, "eventLogsDataSourcesListView").Items[0].Selected = true;
                    Click(f, "removeButton");
                    Click(f, "addButton");
                    ((Button)f.AcceptButton).PerformClick();
                }
                else
                {
                    Enter(f, "textBox", "System!*");
                    Click(f, "okButton");
                }
            }));
            var written = new MemoryStream();
            AgentBlob(running.Item2).Get(written, null);
            written.Position = 0;
            Assert.Equal(new[] { "System!*" }, ((Microsoft.WindowsAzure.Diagnostics.DiagnosticMonitorConfiguration)Agent.ReadObject(written)).WindowsEventLog.DataSources);
        }

        [Fact]
        public void RemoteDesktop_WritesTheConnectionFileForTheInstance()
        {
            var running = RunningDeployment();
            var slots = OpenHostedService(running.Item1.Name);
            WaitFor(() => slots[0].Controls.Find("statusLabel", true).Single().Text == "Running");
            var started = DateTime.Now.AddSeconds(-1);

            // The connection program does not exist here: its start fails and says so, after the file is written.
            Slot(slots[0], "RemoteDesktop", SelectingTheInstance(f => { }));
            var file = new DirectoryInfo(Path.GetTempPath()).GetFiles("*.tmp").Where(f => f.LastWriteTime >= started)
                .Single(f => File.ReadAllText(f.FullName).Contains("full address:s:" + running.Item1.Name + ".cloudapp.net"));
            Assert.Contains("LoadBalanceInfo:s:Cookie: mstshash=WebRole1#WebRole1_IN_0#Microsoft.WindowsAzure.Plugins.RemoteAccess.Rdp", File.ReadAllText(file.FullName));
            file.Delete();
        }

        /// <summary>Writes the deployment's trace log entries (message, level, role instance, time) into WADLogsTable, as the agent transfers them.</summary>
        static void WriteLogs(Deployment deployment, params Tuple<string, int, string, DateTime>[] entries)
        {
            var context = new TalraRo.AzureXplorer.Services.TableService.TableStorageDataServiceContext(StorageServicesTests.DevAccount());
            var tables = new TalraRo.AzureXplorer.Services.TableService.TableStorage(StorageServicesTests.DevAccount());
            if (!tables.ListTables().Contains("WADLogsTable")) tables.CreateTable("WADLogsTable");
            foreach (var log in entries)
            {
                var entity = new TalraRo.AzureXplorer.Services.TableService.TableEntity { PartitionKey = log.Item4.Ticks.ToString("D19"), RowKey = deployment.PrivateId + log.Item1 };
                var pairs = new object[] { "DeploymentId", deployment.PrivateId, "Role", "WebRole1", "RoleInstance", log.Item3, "Level", log.Item2, "EventId", 0, "EventTickCount", log.Item4.Ticks, "Message", log.Item1 };
                for (var i = 0; i < pairs.Length; i += 2)
                    entity.Properties.Add(new TalraRo.AzureXplorer.Services.TableService.TableEntityProperty
                    {
                        Name = (string)pairs[i],
                        Type = pairs[i + 1] is int ? TalraRo.AzureXplorer.Services.TableService.EntityPropertyType.Int32 : pairs[i + 1] is long ? TalraRo.AzureXplorer.Services.TableService.EntityPropertyType.Int64 : TalraRo.AzureXplorer.Services.TableService.EntityPropertyType.String,
                        Value = pairs[i + 1]
                    });
                context.CreateEntity("WADLogsTable", entity);
            }
            context.SaveBatchChangesWithRetries();
        }

        /// <summary>Opens the production log viewer of the hosted service from the explorer.</summary>
        IToolWindowPane OpenLogViewer(string service)
        {
            Open();
            Explorer(Child(Folder("Hosted Services"), service), LogViewerProduction);
            return panes.Last();
        }

        /// <summary>Runs a command of the log viewer's toolbar once it is enabled (no load is running), with the combo's input.</summary>
        static void LogCommand(IToolWindowPane pane, int id, object input)
        {
            var command = pane.Commands[new CommandID(new Guid("86BE04E7-C30D-4CD0-B951-51AD74AA667A"), id)];
            WaitFor(() => { VSXtra.Commands.CommandBinder.UpdateStatus(command); return command.Enabled; });
            command.Invoke(input, IntPtr.Zero);
        }

        static string[] Messages(DataGridView grid)
        {
            return Enumerable.Range(0, grid.RowCount).Select(i => (string)grid.Rows[i].Cells["Message"].Value).OrderBy(m => m).ToArray();
        }

        [Fact]
        public void LogViewer_ReadsTheDeploymentsLogsFromItsStorageAccount()
        {
            var running = RunningDeployment();
            WriteLogs(running.Item2, Tuple.Create("started", 4, "WebRole1_IN_0", DateTime.UtcNow), Tuple.Create("running", 4, "WebRole1_IN_0", DateTime.UtcNow));
            var pane = OpenLogViewer(running.Item1.Name);
            var grid = Find<DataGridView>(pane.Frame.Form, "mainDataGridView");
            WaitFor(() => grid.RowCount == 2);

            // Refresh, once the first load has ended, reads them again.
            LogCommand(pane, 0x201, null);
            Assert.Equal(0, grid.RowCount);
            WaitFor(() => grid.RowCount == 2);
            Assert.Equal(new[] { "running", "started" }, Messages(grid));
        }

        [Fact]
        public void LogViewer_FiltersBySourceLevelAndTimeAndSearchesTheText()
        {
            var running = RunningDeployment();
            WriteLogs(running.Item2, Tuple.Create("started", 4, "WebRole1_IN_0", DateTime.UtcNow), Tuple.Create("request failed", 2, "WebRole1_IN_0", DateTime.UtcNow),
                Tuple.Create("other instance", 4, "WebRole1_IN_1", DateTime.UtcNow), Tuple.Create("earlier", 4, "WebRole1_IN_0", DateTime.UtcNow.AddHours(-2)));
            var pane = OpenLogViewer(running.Item1.Name);
            var grid = Find<DataGridView>(pane.Frame.Form, "mainDataGridView");
            WaitFor(() => grid.RowCount == 3);

            // The level combo gives the chosen index (Error), the source combo the typed text.
            LogCommand(pane, 288, 2);
            Assert.Equal(new[] { "request failed" }, Messages(grid));
            LogCommand(pane, 288, 0);
            LogCommand(pane, 272, "WebRole1_IN_1");
            Assert.Equal(new[] { "other instance" }, Messages(grid));
            LogCommand(pane, 272, "(All)");

            // A search term marks the text; the filter button keeps only the entries that hold it.
            LogCommand(pane, 280, "FAIL");
            Assert.Equal(3, grid.RowCount);
            LogCommand(pane, 516, null);
            Assert.Equal(new[] { "request failed" }, Messages(grid));
            LogCommand(pane, 516, null);

            // From three hours ago, the earlier entry is read too.
            LogCommand(pane, 276, 1);
            WaitFor(() => grid.RowCount == 4);
            Assert.Equal(new[] { "earlier", "other instance", "request failed", "started" }, Messages(grid));
        }
    }
}
