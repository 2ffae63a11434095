using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Table;
using TalraRo.TableXplorer.Azure;
using TalraRo.TableXplorer.Azure.Commands;
using TalraRo.TableXplorer.Azure.Gen;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Query;
using TalraRo.TableXplorer.Azure.UI;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using TalraRo.TableXplorer.Infrastructure;
using Xunit;
using TableEntity = TalraRo.TableXplorer.Azure.Infrastructure.TableEntity;

namespace TableXplorer.Tests
{
    // The Azure tables provider (TableXplorer.Azure) as the program joins it (the resolver's registrations), against azurite's
    // table service on 127.0.0.1:10002 (the SDK's development account).
    public class AzureFixture : IDisposable
    {
        public AzureFixture()
        {
            IoC.InitializeWith(new DryIocDependencyResolver());

            var info = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzureDevStorage).CreateAccountInfo("devstoreaccount1", null, false);
            Account = new StorageAccount(info, StorageAccountType.WindowsAzureDevStorage);
            Client = CloudStorageAccount.DevelopmentStorageAccount.CreateCloudTableClient();
            Folder = Path.Combine(Path.GetTempPath(), "azuretables-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
        }

        public StorageAccount Account { get; }
        public CloudTableClient Client { get; }
        public string Folder { get; }
        private readonly List<string> m_tables = new List<string>();

        /// <summary>A new table with rows PK=p{i%2}, RowKey=r{i:000}, N=i, Name=name{i}.</summary>
        public string NewTable(int rows)
        {
            var name = "t" + Guid.NewGuid().ToString("N").Substring(0, 12);
            var table = Client.GetTableReference(name);
            table.Create();
            m_tables.Add(name);
            foreach (var group in Enumerable.Range(0, rows).GroupBy(i => i % 2))
            {
                var batch = new TableBatchOperation();
                foreach (var i in group)
                {
                    var entity = new DynamicTableEntity("p" + (i % 2), "r" + i.ToString("000"));
                    entity.Properties["N"] = new EntityProperty(i);
                    entity.Properties["Name"] = new EntityProperty("name" + i);
                    batch.Insert(entity);
                }
                table.ExecuteBatch(batch);
            }
            return name;
        }

        public List<DynamicTableEntity> Rows(string table) =>
            Client.GetTableReference(table).ExecuteQuery(new TableQuery()).OrderBy(e => e.PartitionKey).ThenBy(e => e.RowKey).ToList();

        public void Dispose()
        {
            foreach (var name in m_tables)
            {
                try { Client.GetTableReference(name).DeleteIfExists(); } catch (StorageException) { }
            }
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }

    public class AzureTablesTests : IClassFixture<AzureFixture>
    {
        private readonly AzureFixture m_fixture;
        private static readonly Action<int, string> NoProgress = (percent, text) => { };

        public AzureTablesTests(AzureFixture fixture)
        {
            m_fixture = fixture;
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            }
        }

        private IStorageTableManager Tables => IoC.Resolve<IStorageTableManager>(StorageAccountType.WindowsAzureDevStorage);

        [Fact]
        public void TheResolverPicksTheProviderOfEachAccountType()
        {
            Assert.IsType<StorageTableManager>(IoC.Resolve<IStorageTableManager>(StorageAccountType.WindowsAzure));
            Assert.IsType<DevStorageTableManager>(Tables);
            Assert.IsType<DevStorageAccountManager>(IoC.Resolve<IStorageAccountManager>(StorageAccountType.WindowsAzureDevStorage));
            Assert.IsType<StorageAccountInfoFactory>(IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzure));
        }

        [Fact]
        public void TheDevelopmentStorageAccountDialogGivesADevelopmentAccount()
        {
            Fixture.OnDialog<DevStorageAccountDetailsForm>(form => form.AcceptButton.PerformClick());
            var account = IoC.Resolve<IStorageAccountManager>(StorageAccountType.WindowsAzureDevStorage).ShowProperties(null, null);
            Assert.Equal(StorageAccountType.WindowsAzureDevStorage, account.Type);
            Assert.Equal("devstoreaccount1", account.AccountInfo.AccountName);
        }

        [Fact]
        public void TheAzureAccountDialogGivesAnAzureAccountWithItsEndpoint()
        {
            Fixture.OnDialog<AccountDetailsForm>(form =>
            {
                var controls = Fixture.AllControls(form).ToList();
                controls.OfType<TextBox>().Single(c => c.Name == "accNameTextBox").Text = "myaccount";
                controls.OfType<TextBox>().Single(c => c.Name == "accKeyTextBox").Text = Convert.ToBase64String(new byte[64]);
                controls.OfType<ComboBox>().Single(c => c.Name == "endpointComboBox").SelectedIndex = 1;
                form.AcceptButton.PerformClick();
            });
            var account = IoC.Resolve<IStorageAccountManager>(StorageAccountType.WindowsAzure).ShowProperties(null, null);
            Assert.Equal(StorageAccountType.WindowsAzure, account.Type);
            Assert.Equal("myaccount", account.AccountInfo.AccountName);
            Assert.Equal("core.chinacloudapi.cn", account.AccountInfo.AdditionalInfo);
        }

        [Fact]
        public void ListingTablesFindsTheAccountsTables()
        {
            var table = m_fixture.NewTable(1);
            Assert.Contains(table, Tables.EnumerateTables(m_fixture.Account));
        }

        [Fact]
        public void OpeningATableQueriesItAndFetchesMorePages()
        {
            var table = m_fixture.NewTable(12);
            var form = (TableUIForm)Tables.GetUI(m_fixture.Account, table, null);
            try
            {
                form.Show();
                var manager = IoC.GetInstance<TableManager>(form);
                form.UIControl.QueryManager.Query = "select top 5 * from " + table + " where N >= 2";
                form.UIControl.QueryManager.ExecuteQuery();
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count > 0);
                Assert.Equal(5, manager.Entities.Count);
                Assert.All(manager.Entities, e => Assert.True((int)e.GetProperty("N").Value >= 2));
                Assert.NotNull(manager.NextPartitionKey);

                manager.QueryData(FetchActionType.FetchAll);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 10);
                Assert.Null(manager.NextPartitionKey);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void EntitiesAreAddedEditedAndDeletedThroughTheEntityDialog()
        {
            var table = m_fixture.NewTable(0);
            var controller = new EditEntityController(m_fixture.Account, table, null);
            var entity = new TableEntity("pk", "rk");
            entity.AddProperty(new TableEntityProperty("Count") { Type = EntityPropertyType.Int64, Value = 42L });
            Exception error = null;
            bool done = false;
            controller.Save(entity, true, false, e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            Assert.Equal(42L, m_fixture.Rows(table).Single().Properties["Count"].Int64Value);

            var changed = new TableEntity("pk", "rk") { ETag = controller.Model.Entity.ETag };
            changed.AddProperty(new TableEntityProperty("Count") { Type = EntityPropertyType.Int64, Value = 43L });
            done = false;
            controller.Save(changed, false, false, e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            Assert.Equal(43L, m_fixture.Rows(table).Single().Properties["Count"].Int64Value);

            controller.Delete("pk", "rk");
            Fixture.PumpUntil(() => m_fixture.Rows(table).Count == 0);
        }

        [Fact]
        public void AnEntitySavedUnchangedKeepsItsTypes()
        {
            var table = m_fixture.NewTable(0);
            var typed = new DynamicTableEntity("p", "r");
            typed.Properties["Age"] = new EntityProperty(41);
            typed.Properties["Score"] = new EntityProperty(7.25);
            typed.Properties["Active"] = new EntityProperty(true);
            m_fixture.Client.GetTableReference(table).Execute(TableOperation.Insert(typed));
            var entity = new TableContext(m_fixture.Account).GetEntity(table, "p", "r");
            Exception error = null;
            bool done = false;
            new EditEntityController(m_fixture.Account, table, entity).Save(entity, false, true, e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            var saved = m_fixture.Rows(table).Single().Properties;
            Assert.Equal(new[] { EdmType.Int32, EdmType.Double, EdmType.Boolean }, new[] { "Age", "Score", "Active" }.Select(n => saved[n].PropertyType).ToArray());
        }

        [Fact]
        public void ABinaryValueThatIsNoBase64IsKeptAsItsText()
        {
            Assert.Equal(System.Text.Encoding.UTF8.GetBytes("base64:no base64!"), TalraRo.TableXplorer.Azure.Helpers.EntityPropertyHelper.GetConvertedValue(EntityPropertyType.Binary, "base64:no base64!"));
        }

        [Fact]
        public void PropertiesAddedInTheEntityDialogScrollIntoThePanel()
        {
            using (var form = new EditEntityForm(m_fixture.Account, "t", null))
            {
                form.Show();
                var panel = (FlowLayoutPanel)form.Controls.Find("flowLayoutPanel", true).Single();
                for (var i = 0; i < 9; i++)
                {
                    ((Button)form.Controls.Find("addPropertyButton", true).Single()).PerformClick();
                    Application.DoEvents();
                }
                // A row removed while the panel is scrolled lays the panel out again.
                ((Button)panel.Controls[7].Controls.Find("removeButton", true).Single()).PerformClick();
                Fixture.AssertEachControlScrollsIntoView(panel);
            }
        }

        [Fact]
        public void DeletingTheSelectedRowsOfATableFormDeletesThemInBatches()
        {
            var table = m_fixture.NewTable(6);
            var form = (TableUIForm)Tables.GetUI(m_fixture.Account, table, 1000);
            try
            {
                form.Show();
                var manager = IoC.GetInstance<TableManager>(form);
                Fixture.PumpUntil(() => !manager.IsLoading && manager.Entities.Count == 6);
                Fixture.AllControls(form).OfType<DataGridView>().Single().SelectAll();
                Fixture.Answer("Yes");
                new RibbonTableStorageDeleteEntitiesCommand().Execute(new TableStorageCommandState(manager.SelectedEntities) { Context = form });
                Fixture.PumpUntil(() => manager.Entities.Count == 0 && m_fixture.Rows(table).Count == 0);
            }
            finally
            {
                form.Close();
            }
        }

        [Fact]
        public void ExportToXmlThenImportKeepsTypedEntities()
        {
            var source = m_fixture.NewTable(6);
            var target = m_fixture.NewTable(0);
            var path = Path.Combine(m_fixture.Folder, "export.xml");
            var export = new ExportController(m_fixture.Account, source);
            Assert.Equal(3L, export.PerformExport(m_fixture.Account, export.Model.ServiceBaseUri, SelectQuery.Parse("PartitionKey eq 'p0'"), path, true, null, CancellationToken.None, NoProgress));

            var import = new ImportController(m_fixture.Account, target);
            Assert.Equal(3L, import.ReadAndImportData(m_fixture.Account, target, path, true, null, false, true, CancellationToken.None, NoProgress, line => Assert.Null(line)));
            var rows = m_fixture.Rows(target);
            Assert.Equal(new[] { "r000", "r002", "r004" }, rows.Select(r => r.RowKey));
            Assert.Equal(2, rows[1].Properties["N"].Int32Value);
            // Typed entries keep their types.
            var entry = ImportController.ReadEntity("<entry xmlns='http://www.w3.org/2005/Atom' xmlns:d='http://schemas.microsoft.com/ado/2007/08/dataservices' xmlns:m='http://schemas.microsoft.com/ado/2007/08/dataservices/metadata'>" +
                "<content><m:properties><d:PartitionKey>a</d:PartitionKey><d:RowKey>b</d:RowKey><d:L m:type='Edm.Int64'>5</d:L><d:E m:null='true' /></m:properties></content></entry>");
            Assert.Equal(5L, entry.GetProperty("L").Value);
            Assert.False(entry.HasProperty("E"));
        }

        [Fact]
        public void ExportToCsvThenImportReplacesTheExistingRows()
        {
            var source = m_fixture.NewTable(3);
            var target = m_fixture.NewTable(4);
            var path = Path.Combine(m_fixture.Folder, "export.csv");
            var export = new ExportController(m_fixture.Account, source);
            export.PerformExport(m_fixture.Account, null, SelectQuery.Parse("select * from " + source), path, false, ";", CancellationToken.None, NoProgress);
            Assert.Equal("PartitionKey;RowKey;Timestamp;N;Name", File.ReadLines(path).First());

            var import = new ImportController(m_fixture.Account, target);
            Assert.Equal(3, import.ReadPreviewData(path, false, ";").Count);
            import.ReadAndImportData(m_fixture.Account, target, path, false, ";", true, false, CancellationToken.None, NoProgress, line => Assert.Null(line));
            var rows = m_fixture.Rows(target);
            Assert.Equal(3, rows.Count);
            Assert.Equal("name1", rows.Single(r => r.RowKey == "r001").Properties["Name"].StringValue);
        }

        [Fact]
        public void BackupWritesOneFilePerTable()
        {
            var table = m_fixture.NewTable(2);
            var folder = Path.Combine(m_fixture.Folder, "backup");
            Directory.CreateDirectory(folder);
            var backup = new BackupController(m_fixture.Account);
            using (var owner = new Form())
            {
                Assert.NotEqual(IntPtr.Zero, owner.Handle);
                var result = backup.PerformBackup(owner, m_fixture.Account, backup.Model.ServiceBaseUri, null, folder, false, ",", CancellationToken.None, NoProgress);
                Assert.True(result.Item1 >= 1);
            }
            Assert.Equal(3, File.ReadAllLines(Path.Combine(folder, table + ".csv")).Length);
        }

        [Fact]
        public void GeneratedDataFillsTheTable()
        {
            var table = m_fixture.NewTable(0);
            var gen = new GenController(m_fixture.Account, table);
            gen.Model.Properties[3 - 1].Parameters.As<FormattedInt32GeneratorParameters>().IsSequential = true;
            int index = gen.AddProperty();
            string error;
            Assert.True(gen.ValidateModel(out error), error);
            var written = gen.GenerateData(m_fixture.Account, table, 25, gen.Model.Properties.Skip(1).ToList(), false, true, CancellationToken.None, line => Assert.Null(line), NoProgress);
            Assert.Equal(25, written);
            var rows = m_fixture.Rows(table);
            Assert.Equal(25, rows.Count);
            Assert.True(rows.All(r => r.Properties.ContainsKey(gen.Model.Properties[index].Name)));
        }

        [Fact]
        public void GeneratedDoublesFollowTheSequenceTheirDesignerSets()
        {
            var table = m_fixture.NewTable(0);
            var gen = new GenController(m_fixture.Account, table);
            var value = gen.Model.Properties[gen.AddProperty()];
            value.Parameters = new DoubleGeneratorParameters();
            value.Type = EntityPropertyType.Double;
            Fixture.SetDoubleDesigner(gen.CreateDesigner(value.Parameters), true, 3, 10, 1000);
            gen.GenerateData(m_fixture.Account, table, 5, gen.Model.Properties.Skip(1).ToList(), false, true, CancellationToken.None, line => Assert.Null(line), NoProgress);
            Assert.Equal(new[] { 10.0, 13, 16, 19, 22 }, m_fixture.Rows(table).Select(r => r.Properties[value.Name].DoubleValue.Value).OrderBy(v => v));
        }

        [Fact]
        public void SequentialDatesBetweenEqualBoundsRepeatTheBound()
        {
            var day = new DateTime(2020, 1, 2, 0, 0, 0, DateTimeKind.Utc);
            var gen = new DateTimeGenerator();
            gen.Initialize(new DateTimeGeneratorParameters { Low = day, High = day, IsSequential = true });
            var next = System.Threading.Tasks.Task.Run(() => { gen.Next(); return gen.Next(); });
            Assert.True(next.Wait(10000));
            Assert.Equal(day, next.Result);
        }

        [Fact]
        public void RandomInt64sSpanTheirMinToTheirMax()
        {
            var gen = new Int64Generator();
            gen.Initialize(new Int64GeneratorParameters { Low = -1, High = 1 });
            var values = Enumerable.Range(0, 300).Select(i => (long)gen.Next()).ToList();
            Assert.Equal(new long[] { -1, 0, 1 }, values.Distinct().OrderBy(v => v));
        }

        [Fact]
        public void ASeededGeneratorRepeatsItsValuesAfterAReset()
        {
            var gen = new Int64Generator();
            gen.Initialize(new Int64GeneratorParameters { Low = 0, High = 1000000, Seed = 7 });
            var first = Enumerable.Range(0, 20).Select(i => gen.Next()).ToList();
            gen.Reset();
            Assert.Equal(first, Enumerable.Range(0, 20).Select(i => gen.Next()));
        }

        [Fact]
        public void TruncateOfATableThatIsGoneEnds()
        {
            var table = "gone" + Guid.NewGuid().ToString("N");
            var truncate = new TruncateController(m_fixture.Account, table);
            var run = System.Threading.Tasks.Task.Run(() => truncate.TruncateData(m_fixture.Account, table, null, CancellationToken.None, NoProgress));
            Assert.True(run.Wait(30000));
            Assert.Equal(0, run.Result);
        }

        [Fact]
        public void TruncateDeletesTheRowsTheQueryMatches()
        {
            var table = m_fixture.NewTable(10);
            var truncate = new TruncateController(m_fixture.Account, table);
            Assert.Equal(5, truncate.TruncateData(m_fixture.Account, table, "PartitionKey eq 'p1'", CancellationToken.None, NoProgress));
            Assert.All(m_fixture.Rows(table), r => Assert.Equal("p0", r.PartitionKey));
        }

        [Fact]
        public void TablePropertiesSaveAndLoadTheStoredAccessPolicies()
        {
            var table = m_fixture.NewTable(0);
            var controller = new TablePropertiesController(m_fixture.Account, table);
            controller.Model.SetPolicies(new List<SharedAccessPolicy>());
            controller.Model.Policies = new List<SharedAccessPolicy> { new SharedAccessPolicy("reader") { StartTime = DateTime.UtcNow, ExpiryTime = DateTime.UtcNow.AddDays(1), Permissions = SharedAccessPermissions.Query | SharedAccessPermissions.Add } };
            Exception error = null;
            bool done = false;
            controller.SaveModel(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);

            var reload = new TablePropertiesController(m_fixture.Account, table);
            done = false;
            reload.LoadAcl(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            var policy = reload.Model.Policies.Single();
            Assert.Equal("reader", policy.Id);
            Assert.Equal(SharedAccessPermissions.Query | SharedAccessPermissions.Add, policy.Permissions);
        }

        [Fact]
        public void AccountLoggingAndMetricsAreSavedAndRead()
        {
            var controller = new MetricsController(m_fixture.Account);
            controller.Model.LogWriteRequests = true;
            controller.Model.LogRetentionEnabled = true;
            controller.Model.LogRetentionDays = 3;
            controller.Model.HourMetricsEnabled = true;
            Exception error = null;
            bool done = false;
            controller.SetProperties(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);

            var reload = new MetricsController(m_fixture.Account);
            done = false;
            reload.GetProperties(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            Assert.True(reload.Model.LogWriteRequests);
            Assert.Equal(3, reload.Model.LogRetentionDays);
        }

        [Fact]
        public void TheTableEndpointSettingTakesACloudAccountsMetricsToAzurite()
        {
            // App.config's AzureTableEndpoint sends the key account devstoreaccount2 (azurite's second
            // account, its key as stubs/start-services.sh gives it) to azurite.
            const string key = "Eby8djF68fZOymErkQaUDKoiSdiMVHT9EHtVF86pTJU9HHzoVc5UWYiRs5R4dw/L4HSREFDoq/CQRLkqfkJDOg==";
            var info = IoC.Resolve<IStorageAccountInfoFactory>(StorageAccountType.WindowsAzure).CreateAccountInfo("devstoreaccount2", key, false);
            var controller = new MetricsController(new StorageAccount(info, StorageAccountType.WindowsAzure));
            Exception error = null;
            bool done = false;
            controller.GetProperties(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            var days = controller.Model.LogRetentionDays % 9 + 1;
            controller.Model.LogRetentionEnabled = true;
            controller.Model.LogRetentionDays = days;
            done = false;
            controller.SetProperties(e => { error = e; done = true; });
            Fixture.PumpUntil(() => done);
            Assert.Null(error);
            var stored = new CloudTableClient(new Uri("http://127.0.0.1:10002/devstoreaccount2"), new Microsoft.WindowsAzure.Storage.Auth.StorageCredentials("devstoreaccount2", key)).GetServiceProperties();
            Assert.Equal(days, stored.Logging.RetentionDays);
        }

        [Fact]
        public void ATableSignatureGrantsTheChosenRightsOnTheTable()
        {
            var table = m_fixture.NewTable(2);
            var controller = new TableSharedAccessSignatureController(m_fixture.Account, table, null, null, null, null);
            controller.Model.ExpiryTime = DateTime.Now.AddHours(1);
            controller.Model.ReadAccess = true;
            var signed = new CloudTable(new Uri(controller.CreateSignature()));
            Assert.Equal(2, signed.ExecuteQuery(new TableQuery()).Count());
            var denied = Assert.Throws<StorageException>(() => signed.Execute(TableOperation.Insert(new DynamicTableEntity("x", "y"))));
            Assert.Equal(403, denied.RequestInformation.HttpStatusCode);
        }

        [Theory]
        [InlineData("select top 5 Name, [N] from T where N >= 2 and Name <> 'a''b'", "T", 5, "Name,N", "N ge 2 and Name ne 'a''b'")]
        [InlineData("select * from $T where (D = datetime'2020-01-02')", "$T", null, null, "D eq datetime'2020-01-02T00:00:00Z'")]
        [InlineData("$top=3&$select=A%2CB&$filter=A eq 1", null, 3, "A,B", "A eq 1")]
        [InlineData("RowKey gt 'x'", null, null, null, "RowKey gt 'x'")]
        [InlineData("select * from t where PartitionKey eq 't66p1'", "t", null, null, "PartitionKey eq 't66p1'")]
        [InlineData("select * from T where (A = 1) or (B = 2)", "T", null, null, "(A eq 1) or (B eq 2)")]
        public void QueriesParseToTableTopColumnsAndFilter(string text, string table, int? top, string columns, string where)
        {
            var query = SelectQuery.Parse(text);
            Assert.Equal(table, query.Table);
            Assert.Equal(top, query.TopRows);
            Assert.Equal(columns, query.Columns == null ? null : string.Join(",", query.Columns));
            Assert.Equal(where, query.Where);
        }

        [Theory]
        [InlineData("select top x * from T")]
        [InlineData("select * T")]
        [InlineData("select * from T order by N")]
        public void MalformedSelectQueriesReportTheOffendingToken(string text)
        {
            var error = Assert.Throws<ParseException>(() => SelectQuery.Parse(text));
            Assert.True(error.LinePosition > 0 && error.TokenLength > 0);
        }
    }
}
