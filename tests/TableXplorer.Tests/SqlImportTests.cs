using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using TalraRo.Stubs.TdsServer;
using Xunit;

namespace TableXplorer.Tests
{
    // The SQL Server stand-in started in-process on a free port, with a database Sales loaded from a script
    // and the SQL login sa/secret.
    public class SqlServerFixture : IDisposable
    {
        public SqlServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Server = "127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Folder = Path.Combine(Path.GetTempPath(), "sqlimport-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            var script = Path.Combine(Folder, "Sales.sql");
            File.WriteAllText(script, @"CREATE TABLE Customers (CustomerID INT, Country NVARCHAR(40), CompanyName NVARCHAR(80), Founded DATETIME, Rating FLOAT, Active BIT);
INSERT INTO Customers VALUES (1, 'Germany', 'Alfreds', '1990-05-01 00:00:00', 4.5, 1), (2, 'Mexico', 'Ana', '1995-11-20 10:30:00', 3.8, 1),
  (3, 'Mexico', 'Antonio', '2001-02-14 00:00:00', NULL, 0), (4, 'UK', 'Around the Horn', '1987-07-07 00:00:00', 4.1, 1);
CREATE VIEW MexicanCustomers AS SELECT CustomerID, CompanyName FROM Customers WHERE Country = 'Mexico';");
            new TdsServer(Server.Replace(',', ':'), new SqliteEngine(new[] { script }), new Dictionary<string, string> { { "sa", "secret" } }).Start();
        }

        public string Server { get; }
        public string Folder { get; }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        private static T Find<T>(Control form, string name) where T : Control => Fixture.AllControls(form).OfType<T>().First(c => c.Name == name);

        private static void DropDown(ComboBox comboBox) =>
            typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comboBox, new object[] { EventArgs.Empty });

        /// <summary>
        /// The wizard's first two pages as a user goes through them: server, SQL login, the database from the server's
        /// list, then a table or view from the database's list (or a query); Next reads the source's columns.
        /// </summary>
        public void ChooseSource(Form form, string tableOrView, string query = null)
        {
            var databases = Connect(form, "secret");
            Assert.Equal(new object[] { "Sales" }, databases.Items.Cast<object>().ToArray());
            databases.SelectedIndex = 0;
            Next(form);
            if (query == null)
            {
                var tables = Find<ComboBox>(form, "tableViewComboBox");
                DropDown(tables);
                Assert.Equal(new object[] { "[dbo].[Customers]", "[dbo].[MexicanCustomers]" }, tables.Items.Cast<object>().ToArray());
                tables.SelectedItem = tableOrView;
            }
            else
            {
                Find<RadioButton>(form, "queryRadioButton").Checked = true;
                Find<TextBox>(form, "queryTextBox").Text = query;
            }
            Next(form);
        }

        /// <summary>Server and SQL login sa with the password, then the database list is dropped down.</summary>
        public ComboBox Connect(Form form, string password)
        {
            Find<TextBox>(form, "serverTextBox").Text = Server;
            Find<RadioButton>(form, "sqlCredRadioButton").Checked = true;
            Find<TextBox>(form, "userNameTextBox").Text = "sa";
            Find<TextBox>(form, "passwordTextBox").Text = password;
            var databases = Find<ComboBox>(form, "databaseComboBox");
            DropDown(databases);
            return databases;
        }

        /// <summary>Checks the named columns in the properties list of the keys page.</summary>
        public void CheckProperties(Form form, params string[] columns)
        {
            var list = Find<CheckedListBox>(form, "propertiesListBox");
            foreach (var column in columns)
            {
                list.SetItemChecked(list.Items.IndexOf(column), true);
            }
        }

        public void Next(Form form) => Find<Button>(form, "nextButton").PerformClick();

        public void Select(Form form, string comboBox, string item) => Find<ComboBox>(form, comboBox).SelectedItem = item;

        /// <summary>On the overview page: delete existing data, one or more threads, Finish.</summary>
        public void Finish(Form form, bool deleteExisting, bool multipleThreads)
        {
            Find<CheckBox>(form, "deleteExistingCheckBox").Checked = deleteExisting;
            Find<CheckBox>(form, "useMultipleThreadsCheckBox").Checked = multipleThreads;
            Find<Button>(form, "finishButton").PerformClick();
        }

        /// <summary>Clicks the preview button and gives the number of rows the preview shows.</summary>
        public int Preview<T>(Form form) where T : Form
        {
            int rows = -1;
            Fixture.OnDialog<T>(preview =>
            {
                rows = Fixture.AllControls(preview).OfType<DataGridView>().Single().Rows.Count;
                preview.Close();
            });
            Find<Button>(form, "previewButton").PerformClick();
            return rows;
        }
    }

    public class SqlImportTests : IClassFixture<SqlServerFixture>, IClassFixture<AzureFixture>, IClassFixture<SimpleDBFixture>
    {
        private readonly SqlServerFixture m_sql;
        private readonly AzureFixture m_azure;
        private readonly SimpleDBFixture m_simpleDB;

        public SqlImportTests(SqlServerFixture sql, AzureFixture azure, SimpleDBFixture simpleDB)
        {
            m_sql = sql;
            m_azure = azure;
            m_simpleDB = simpleDB;
        }

        [Fact]
        public void TheWizardImportsASqlServerTableIntoAnAzureTable()
        {
            var table = m_azure.NewTable(2);
            var texts = new List<string>();
            int previewRows = 0;
            Fixture.Answer("OK", texts);
            Fixture.OnDialog<TalraRo.TableXplorer.Azure.UI.SqlImportWizardForm>(form =>
            {
                m_sql.ChooseSource(form, "[dbo].[Customers]");
                m_sql.Select(form, "partitionKeyColumnComboBox", "[Country]");
                m_sql.Select(form, "rowKeyColumnComboBox", "[CustomerID]");
                m_sql.CheckProperties(form, "[CompanyName]", "[Founded]", "[Rating]", "[Active]");
                m_sql.Next(form);
                previewRows = m_sql.Preview<TalraRo.TableXplorer.Azure.UI.PreviewForm>(form);
                m_sql.Finish(form, true, true);
            });
            TalraRo.TableXplorer.Azure.SqlImportManager.PerformImport(m_simpleDB.Owner, m_azure.Account, table);

            Assert.Equal(4, previewRows);
            Assert.Contains(texts, t => t.Contains("4"));
            var rows = m_azure.Rows(table);
            Assert.Equal(new[] { "Germany/1", "Mexico/2", "Mexico/3", "UK/4" }, rows.Select(r => r.PartitionKey + "/" + r.RowKey));
            Assert.Equal(new DateTime(1995, 11, 20, 10, 30, 0), rows[1].Properties["Founded"].DateTime);
            Assert.Equal(3.8, rows[1].Properties["Rating"].DoubleValue);
            Assert.False(rows[2].Properties.ContainsKey("Rating"));
            Assert.False(rows[2].Properties["Active"].BooleanValue);
        }

        [Fact]
        public void AFailedLoginShowsTheServersMessageAndKeepsTheWizardOnItsFirstPage()
        {
            var texts = new List<string>();
            int databases = -1;
            bool nextEnabled = true;
            Fixture.Answer("OK", texts);
            Fixture.OnDialog<TalraRo.TableXplorer.Azure.UI.SqlImportWizardForm>(form =>
            {
                databases = m_sql.Connect(form, "wrong").Items.Count;
                nextEnabled = Fixture.AllControls(form).OfType<Button>().First(b => b.Name == "nextButton").Enabled;
                form.Close();
            });
            TalraRo.TableXplorer.Azure.SqlImportManager.PerformImport(m_simpleDB.Owner, m_azure.Account, "anytable");

            Assert.Contains(texts, t => t.StartsWith("Login failed for user 'sa'."));
            Assert.Equal(0, databases);
            Assert.False(nextEnabled);
        }

        [Fact]
        public void TheWizardImportsASqlServerQueryIntoASimpleDBDomain()
        {
            var domain = m_simpleDB.NewDomain(2);
            var texts = new List<string>();
            Fixture.Answer("OK", texts);
            Fixture.OnDialog<TalraRo.TableXplorer.SimpleDB.UI.SqlImportWizardForm>(form =>
            {
                m_sql.ChooseSource(form, null, "SELECT TOP 2 CustomerID, CompanyName, Founded FROM dbo.Customers WHERE Country = 'Mexico' ORDER BY CustomerID");
                m_sql.Select(form, "itemNameColumnComboBox", "[CustomerID]");
                m_sql.CheckProperties(form, "[CompanyName]", "[Founded]");
                m_sql.Next(form);
                m_sql.Finish(form, true, false);
            });
            TalraRo.TableXplorer.SimpleDB.SqlImportManager.PerformImport(m_simpleDB.Owner, m_simpleDB.Account, domain);

            var items = m_simpleDB.Items(domain).OrderBy(i => i.Name).ToList();
            Assert.Equal(new[] { "2", "3" }, items.Select(i => i.Name));
            Assert.Equal("Antonio", items[1].Attributes.Single(a => a.Name == "CompanyName").Value);
            Assert.Equal("1995-11-20T10:30:00", items[0].Attributes.Single(a => a.Name == "Founded").Value);
        }
    }
}
