using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using DevExpress.XtraBars.Ribbon;
using TalraRo.Licensing.Helpers;
using TalraRo.TableXplorer.Commands;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Infrastructure;
using TalraRo.TableXplorer.Common.Logging;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Hierarchy;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.UI;
using Xunit;

namespace TableXplorer.Tests
{
    public class TableXplorerTests : IClassFixture<Fixture>
    {
        private readonly Fixture m_fixture;

        public TableXplorerTests(Fixture fixture)
        {
            m_fixture = fixture;
        }

        private static AccountManager Accounts => IoC.Resolve<AccountManager>();

        [Fact]
        public void StartShowsTheMainWindowWithTheAccountTreeOfTheSavedAccounts()
        {
            m_fixture.Ui(() =>
            {
                Assert.False(OSVersionHelper.IsUnsupported);
                Assert.True(m_fixture.MainForm.Visible);
                Assert.NotNull(Fixture.AllControls(m_fixture.MainForm).OfType<RibbonControl>().Single());
                Assert.NotNull(m_fixture.MainForm.StatusBar);
                // The account without a type is an Azure account; the one of an unknown type is dropped.
                var tree = m_fixture.AccountTree(null);
                Assert.Equal(StorageAccountType.WindowsAzure, Accounts.Accounts.Single(a => a.ToString() == "beta").Type);
                Assert.Equal(new[] { "beta", "devstoreaccount1", "sdb" }, tree.Nodes.Cast<CustomTreeListNode>().Select(n => n.NodeData.Name).OrderBy(n => n));
                // One nav-bar group per (lower-cased) account group after "All".
                Assert.Equal("prod", IoC.Resolve<UIManager>().NavBar.Groups[1].Caption);
            });
        }

        [Fact]
        public void BrowsingAnAccountListsItsTablesOpensThemAndLogsTheRequests()
        {
            var table = m_fixture.NewAzureTable(2);
            m_fixture.Ui(() =>
            {
                var node = AccountNode("devstoreaccount1");
                node.PopulateNode();
                Fixture.PumpUntil(() => node.Nodes.Cast<CustomTreeListNode>().Any(n => n.NodeData.Name == table));
                Assert.Contains(IoC.Resolve<LoggingManager>().GetLoggingLines(), l => l.Contains("GET http://127.0.0.1:10002/devstoreaccount1/Tables"));

                // Enter opens the table in a tab without querying it; "select top 1" asks for the first row only.
                ((ExtendedTreeList)node.TreeList).FocusedNode = node.Nodes.Cast<CustomTreeListNode>().First(n => n.NodeData.Name == table);
                Assert.True(IoC.Resolve<MainKeyboardCommandManager>().Process(Keys.Enter));
                new RibbonQueryCommand { TopRows = 1 }.Execute(null);
                var forms = m_fixture.MainForm.MdiChildren;
                Assert.Equal(new[] { table, table }, forms.Select(f => ((TalraRo.TableXplorer.Common.UI.ITableForm)f).TableName));
                var managers = forms.Select(f => IoC.GetInstance<TalraRo.TableXplorer.Azure.Infrastructure.TableManager>(f)).ToList();
                Fixture.PumpUntil(() => !managers[1].IsLoading && managers[1].Entities.Count == 1);
                Assert.Empty(managers[0].Entities);
                foreach (var child in forms)
                {
                    child.Close();
                }
            });
        }

        [Fact]
        public void TheAccountPropertiesOfAnAzureAccountShowItsMetricsAndLogging()
        {
            m_fixture.Ui(() =>
            {
                var tree = m_fixture.AccountTree(null);
                tree.FocusedNode = AccountNode("devstoreaccount1");
                Assert.False(new RibbonPropertiesCommand().IsEnabled(null));
                tree.FocusedNode = AccountNode("beta");
                Assert.True(IoC.Resolve<MainKeyboardCommandManager>().Process(Keys.Enter | Keys.Alt));
                Application.OpenForms.OfType<TalraRo.TableXplorer.Azure.UI.MetricsForm>().Single().Close();
            });
        }

        [Fact]
        public void DomainsAreCreatedAndDeletedThroughTheProviderUnlessDeletionIsPreventedAndLogged()
        {
            m_fixture.Ui(() =>
            {
                var keys = IoC.Resolve<MainKeyboardCommandManager>();
                var account = AccountNode("sdb");
                var tree = (ExtendedTreeList)account.TreeList;
                tree.FocusedNode = account;
                var name = "m" + Guid.NewGuid().ToString("N").Substring(0, 10);
                Fixture.OnDialog<TalraRo.TableXplorer.SimpleDB.UI.CreateDomainForm>(form =>
                {
                    Fixture.AllControls(form).OfType<TextBox>().First(c => c.Name == "textBox").Text = name;
                    form.AcceptButton.PerformClick();
                });
                Assert.True(keys.Process(Keys.Insert));
                Fixture.PumpUntil(() => account.Nodes.Cast<CustomTreeListNode>().Any(n => n.NodeData.Name == name));
                Func<bool> exists = () => IoC.Resolve<IStorageTableManager>(StorageAccountType.AmazonSimpleDB).EnumerateTables(Accounts.Accounts.Single(a => a.ToString() == "sdb")).Contains(name);
                Assert.True(exists());
                Assert.Contains(IoC.Resolve<LoggingManager>().GetLoggingLines(), l => l.Contains("POST http://127.0.0.1:10085/?Action=CreateDomain"));

                tree.FocusedNode = account.Nodes.Cast<CustomTreeListNode>().First(n => n.NodeData.Name == name);
                IoC.Resolve<SettingsManager>().Settings.PreventTableDeletion = true;
                var texts = new List<string>();
                Fixture.Answer("OK", texts);
                keys.Process(Keys.Delete);
                Assert.Contains(TalraRo.TableXplorer.Properties.Resources.TableDeleteDisabled, texts);
                Assert.True(exists());

                IoC.Resolve<SettingsManager>().Settings.PreventTableDeletion = false;
                texts.Clear();
                Fixture.Answer("Yes", texts);
                keys.Process(Keys.Delete);
                Fixture.PumpUntil(() => !exists());
                Assert.Contains(string.Format(TalraRo.TableXplorer.Properties.Resources.ReallyDeleteDomain, name), texts);
            });
        }

        [Fact]
        public void AccountsAreAddedGroupedEditedAndRemovedAndSaved()
        {
            m_fixture.Ui(() =>
            {
                var accountsPath = Path.Combine(Fixture.AppData, "accounts.xml");
                var original = File.ReadAllText(accountsPath);
                Fixture.OnDialog<AccountsForm>(form =>
                {
                    Fixture.AllControls(form).OfType<ListBox>().Single().SelectedItem = form.Model.Accounts.First(a => a.DisplayName == "sdb");
                    Fixture.OnDialog<TalraRo.TableXplorer.SimpleDB.UI.AccountDetailsForm>(details =>
                    {
                        Fixture.AllControls(details).OfType<TextBox>().First(c => c.Name == "displayNameTextBox").Text = "sdb2";
                        details.AcceptButton.PerformClick();
                    });
                    Fixture.AllControls(form).OfType<Button>().Single(b => b.Text == "Edit").PerformClick();
                    var delta = Fixture.Account(StorageAccountType.AmazonSimpleDB, "AKIDDELTA", "k4", "delta", "Test");
                    Assert.True(form.Add(delta));
                    Fixture.Answer("OK"); // the duplicate account is refused with a message
                    Assert.False(form.Add(Fixture.Account(StorageAccountType.AmazonSimpleDB, "AKIDDELTA", "k5", null, null)));
                    form.Model.Accounts.Remove(form.Model.Accounts.First(a => a.DisplayName == "beta"));
                    form.AcceptButton.PerformClick();
                });
                new RibbonAccountsCommand().Execute(null);

                Assert.Equal(new[] { "sdb2", "devstoreaccount1", "delta" }, Accounts.Accounts.Select(a => a.ToString()));
                Fixture.PumpUntil(() => IoC.Resolve<UIManager>().NavBar.Groups.Cast<DevExpress.XtraNavBar.NavBarGroup>().Any(g => g.Caption == "test"));
                // Read sharing write access: a plain read that races the save on the pool thread makes one of them fail.
                Fixture.PumpUntil(() =>
                {
                    using (var reader = new StreamReader(new FileStream(accountsPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        return reader.ReadToEnd().Contains("delta");
                    }
                });
                var saved = XDocument.Load(accountsPath).Root.Elements("Account").ToList();
                Assert.Equal(new[] { "AmazonSimpleDB", "WindowsAzureDevStorage", "AmazonSimpleDB" }, saved.Select(a => a.Element("Type").Value));
                Assert.Equal("Test", saved[2].Element("GroupName").Value);

                // Restores the accounts the other tests use.
                File.WriteAllText(accountsPath, original);
                using (var reader = new StreamReader(accountsPath))
                {
                    Accounts.Load(AccountManager.Load(reader, true, true), false);
                }
                Fixture.PumpUntil(() => AccountNode("beta") != null && AccountNode("delta") == null);
            });
        }

        [Fact]
        public void TheAccountConfigurationIsExportedAndImportedAgain()
        {
            m_fixture.Ui(() =>
            {
                var path = Path.Combine(Fixture.DataFolder, "export.xml");
                RibbonExportConfigCommand.Export(path);
                // Exported keys are written as they are, for the import on another machine.
                Assert.Contains("<Key>c2VjcmV0</Key>", File.ReadAllText(path));

                using (var reader = new StreamReader(path))
                {
                    // Sorted by group, then name.
                    var imported = AccountManager.Load(reader, false, false);
                    Assert.Equal(new[] { "beta", "sdb", "devstoreaccount1" }, imported.Select(a => a.ToString()));
                }
            });
        }

        [Fact]
        public void SavedQueriesAreKeptPerProvider()
        {
            m_fixture.Ui(() =>
            {
                var queries = IoC.Resolve<IQueryManager>();
                var changed = new List<string>();
                queries.QueriesChanged += (sender, e) => changed.Add(e.Argument);
                var controller = new TalraRo.TableXplorer.Common.UI.ManageQueriesController(queries.Get("cookie"));
                controller.AddQuery("select * from Orders");
                queries.Save("cookie", controller.Model.Queries);

                var reloaded = new QueryManager();
                reloaded.Initialize();
                reloaded.Load("cookie");
                var query = reloaded.Get("cookie").Single();
                Assert.Equal("Query 1", query.Name);
                Assert.Equal("select * from Orders", query.Content);
                Assert.Equal(new[] { "cookie" }, changed);
            });
        }

        [Fact]
        public void PreferencesAreSavedInTheSettingsFile()
        {
            m_fixture.Ui(() =>
            {
                Fixture.OnDialog<PreferencesForm>(form =>
                {
                    Fixture.AllControls(form).OfType<CheckBox>().Single().Checked = true;
                    form.AcceptButton.PerformClick();
                });
                new RibbonPreferencesCommand().Execute(null);

                var settings = new SettingsManager();
                settings.LoadSettings();
                Assert.True(settings.Settings.PreventTableDeletion);
                PreferencesForm.Apply(IoC.Resolve<SettingsManager>(), false);
            });
        }

        [Fact]
        public void LicenceKeysAreRefusedAndTheTrialRuns()
        {
            m_fixture.Ui(() =>
            {
                var controller = new InstallLicenseController();
                controller.Model.LicenseKey = "AAAA-BBBB-CCCC-DDDD";
                Assert.False(controller.InstallLicense(true));
                Assert.True(LicenseHelper.HasValidLicense());
                using (var about = new AboutForm())
                {
                    Assert.StartsWith("Evaluation", about.LicenseText);
                }
            });
        }

        [Fact]
        public void CheckForUpdatesNeedsTheUpdaterBesideTheProgram()
        {
            m_fixture.Ui(() =>
            {
                Assert.Equal(File.Exists(Path.Combine(Application.StartupPath, "TalraRo.Updater.exe")), new RibbonCheckUpdatesCommand().IsEnabled(null));
            });
        }

        [Fact]
        public void FeedbackIsPostedToTheConfiguredAddress()
        {
            m_fixture.Ui(() =>
            {
                var listener = new TcpListener(IPAddress.Loopback, new Uri(FatalExceptionController.FeedbackUrl).Port);
                listener.Start();
                try
                {
                    var received = listener.AcceptTcpClientAsync();
                    Exception error = new Exception("not called");
                    var controller = new FatalExceptionController(new InvalidOperationException("boom"));
                    controller.SendFeedback(new FatalExceptionController.FeedbackData { Message = "hello", StackTrace = "trace" }, e => error = e);

                    Assert.True(received.Wait(15000));
                    string body;
                    using (var client = received.Result)
                    {
                        var stream = client.GetStream();
                        var reader = new StreamReader(stream, Encoding.ASCII);
                        var request = reader.ReadLine();
                        Assert.StartsWith("POST " + new Uri(FatalExceptionController.FeedbackUrl).AbsolutePath, request);
                        var length = 0;
                        for (var line = reader.ReadLine(); line != string.Empty; line = reader.ReadLine())
                        {
                            if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                            {
                                length = int.Parse(line.Substring(15).Trim());
                            }
                        }
                        var buffer = new char[length];
                        for (var read = 0; read < length; read += reader.Read(buffer, read, length - read)) { }
                        body = new string(buffer);
                        var ok = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
                        stream.Write(ok, 0, ok.Length);
                        Fixture.PumpUntil(() => error == null);
                    }
                    var fields = body.Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => Uri.UnescapeDataString(p[1].Replace('+', ' ')));
                    Assert.Equal("hello", fields["message"]);
                    Assert.Equal("trace", Encoding.UTF8.GetString(Convert.FromBase64String(fields["stackTrace"])));
                    Assert.StartsWith("TalraRo TableXplorer v", fields["app"]);
                }
                finally
                {
                    listener.Stop();
                }
            });
        }

        private CustomTreeListNode AccountNode(string name) =>
            m_fixture.AccountTree(null).Nodes.Cast<CustomTreeListNode>().FirstOrDefault(n => n.NodeData.Name == name);
    }
}
