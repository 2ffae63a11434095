using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Services.TableService;
using Xunit;
using static AzureXplorer.Tests.StorageJobTests;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The table window's SQL Server import (AzureXplorer.Import) against the SQL Server stand-in (stubs/servers/TdsServer),
    /// started here on a free port with a database Sales and the SQL login sa/secret.
    /// </summary>
    public class SqlImportTests : IDisposable
    {
        readonly StorageJobTests explorer = new StorageJobTests();
        readonly Process server;
        readonly string address;

        public SqlImportTests()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            address = "127.0.0.1," + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var script = Path.Combine(explorer.settings, "Sales.sql");
            Directory.CreateDirectory(explorer.settings);
            File.WriteAllText(script, @"CREATE TABLE Customers (CustomerID INT, Country NVARCHAR(40), CompanyName NVARCHAR(80), Rating FLOAT);
INSERT INTO Customers VALUES (1, 'Germany', 'Alfreds', 4.5), (2, 'Mexico', 'Ana', 3.8), (3, 'Mexico', 'Antonio', NULL);
CREATE VIEW MexicanCustomers AS SELECT CustomerID, Country, CompanyName, Rating FROM Customers WHERE Country = 'Mexico';");
            var exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/servers/TdsServer/bin/Debug/TdsServer.exe"));
            server = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" {address.Replace(',', ':')} \"{script}\" --login sa:secret") { UseShellExecute = false, RedirectStandardOutput = true });
            server.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            server.Kill();
            explorer.Dispose();
        }

        static void DropDown(ComboBox comboBox) =>
            typeof(ComboBox).GetMethod("OnDropDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(comboBox, new object[] { EventArgs.Empty });

        static void Next(Form form) => Click(form, "nextButton");

        [Fact]
        public void SqlImportWizard_ImportsASqlServerViewIntoTheTable()
        {
            var table = Unique("t");
            new TableStorage(Dev).CreateTable(table);
            Insert(table, Entity("old", "1", "Name", "gone"));
            var pane = explorer.OpenTable(table);
            int previewRows = -1;

            Command(pane, TableCommands, 0x252, Dialogs(DialogResult.OK, f =>
            {
                if (f.GetType().Name == "ImportPreviewForm")
                {
                    previewRows = Descendants(f).OfType<DataGridView>().Single().Rows.Count;
                    f.Close();
                    return;
                }
                Enter(f, "serverTextBox", address);
                Find<RadioButton>(f, "sqlCredRadioButton").Checked = true;
                Enter(f, "userNameTextBox", "sa");
                Enter(f, "passwordTextBox", "secret");
                var databases = Find<ComboBox>(f, "databaseComboBox");
                DropDown(databases);
                Assert.Equal(new object[] { "Sales" }, databases.Items.Cast<object>().ToArray());
                databases.SelectedIndex = 0;
                Next(f);
                var tables = Find<ComboBox>(f, "tableViewComboBox");
                DropDown(tables);
                tables.SelectedItem = "[dbo].[MexicanCustomers]";
                Next(f);
                Find<ComboBox>(f, "partitionKeyColumnComboBox").SelectedItem = "[Country]";
                Find<ComboBox>(f, "rowKeyColumnComboBox").SelectedItem = "[CustomerID]";
                Click(f, "selectAllButton");
                Next(f);
                Find<CheckBox>(f, "deleteExistingCheckBox").Checked = true;
                Find<CheckBox>(f, "batchingCheckBox").Checked = true;
                Click(f, "previewButton");
                Click(f, "finishButton");
            }));

            Assert.Equal(2, previewRows);
            var rows = Rows(table).OrderBy(e => e.RowKey).ToList();
            Assert.Equal(new[] { "Mexico/2", "Mexico/3" }, rows.Select(e => e.PartitionKey + "/" + e.RowKey));
            Assert.Equal(3.8, rows[0].Properties.Single(p => p.Name == "Rating").Value);
            Assert.Equal(new[] { "CompanyName", "Country", "CustomerID" }, rows[1].Properties.Select(p => p.Name).OrderBy(n => n));
        }
    }
}
