using System;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer;
using VSXtra.Package;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The explorer as the host example runs it: the package is created and sited, the explorer
    /// tool window is shown, and commands go through the package's menu command service. Settings
    /// live in a fresh folder per test; azurite serves the development account (see .ci/run).
    /// </summary>
    public class ExplorerTests : IDisposable
    {
        static readonly Guid ExplorerCommands = new Guid("562B0146-2B3A-4258-96C2-0FFDFD15f89E");
        const int AddAccount = 0x1104, ModifyAccount = 0x1105, AddDevAccount = 0x1109, About = 0x2002, Refresh = 0x1102, Properties = 0x1103;

        readonly string settings = Path.Combine(Path.GetTempPath(), "axtests-" + Guid.NewGuid().ToString("N"));
        readonly string accountsFile;
        AzureXplorerPackage package;
        TreeView tree;

        public ExplorerTests()
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", settings);
            accountsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalraRo Software", "AzureXplorer", "accounts.xml");
        }

        public void Dispose()
        {
            if (tree != null) tree.FindForm().Dispose();
            if (Directory.Exists(settings)) Directory.Delete(settings, true);
        }

        void Open(string accountsXml = null)
        {
            if (accountsXml != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(accountsFile));
                File.WriteAllText(accountsFile, accountsXml);
            }
            package = new AzureXplorerPackage();
            package.SetSite(null);
            package.MenuCommandService.GlobalInvoke(new CommandID(ExplorerCommands, 0x101));
            tree = package.FindToolWindow<AzureXplorerToolWindow>(0, false).HierarchyWindow.TreeView;
        }

        static TreeNode Child(TreeNode parent, string text)
        {
            return parent.Nodes.Cast<TreeNode>().FirstOrDefault(n => n.Text == text);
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

        /// <summary>Runs the command on the node; answer acts on each dialog the command opens, by form type name.</summary>
        void Exec(TreeNode node, int id, Action<Form> answer = null)
        {
            tree.SelectedNode = node;
            var timer = new Timer { Interval = 100 };
            var seen = Application.OpenForms.Cast<Form>().ToList();
            timer.Tick += (s, e) =>
            {
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !seen.Contains(f));
                if (form == null) return;
                seen.Add(form);
                form.BeginInvoke((Action)(() => answer(form)));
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
        }

        bool Saved(string text)
        {
            try
            {
                return ReadWhileSaving(accountsFile).Contains(text);
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads a file that the program saves on a pool thread, sharing write access: a plain read
        /// that races the save makes the read throw, or the save fail, which the program swallows.
        /// </summary>
        internal static string ReadWhileSaving(string file)
        {
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                return reader.ReadToEnd();
            }
        }

        static void Click(Form form, string button)
        {
            ((Button)form.Controls.Find(button, true).Single()).PerformClick();
        }

        /// <summary>Fills the account dialog's property grid object and confirms it.</summary>
        static void EnterAccount(Form form, string name, string key)
        {
            var grid = form.Controls.OfType<PropertyGrid>().Single();
            var connection = grid.SelectedObject;
            connection.GetType().GetProperty("AccountName").SetValue(connection, name);
            connection.GetType().GetProperty("AccountKey").SetValue(connection, key);
            Click(form, "okButton");
        }

        [Fact]
        public void Explorer_ShowsTheThreeGroupsAndOpensAnAccountsFoldersLazily()
        {
            var container = "tree" + Guid.NewGuid().ToString("N").Substring(0, 10);
            StorageServicesTests.AzuritePut(10000, container, true);
            Open("<Accounts><Account><IsDevStorage>true</IsDevStorage><Host>127.0.0.1</Host></Account></Accounts>");

            var root = tree.Nodes[0];
            Assert.Equal("Windows Azure", root.Text);
            Assert.Equal(new[] { "Service Bus", "Storage Accounts", "Subscriptions" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            var account = Child(Child(root, "Storage Accounts"), "devstoreaccount1");
            account.Expand();
            var blobs = Child(account, "Blob Containers");
            Assert.Equal("Not loaded", blobs.Nodes[0].Text);

            blobs.Expand();
            WaitFor(() => Child(blobs, container) != null);

            // Refresh keeps the loaded children and adds what appeared since.
            var later = "tree" + Guid.NewGuid().ToString("N").Substring(0, 10);
            StorageServicesTests.AzuritePut(10000, later, true);
            Exec(blobs, Refresh);
            WaitFor(() => Child(blobs, later) != null);
            Assert.NotNull(Child(blobs, container));

            // Development storage has no service properties: the properties window shows the node.
            Exec(blobs, Properties);
            var window = Application.OpenForms.Cast<Form>().Single(f => f.Text == "Properties");
            Assert.Same(blobs.Tag, window.Controls.OfType<PropertyGrid>().Single().SelectedObject);
            window.Close();
        }

        [Fact]
        public void StorageAccount_WithoutName_IsRefusedAndTheDialogStaysOpen()
        {
            Open();
            bool? stayedOpen = null;
            Exec(Child(tree.Nodes[0], "Storage Accounts"), AddAccount, form =>
            {
                if (form.GetType().Name == "MessageBoxForm") { form.DialogResult = DialogResult.OK; return; }
                Click(form, "okButton");
                var later = new Timer { Interval = 300 };
                later.Tick += (s, e) => { later.Dispose(); stayedOpen = form.Visible; form.DialogResult = DialogResult.Cancel; };
                later.Start();
            });
            WaitFor(() => stayedOpen.HasValue);
            Assert.True(stayedOpen.Value);
        }

        [Fact]
        public void StorageAccounts_AreAddedModifiedAndRemovedAndSaved()
        {
            Open();
            var storage = Child(tree.Nodes[0], "Storage Accounts");

            Exec(storage, AddAccount, form => EnterAccount(form, "myaccount", Convert.ToBase64String(new byte[] { 1, 2, 3 })));
            WaitFor(() => Saved("myaccount"));
            Exec(storage, AddDevAccount, form => Click(form, "okButton"));
            Assert.Equal(new[] { "myaccount", "devstoreaccount1" }, storage.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray());
            WaitFor(() => Saved("myaccount") && Saved("<IsDevStorage>true"));

            Exec(Child(storage, "myaccount"), ModifyAccount, form => EnterAccount(form, "renamed", Convert.ToBase64String(new byte[] { 4, 5 })));
            Assert.NotNull(Child(storage, "renamed"));
            WaitFor(() => Saved("renamed"));

            Exec(Child(storage, "renamed"), 0, form => form.DialogResult = DialogResult.Yes);
            Assert.Null(Child(storage, "renamed"));
            WaitFor(() => !Saved("renamed") && Saved("<IsDevStorage>true"));
        }

        [Fact]
        public void AccountFolders_ListContainersAndQueues()
        {
            var name = "list" + Guid.NewGuid().ToString("N").Substring(0, 10);
            StorageServicesTests.AzuritePut(10000, name, true);
            StorageServicesTests.AzuritePut(10001, name, false);
            Open("<Accounts><Account><IsDevStorage>true</IsDevStorage><Host>127.0.0.1</Host></Account></Accounts>");
            var account = Child(Child(tree.Nodes[0], "Storage Accounts"), "devstoreaccount1");
            account.Expand();

            foreach (var folder in new[] { "Blob Containers", "Queues" })
            {
                var node = Child(account, folder);
                node.Expand();
                WaitFor(() => Child(node, name) != null);
            }
        }

        [Fact]
        public void About_OpensTheLicenceDialogWhichRefusesEveryKey()
        {
            Open();
            string evaluation = null, refusal = null;
            Exec(tree.Nodes[0], About, form =>
            {
                var controls = Descendants(form).ToList();
                if (form.GetType().Name == "AboutForm")
                {
                    evaluation = controls.Select(c => c.Text).FirstOrDefault(t => t.StartsWith("Evaluation"));
                    controls.OfType<Button>().Single(b => b.Text.Contains("license")).PerformClick();
                    form.Close();
                }
                else if (form.GetType().Name == "InstallLicenseForm")
                {
                    form.Controls.Find("keyTextBox", true).Single().Text = "ABCD-EFGH-IJKL";
                    Click(form, "installButton");
                }
                else
                {
                    // The message box: its text is held by Mono's message box form.
                    refusal = (string)form.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(form);
                    form.DialogResult = DialogResult.OK;
                    var install = Application.OpenForms.Cast<Form>().Single(f => f.GetType().Name == "InstallLicenseForm");
                    install.BeginInvoke((Action)install.Close);
                }
            });
            Assert.StartsWith("Evaluation: ", evaluation);
            Assert.Equal("The specified license key is invalid.", refusal);
            Assert.True(TalraRo.Licensing.Helpers.LicenseHelper.IsEvaluation(out _));
        }

        static System.Collections.Generic.IEnumerable<Control> Descendants(Control control)
        {
            return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
        }
    }
}
