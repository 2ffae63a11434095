using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Amazon.SimpleDB;
using Amazon.SimpleDB.Model;
using TalraRo.Stubs.SimpleDBServer;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Infrastructure;
using TalraRo.TableXplorer.SimpleDB;
using TalraRo.TableXplorer.SimpleDB.Commands;
using TalraRo.TableXplorer.SimpleDB.Gen;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.SimpleDB.UI;
using Xunit;
using TableEntity = TalraRo.TableXplorer.SimpleDB.Infrastructure.TableEntity;
using TableEntityProperty = TalraRo.TableXplorer.SimpleDB.Infrastructure.TableEntityProperty;
using TableManager = TalraRo.TableXplorer.SimpleDB.Infrastructure.TableManager;
using TableContext = TalraRo.TableXplorer.SimpleDB.Infrastructure.TableContext;

namespace TableXplorer.Tests
{
    // The SimpleDB provider (TableXplorer.SimpleDB) as the program joins it (the resolver's registrations), against the
    // SimpleDB stand-in server started in-process on a free port; the SimpleDBEndpoint setting points
    // the client at it.
    public class SimpleDBFixture : IDisposable
    {
        public const string AccessKey = "AKIDTEST";
        public const string SecretKey = "secret/key+1";

        public SimpleDBFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Address = "127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Server = new SimpleDBServer(Address);
            Server.Credentials[AccessKey] = SecretKey;
            Server.Start();

            // The setting that points the program at this machine. Mono builds AppSettings anew from the
            // cached configuration on every read, so the value goes there.
            var system = typeof(ConfigurationManager).GetProperty("ConfigurationSystem", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            var configuration = m_configuration = (Configuration)system.GetType().GetProperty("Configuration", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(system);
            m_endpoint = configuration.AppSettings.Settings["SimpleDBEndpoint"];
            configuration.AppSettings.Settings.Remove("SimpleDBEndpoint");
            configuration.AppSettings.Settings.Add("SimpleDBEndpoint", Address);

            IoC.InitializeWith(new DryIocDependencyResolver());

            var info = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AmazonSimpleDB).CreateAccountInfo(AccessKey, SecretKey, false);
            Account = new StorageAccount(info, StorageAccountType.AmazonSimpleDB);
            Folder = Path.Combine(Path.GetTempPath(), "simpledb-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Owner = new Form();
            Owner.CreateControl();
        }

        private readonly Configuration m_configuration;
        private readonly KeyValueConfigurationElement m_endpoint;
        public string Address { get; }
        public SimpleDBServer Server { get; }
        public StorageAccount Account { get; }
        public string Folder { get; }
        public Form Owner { get; }
        internal AmazonSimpleDBClient Client => StorageTableManager.GetClient(Account);
        internal IStorageTableManager Manager => IoC.Resolve<IStorageTableManager>(StorageAccountType.AmazonSimpleDB);

        /// <summary>A new domain with items item{i:000}: N=i (3 digits), Name=name{i}; every tenth also Tag=a and Tag=b.</summary>
        public string NewDomain(int items)
        {
            var name = "d" + Guid.NewGuid().ToString("N").Substring(0, 12);
            Client.CreateDomain(new CreateDomainRequest { DomainName = name });
            var entities = Enumerable.Range(0, items).Select(i =>
            {
                var entity = new TableEntity("item" + i.ToString("000"));
                entity.Properties.Add(new TableEntityProperty { Name = "N", Value = i.ToString("000") });
                entity.Properties.Add(new TableEntityProperty { Name = "Name", Value = "name" + i });
                if (i % 10 == 0)
                {
                    entity.Properties.Add(new TableEntityProperty { Name = "Tag", Value = "a" });
                    entity.Properties.Add(new TableEntityProperty { Name = "Tag", Value = "b" });
                }
                return entity;
            }).ToList();
            for (int i = 0; i < entities.Count; i += 25)
            {
                new TableContext(Account).InsertBatch(name, entities.Skip(i).Take(25));
            }
            return name;
        }

        public List<Item> Items(string domain, string where = null)
        {
            var items = new List<Item>();
            string token = null;
            do
            {
                var response = Client.Select(new SelectRequest { SelectExpression = "select * from `" + domain + "`" + (where == null ? "" : " where " + where), NextToken = token });
                items.AddRange(response.Items);
                token = response.NextToken;
            } while (token != null);
            return items;
        }

        public void Dispose()
        {
            Owner.Dispose();
            Server.Stop();
            // The other classes use the stand-in of the App.config.
            m_configuration.AppSettings.Settings.Remove("SimpleDBEndpoint");
            m_configuration.AppSettings.Settings.Add(m_endpoint);
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    public class SimpleDBTests : IClassFixture<SimpleDBFixture>
    {
        private readonly SimpleDBFixture m_fixture;

        public SimpleDBTests(SimpleDBFixture fixture)
        {
            m_fixture = fixture;
        }

        [Fact]
        public void AccountDialog_MakesASimpleDBAccountWithItsRegion()
        {
            Fixture.OnDialog<AccountDetailsForm>(form =>
            {
                Fixture.Find<TextBox>(form, "accNameTextBox").Text = "AKID2";
                Fixture.Find<TextBox>(form, "accKeyTextBox").Text = "key2";
                var region = Fixture.Find<ComboBox>(form, "regionComboBox");
                region.SelectedIndex = region.Items.Cast<object>().ToList().FindIndex(x => x.ToString() == "EU West (Ireland)");
                Fixture.Find<Button>(form, "okButton").PerformClick();
            });
            var account = IoC.Resolve<IStorageAccountManager>(StorageAccountType.AmazonSimpleDB).ShowProperties(null, null);

            Assert.Equal(StorageAccountType.AmazonSimpleDB, account.Type);
            Assert.Equal("AKID2", account.AccountInfo.AccountName);
            Assert.Equal("key2", account.AccountInfo.AccountKey);
            Assert.Equal("eu-west-1", account.AccountInfo.AdditionalInfo);
        }

        [Fact]
        public void CreateAndDeleteDomain_ThroughTheDialogAndTheManager()
        {
            var name = "c" + Guid.NewGuid().ToString("N").Substring(0, 10);
            Fixture.OnDialog<CreateDomainForm>(form =>
            {
                Fixture.Find<TextBox>(form, "textBox").Text = name;
                Fixture.Find<Button>(form, "okButton").PerformClick();
            });
            Assert.Equal(name, m_fixture.Manager.CreateTable(null, m_fixture.Account));
            Assert.Contains(name, m_fixture.Manager.EnumerateTables(m_fixture.Account));

            m_fixture.Manager.DeleteTable(null, m_fixture.Account, name);
            Assert.DoesNotContain(name, m_fixture.Manager.EnumerateTables(m_fixture.Account));
        }

        [Fact]
        public void EnumerateTables_FollowsNextTokenPastTheFirstHundredDomains()
        {
            var names = Enumerable.Range(0, 102).Select(i => "p" + i.ToString("000") + Guid.NewGuid().ToString("N").Substring(0, 6)).ToList();
            try
            {
                foreach (var name in names) m_fixture.Client.CreateDomain(new CreateDomainRequest { DomainName = name });
                var listed = m_fixture.Manager.EnumerateTables(m_fixture.Account).ToList();
                Assert.True(names.All(listed.Contains));
                Assert.Equal(listed.Distinct().Count(), listed.Count);
            }
            finally
            {
                foreach (var name in names) m_fixture.Client.DeleteDomain(new DeleteDomainRequest { DomainName = name });
            }
        }

        [Fact]
        public void DomainUI_QueriesFetchesMoreAndAllAndTogglesPreviewAndReadOnly()
        {
            var domain = m_fixture.NewDomain(120);
            var form = (DomainUIForm)m_fixture.Manager.GetUI(m_fixture.Account, domain, 50);
            form.Show();
            try
            {
                var manager = IoC.GetInstance<TableManager>(form);
                var state = new TableStorageCommandState { Context = form };
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 50);
                Assert.NotNull(manager.NextToken);
                Assert.Equal("a|b", manager.GetCellValue(manager.Entities.ToList().FindIndex(e => e.ItemName == "item010"), "Tag"));

                new RibbonTableStorageFetchMoreCommand().Execute(state);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 100);
                new RibbonTableStorageFetchAllCommand().Execute(state);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 120);
                Assert.Null(manager.NextToken);

                form.UIControl.QueryManager.Query = "select Name from `" + domain + "` where N between '010' and '019' and Name like 'name1%'";
                new RibbonTableStorageExecuteQueryCommand().Execute(state);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 10);
                Assert.All(manager.Entities, e => Assert.Equal(new[] { "Name" }, e.Properties.Select(p => p.Name).ToArray()));

                var preview = new RibbonTableStorageTogglePreviewCommand();
                Assert.False(preview.IsChecked(state));
                preview.Execute(state);
                Assert.True(preview.IsChecked(state));
                var readOnly = new RibbonTableStorageToggleReadonlyCommand();
                readOnly.Execute(state);
                Assert.True(manager.IsReadOnly);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void DomainUI_ShowsTheServiceErrorOfABadQuery()
        {
            var domain = m_fixture.NewDomain(1);
            var form = (DomainUIForm)m_fixture.Manager.GetUI(m_fixture.Account, domain, null);
            form.Show();
            try
            {
                var manager = IoC.GetInstance<TableManager>(form);
                form.UIControl.QueryManager.Query = "select * from `" + domain + "` where N >";
                new RibbonTableStorageExecuteQueryCommand().Execute(new TableStorageCommandState { Context = form });
                Fixture.PumpUntil(() => !manager.IsLoading && manager.ErrorMessage != null);
                Assert.Contains("query expression", manager.ErrorMessage);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void Items_AddEditAndBatchDeleteThroughTheProvider()
        {
            var domain = m_fixture.NewDomain(6);
            Exception error = new Exception("pending");
            var controller = new EditEntityController(m_fixture.Account, domain, null);
            var added = new TableEntity("new");
            added.Properties.Add(new TableEntityProperty { Name = "Color", Value = "red" });
            added.Properties.Add(new TableEntityProperty { Name = "Size", Value = "L" });
            controller.Save(added, true, e => error = e);
            Fixture.PumpUntil(() => error == null || error.Message != "pending");
            Assert.Null(error);

            // Edit: one attribute removed, one changed (replaced, not added beside the old value).
            var edited = new TableEntity("new");
            edited.Properties.Add(new TableEntityProperty { Name = "Color", Value = "blue" });
            edited.RemovedProperties.Add(new TableEntityProperty { Name = "Size" });
            error = new Exception("pending");
            controller.Save(edited, false, e => error = e);
            Fixture.PumpUntil(() => error == null || error.Message != "pending");
            var item = m_fixture.Items(domain, "itemName() = 'new'").Single();
            Assert.Equal(new[] { "Color=blue" }, item.Attributes.Select(a => a.Name + "=" + a.Value).ToArray());

            // Batch delete of selected rows, as the ribbon's delete command does it.
            var form = (DomainUIForm)m_fixture.Manager.GetUI(m_fixture.Account, domain, 100);
            form.Show();
            try
            {
                var manager = IoC.GetInstance<TableManager>(form);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 7);
                var grid = Fixture.AllControls(form).OfType<DataGridView>().First();
                grid.ClearSelection();
                foreach (var row in grid.Rows.Cast<DataGridViewRow>().Take(4)) row.Cells[0].Selected = true;
                Fixture.Answer("Yes");
                new RibbonTableStorageDeleteEntitiesCommand().Execute(new TableStorageCommandState(manager.SelectedEntities) { Context = form });
                Fixture.PumpUntil(() => manager.Entities.Count == 3);
            }
            finally
            {
                form.Close();
            }
            Assert.Equal(3, m_fixture.Items(domain).Count);
        }

        [Fact]
        public void EditItem_EightAttributesAddedInTheDialogAreReachedAndSaved()
        {
            var domain = m_fixture.NewDomain(0);
            using (var form = new EditEntityForm(m_fixture.Account, domain, null))
            {
                form.Show();
                Fixture.Find<TextBox>(form, "nameTextBox").Text = "eight";
                var panel = Fixture.Find<FlowLayoutPanel>(form, "flowLayoutPanel");
                for (var i = 0; i < 8; i++)
                {
                    Fixture.Find<Button>(form, "addPropertyButton").PerformClick();
                    Application.DoEvents();
                    var row = panel.Controls.OfType<EntityPropertyTemplate>().Last();
                    row.PropName = "A" + i;
                    row.PropValue = "v" + i;
                }
                Fixture.AssertEachControlScrollsIntoView(panel);
                Fixture.Find<Button>(form, "saveButton").PerformClick();
                Fixture.PumpUntil(() => form.DialogResult == DialogResult.OK);
            }
            Assert.Equal(Enumerable.Range(0, 8).Select(i => "A" + i + "=v" + i), m_fixture.Items(domain).Single().Attributes.Select(a => a.Name + "=" + a.Value).OrderBy(x => x));
        }

        [Fact]
        public void Import_CsvFileThroughTheImportDialog()
        {
            var domain = m_fixture.NewDomain(0);
            var path = Path.Combine(m_fixture.Folder, "import.csv");
            File.WriteAllText(path, "SEP=;\r\nName;City;Zip\r\nann;\"Paris; FR\";75001\r\nbob;Oslo;\r\n");
            var texts = new List<string>();
            Fixture.Answer("OK", texts);
            Fixture.OnDialog<ImportForm>(form =>
            {
                Fixture.Find<RadioButton>(form, "csvRadioButton").Checked = true;
                Fixture.Find<ComboBox>(form, "separatorComboBox").SelectedIndex = 1;
                Fixture.Find<TextBox>(form, "sourceTextBox").Text = path;
                Fixture.Find<Button>(form, "importButton").PerformClick();
            });
            FileImportManager.PerformImport(m_fixture.Owner, m_fixture.Account, domain);
            Assert.Equal(string.Format("Import successful! {0} items were imported.", 2), texts.Last());

            var items = m_fixture.Items(domain).ToDictionary(x => x.Name);
            Assert.Equal(new[] { "ann", "bob" }, items.Keys.OrderBy(x => x).ToArray());
            Assert.Equal("Paris; FR", items["ann"].Attributes.Single(a => a.Name == "City").Value);
            Assert.Equal(new[] { "City" }, items["bob"].Attributes.Select(a => a.Name).ToArray());
        }

        [Fact]
        public void ExportXml_ImportsBackWithMultiValuedAttributes()
        {
            var domain = m_fixture.NewDomain(30);
            var xml = Path.Combine(m_fixture.Folder, domain + ".xml");
            string[] attributes;
            Assert.Equal(30, ExportController.WriteXmlData(m_fixture.Account, domain, null, xml, CancellationToken.None, (p, s) => { }, out attributes));
            Assert.Equal(new[] { "N", "Name", "Tag" }, attributes.OrderBy(x => x).ToArray());

            var copy = m_fixture.NewDomain(0);
            var imported = new ImportController(m_fixture.Account, copy).ReadAndImportData(m_fixture.Account, copy, xml, true, null, false, true, CancellationToken.None, (p, s) => { }, s => { });
            Assert.Equal(30, imported);
            var tags = m_fixture.Items(copy, "itemName() = 'item020'").Single().Attributes.Where(a => a.Name == "Tag").Select(a => a.Value);
            Assert.Equal(new[] { "a", "b" }, tags.OrderBy(x => x).ToArray());
        }

        [Fact]
        public void ExportCsv_WritesHeaderAndQuotesValuesHoldingTheSeparator()
        {
            var domain = m_fixture.NewDomain(0);
            m_fixture.Client.PutAttributes(new PutAttributesRequest { DomainName = domain, ItemName = "x", Attributes = { new ReplaceableAttribute { Name = "A", Value = "1,5" }, new ReplaceableAttribute { Name = "B", Value = "z" } } });
            var csv = Path.Combine(m_fixture.Folder, domain + ".csv");
            Assert.Equal(1, ExportController.WriteCsvData(m_fixture.Account, domain, "select * from `" + domain + "`", ",", csv, CancellationToken.None, (p, s) => { }));
            Assert.Equal(new[] { "SEP=,", "Name,A,B", "x,\"1,5\",z" }, File.ReadAllLines(csv));
        }

        [Fact]
        public void ExportCsv_WritesItemsWithMultiValuedAttributes()
        {
            var domain = m_fixture.NewDomain(11);
            var csv = Path.Combine(m_fixture.Folder, domain + ".csv");
            Assert.Equal(11, ExportController.WriteCsvData(m_fixture.Account, domain, "select * from `" + domain + "`", ",", csv, CancellationToken.None, (p, s) => { }));
            Assert.Equal(13, File.ReadAllLines(csv).Length);
        }

        [Fact]
        public void Export_AttributeNamesThatAreNoXmlNamesReachTheCsvAndImportBack()
        {
            var domain = m_fixture.NewDomain(0);
            m_fixture.Client.PutAttributes(new PutAttributesRequest { DomainName = domain, ItemName = "x", Attributes = { new ReplaceableAttribute { Name = "first name", Value = "ann" }, new ReplaceableAttribute { Name = "2nd", Value = "b" } } });
            var csv = Path.Combine(m_fixture.Folder, domain + ".csv");
            Assert.Equal(1, ExportController.WriteCsvData(m_fixture.Account, domain, "select * from `" + domain + "`", ",", csv, CancellationToken.None, (p, s) => { }));
            Assert.Equal(new[] { "SEP=,", "Name,2nd,first name", "x,b,ann" }, File.ReadAllLines(csv));

            var xml = Path.Combine(m_fixture.Folder, domain + ".xml");
            string[] attributes;
            Assert.Equal(1, ExportController.WriteXmlData(m_fixture.Account, domain, null, xml, CancellationToken.None, (p, s) => { }, out attributes));
            var copy = m_fixture.NewDomain(0);
            Assert.Equal(1, new ImportController(m_fixture.Account, copy).ReadAndImportData(m_fixture.Account, copy, xml, true, null, false, true, CancellationToken.None, (p, s) => { }, s => { }));
            Assert.Equal(new[] { "2nd=b", "first name=ann" }, m_fixture.Items(copy).Single().Attributes.Select(a => a.Name + "=" + a.Value).OrderBy(x => x).ToArray());
        }

        [Fact]
        public void ExportCsv_KeepsTheValuesOfAnAttributeCalledName()
        {
            var domain = m_fixture.NewDomain(0);
            m_fixture.Client.PutAttributes(new PutAttributesRequest { DomainName = domain, ItemName = "x", Attributes = { new ReplaceableAttribute { Name = "Name", Value = "ann" }, new ReplaceableAttribute { Name = "A", Value = "1" } } });
            var csv = Path.Combine(m_fixture.Folder, domain + ".csv");
            Assert.Equal(1, ExportController.WriteCsvData(m_fixture.Account, domain, "select * from `" + domain + "`", ",", csv, CancellationToken.None, (p, s) => { }));
            Assert.Equal(new[] { "SEP=,", "Name,A,Name", "x,1,ann" }, File.ReadAllLines(csv));
        }

        [Fact]
        public void Backup_WritesOneFilePerDomainOfTheAccount()
        {
            var first = m_fixture.NewDomain(3);
            var second = m_fixture.NewDomain(2);
            var folder = Path.Combine(m_fixture.Folder, "backup");
            Directory.CreateDirectory(folder);
            var result = new BackupController(m_fixture.Account).PerformBackup(m_fixture.Owner, m_fixture.Account, null, folder, true, ",", CancellationToken.None, (p, s) => { });

            Assert.Equal(m_fixture.Manager.EnumerateTables(m_fixture.Account).Count(), (int)result.Item1);
            Assert.Equal(3, System.Xml.Linq.XDocument.Load(Path.Combine(folder, first + ".xml")).Root.Elements("Item").Count());
            Assert.Equal(2, System.Xml.Linq.XDocument.Load(Path.Combine(folder, second + ".xml")).Root.Elements("Item").Count());
        }

        [Fact]
        public void GenerateData_PutsTheRowsWithTheGeneratorsValues()
        {
            var domain = m_fixture.NewDomain(0);
            var props = new List<GenProperty>
            {
                new GenProperty { Name = "itemName()", Parameters = new FormattedInt64GeneratorParameters { IsSequential = true, Increment = 1, Low = 1, High = 1000, Format = "'K'0000" } },
                new GenProperty { Name = "Flag", Parameters = new BooleanGeneratorParameters() },
                new GenProperty { Name = "Count", Parameters = new Int32GeneratorParameters { Low = 5, High = 9 } },
            };
            var generated = new GenController(m_fixture.Account, domain).GenerateData(m_fixture.Account, domain, 40, props, false, true, CancellationToken.None, s => { }, (p, s) => { });

            Assert.Equal(40, generated);
            var items = m_fixture.Items(domain);
            Assert.Equal(Enumerable.Range(1, 40).Select(i => "K" + i.ToString("0000")), items.Select(x => x.Name).OrderBy(x => x));
            Assert.All(items, x => Assert.Contains(x.Attributes.Single(a => a.Name == "Flag").Value, new[] { "True", "False" }));
            Assert.All(items, x => Assert.InRange(int.Parse(x.Attributes.Single(a => a.Name == "Count").Value), 5, 9));
        }

        [Fact]
        public void GenerateData_PutsRandomDoublesBetweenTheDesignersMinAndMax()
        {
            var domain = m_fixture.NewDomain(0);
            var gen = new GenController(m_fixture.Account, domain);
            var value = gen.Model.Properties[gen.AddProperty()];
            value.Name = "Value";
            value.Parameters = new DoubleGeneratorParameters();
            Fixture.SetDoubleDesigner(gen.CreateDesigner(value.Parameters), false, 1, 40, 50);
            Assert.Equal(30, gen.GenerateData(m_fixture.Account, domain, 30, gen.Model.Properties.Skip(1).ToList(), false, true, CancellationToken.None, s => { }, (p, s) => { }));
            Assert.All(m_fixture.Items(domain), x => Assert.InRange(double.Parse(x.Attributes.Single(a => a.Name == value.Name).Value), 40, 50));
        }

        [Fact]
        public void GenerateData_ASeededGeneratorRepeatsItsValuesAfterAReset()
        {
            var gen = new Int64Generator();
            gen.Initialize(new Int64GeneratorParameters { Low = 0, High = 1000000, Seed = 7 });
            var first = Enumerable.Range(0, 20).Select(i => gen.Next()).ToList();
            gen.Reset();
            Assert.Equal(first, Enumerable.Range(0, 20).Select(i => gen.Next()));
        }

        [Fact]
        public void Truncate_DeletesWhatTheQuerySelects()
        {
            var domain = m_fixture.NewDomain(60);
            var deleted = new TruncateController(m_fixture.Account, domain).TruncateData(m_fixture.Account, domain, "select itemName() from `" + domain + "` where N < '040'", CancellationToken.None, (p, s) => { });

            Assert.Equal(40, deleted);
            Assert.Equal(20, m_fixture.Items(domain).Count);
            new TruncateController(m_fixture.Account, domain).TruncateData(m_fixture.Account, domain, null, CancellationToken.None, (p, s) => { });
            Assert.Empty(m_fixture.Items(domain));
        }

        [Fact]
        public void DomainProperties_ShowTheItemCountAndSizeOfTheMetadata()
        {
            var domain = m_fixture.NewDomain(12);
            m_fixture.Manager.ShowProperties(m_fixture.Owner, m_fixture.Account, domain);
            using (var form = Application.OpenForms.OfType<DomainPropertiesForm>().Single())
            {
                Fixture.PumpUntil(() => Fixture.Find<TextBox>(form, "rowCountTextBox").Text == "12");
                // 12 names of 7 bytes; attribute names N, Name, Tag; values: N 3 bytes, Name 5 or 6 bytes, Tag 1 byte twice on 2 items.
                Assert.Equal(12 * 7 + (1 + 4 + 3) + 12 * 3 + (10 * 5 + 2 * 6) + 4, form.Controller.Model.Size);
            }
        }

        [Fact]
        public void Select_RulesOfTheSelectGrammar()
        {
            var domain = m_fixture.NewDomain(30);
            Func<string, string[]> names = where => m_fixture.Items(domain, where).Select(x => x.Name).OrderBy(x => x).ToArray();

            Assert.Equal(new[] { "item000", "item010", "item020" }, names("Tag = 'b'"));
            Assert.Equal(new[] { "item001", "item028", "item029" }, names("N in ('001', '029') or (N > '027' and Name != 'name29')"));
            Assert.Equal(new[] { "item003" }, names("N = '003' and Tag is null"));
            Assert.Empty(names("every(Tag) = 'a'"));
            Assert.Equal(27, names("not Tag is not null").Length);

            var ordered = m_fixture.Client.Select(new SelectRequest { SelectExpression = "select itemName() from `" + domain + "` where N >= '025' order by N desc limit 3" });
            Assert.Equal(new[] { "item029", "item028", "item027" }, ordered.Items.Select(x => x.Name).ToArray());
            Assert.All(ordered.Items, x => Assert.Empty(x.Attributes));
            var next = m_fixture.Client.Select(new SelectRequest { SelectExpression = "select itemName() from `" + domain + "` where N >= '025' order by N desc limit 3", NextToken = ordered.NextToken });
            Assert.Equal(new[] { "item026", "item025" }, next.Items.Select(x => x.Name).ToArray());
            Assert.Null(next.NextToken);

            var count = m_fixture.Client.Select(new SelectRequest { SelectExpression = "select count(*) from " + domain + " where Name like '%2%'" });
            Assert.Equal("12", count.Items.Single().Attributes.Single(a => a.Name == "Count").Value);
        }

        [Fact]
        public void Errors_ReachTheCallerWithTheServiceCode()
        {
            var badKey = new StorageAccount(IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.AmazonSimpleDB).CreateAccountInfo(SimpleDBFixture.AccessKey, "wrong", false), StorageAccountType.AmazonSimpleDB);
            var signature = Assert.Throws<AmazonSimpleDBException>(() => m_fixture.Manager.EnumerateTables(badKey));
            Assert.Equal("SignatureDoesNotMatch", signature.ErrorCode);

            var missing = Assert.Throws<AmazonSimpleDBException>(() => new TableContext(m_fixture.Account).InsertEntity("nosuchdomain", new TableEntity("x") { Properties = { new TableEntityProperty { Name = "a", Value = "b" } } }));
            Assert.Equal("NoSuchDomain", missing.ErrorCode);
            Assert.Equal("The specified domain does not exist.", ExceptionHelper.GetExceptionMessage(missing));

            var domain = m_fixture.NewDomain(0);
            var batch = Enumerable.Range(0, 26).Select(i => new TableEntity("i" + i) { Properties = { new TableEntityProperty { Name = "a", Value = "b" } } });
            Assert.Equal("NumberSubmittedItemsExceeded", Assert.Throws<AmazonSimpleDBException>(() => new TableContext(m_fixture.Account).InsertBatch(domain, batch)).ErrorCode);
        }
    }
}
