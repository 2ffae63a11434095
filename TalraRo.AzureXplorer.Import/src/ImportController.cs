/*
 * Imports rows from a SQL Server source into a storage table. The wizard form fills Model, calling
 * GetDatabases, GetTables and GetColumns to list its choices, and after the wizard returns OK,
 * PerformImport runs ReadAndImportData on a background worker behind a modal progress form.
 * ReadAndImportData can first empty the target table, then reads the query's rows and turns each
 * into a TableEntity with typed properties. Each entity is saved on its own, or collected and
 * passed to InsertBatch, which saves one batch per partition key. PerformPreview instead reads up
 * to PreviewCount rows as strings and shows them in a separate preview dialog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Common.UI;
using TalraRo.AzureXplorer.Import.Properties;
using TalraRo.AzureXplorer.Services.TableService;
using VSXtra.Shell;

namespace TalraRo.AzureXplorer.Import
{
    internal class ImportController
    {
        /// <summary>
        /// Also the page size DeleteExistingData asks GetEntities for, and the list size at which
        /// ReadAndImportData hands rows to InsertBatch.
        /// </summary>
        private const int BatchSize = 100;    // maximum allowable EntityGroupTransaction size
        /// <summary>
        /// ReadPreviewData stops once its list holds this many rows, and its progress percentage is
        /// scaled against this value.
        /// </summary>
        private const int PreviewCount = 100; // maximum number of rows to display in the preview window
        
        /// <summary>
        /// Holds the wizard's choices; the import and preview read source type, query, key columns,
        /// selected properties and option flags from it.
        /// </summary>
        public ImportModel Model { get; private set; }

        public ImportController(IStorageAccount account, string table)
        {
            Model = new ImportModel(account, table);
        }

        /// <summary>
        /// The import only starts when the wizard returns OK, and it runs after the wizard form has
        /// been disposed.
        /// </summary>
        public void ShowDialog()
        {
            bool result = false;
            using (var form = new ImportWizardForm(this))
            {
                // The shell's modeless windows stay disabled while the wizard is open; the finally
                // block turns them back on even if ShowDialog throws.
                VsUIShell.EnableModeless(false);
                try
                {
                    DialogResult dlgResult = form.ShowDialog();

                    result = (dlgResult == DialogResult.OK);
                }
                finally
                {
                    VsUIShell.EnableModeless(true);
                }
            }

            if (result)
            {
                PerformImport();
            }
        }

        /// <summary>
        /// Returns the source's column names in brackets, e.g. a column Id becomes [Id]. SchemaOnly
        /// execution reads only the result metadata, not the rows. Only the Query and TableView
        /// source types set a command text.
        /// </summary>
        public string[] GetColumns()
        {
            // Each lookup opens its own connection built from the model's settings at call time,
            // so the lists follow whatever the wizard currently holds.
            using (var connection = new SqlConnection(Model.GetConnectionProperties(false).ToString()))
            {
                connection.Open();
                try
                {
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = connection;
                        switch (Model.Type)
                        {
                            case ImportSourceType.Query:
                                cmd.CommandText = Model.Query;
                                break;
                            case ImportSourceType.TableView:
                                // Model.Query is used here as a table or view name, so
                                // [dbo].[Orders] gives SELECT * FROM [dbo].[Orders].
                                cmd.CommandText = string.Format("SELECT * FROM {0}", Model.Query);
                                break;
                        }

                        var list = new List<string>();
                        using (var reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly))
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // The import and the preview pass chosen names through
                                // Utils.TrimParens before looking up reader columns.
                                list.Add(string.Format("[{0}]", reader.GetName(i)));
                            }
                        }
                        return list.ToArray();
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Lists tables and views as [schema].[name], sorted by schema and then name; UNION also
        /// drops duplicate schema and name pairs.
        /// </summary>
        public string[] GetTables()
        {
            using (var connection = new SqlConnection(Model.GetConnectionProperties(false).ToString()))
            {
                connection.Open();
                try
                {
                    var list = new List<string>();
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = connection;
                        cmd.CommandText = @"SELECT * FROM (SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.TABLES 
                        UNION SELECT TABLE_SCHEMA, TABLE_NAME FROM INFORMATION_SCHEMA.VIEWS) AS X ORDER BY 1, 2";
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(string.Format("[{0}].[{1}]", reader["TABLE_SCHEMA"], reader["TABLE_NAME"]));
                            }
                        }
                    }
                    return list.ToArray();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Lists database names except master. This is the only method here that calls
        /// GetConnectionProperties with true.
        /// </summary>
        public string[] GetDatabases()
        {
            using (var connection = new SqlConnection(Model.GetConnectionProperties(true).ToString()))
            {
                connection.Open();
                try
                {
                    var list = new List<string>();
                    using (var cmd = new SqlCommand("SELECT * FROM sysdatabases WHERE name <> 'master'", connection))                    
                    {
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                list.Add(reader["name"].ToString());
                            }
                        }
                    }
                    return list.ToArray();
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Runs ReadAndImportData on the progress form's worker and reports the outcome. Cancel
        /// shows nothing, Abort shows the error message, and OK shows modal.Result, which the
        /// callback fills with the row count.
        /// </summary>
        private void PerformImport()
        {
            VsUIShell.SetWaitCursor();
            using (var modal = new HourGlassForm())
            {
                // The progress form title is the account name and table joined by a colon, e.g.
                // myaccount:Orders.
                modal.Text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Model.Account.AccountName, Model.Table);
                modal.WorkCallback = (worker, e) =>
                {
                    bool cancel;
                    // A cancelled run returns -1 and sets cancel, which becomes e.Cancel, so the
                    // worker ends as cancelled instead of with a result.
                    e.Result = ReadAndImportData(worker, out cancel);
                    if (cancel) { e.Cancel = true; }
                };

                var modalResult = modal.RunModal(true);              
                switch (modalResult)
                {
                    case DialogResult.Cancel: 
                        break;
                    case DialogResult.Abort: 
                        VsMessageBox.Show(string.Format(Resources.Aborted, modal.Error.Message), null, 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case DialogResult.OK: 
                        VsMessageBox.Show(string.Format(Resources.Success, modal.Result), null,
                            MessageBoxButtons.OK, MessageBoxIcon.Information);
                        break;
                }
            }
        }

        /// <summary>
        /// A new context is made for each partition group and for each entity saved on its own, so
        /// every save covers only the entities added to that context.
        /// </summary>
        private TableStorageDataServiceContext CreateServiceContext()
        {
            return new TableStorageDataServiceContext(Model.Account);
        }

        /// <summary>
        /// Saves up to BatchSize entities as one batch per distinct partition key, since an entity
        /// group transaction may span only one partition. For example, 100 entities with 60 keyed A
        /// and 40 keyed B give two batch saves.
        /// </summary>
        private void InsertBatch(List<TableEntity> list, bool ignoreErrors)
        {
            // Keys are grouped with the current culture's comparer, not by ordinal equality.
            var lookup = list.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
            foreach (var i in lookup)
            {
                var context = CreateServiceContext();
                foreach (var e in i)
                {
                    try
                    {
                        context.CreateEntity(Model.Table, e);
                    }
                    catch (InvalidOperationException iox)
                    {
                        // When errors are ignored, an entity that CreateEntity rejects is left out
                        // of the batch; otherwise the error is rethrown, wrapped under the invalid
                        // key message.
                        if (!ignoreErrors) { throw new InvalidOperationException(Resources.InvalidPrimaryKey, iox); }
                    }
                }

                try
                {
                    context.SaveBatchChangesWithRetries();
                }
                catch (Exception x)
                {
                    // Exceptions that Utils.IsExceptionCritical flags always propagate. Otherwise,
                    // when errors are ignored, the group is retried one entity per context, so one
                    // bad row does not drop the other rows of its partition, and each single
                    // failure is swallowed.
                    if (Utils.IsExceptionCritical(x) || !ignoreErrors) { throw; }

                    foreach (var e in i)
                    {
                        context = CreateServiceContext();
                        try
                        {
                            context.CreateEntity(Model.Table, e);
                            context.SaveChangesWithRetries();
                        }
                        catch (Exception) { /* ignore */ }
                    }
                }
            }
        }

        /// <summary>
        /// Deletes the table's entities one page of BatchSize at a time. pk and rk start null, so
        /// the first page is read from the table's start; they are passed by ref for GetEntities to
        /// advance, and the loop ends once both are null. Returns false when the callback reports
        /// cancellation, which is checked before each page is fetched.
        /// </summary>
        private bool DeleteExistingData(Func<bool> callback)
        {
            string pk = null, rk = null;
            do 
            {
                if (!callback()) { return false; }

                var entities = CreateServiceContext().GetEntities<TableEntity>(Model.Table, BatchSize, ref pk, ref rk);
                var lookup = entities.ToLookup(it => it.PartitionKey, it => it, StringComparer.CurrentCulture);
                foreach (var i in lookup)
                {
                    var context = CreateServiceContext();
                    try
                    {
                        foreach (var e in i)
                        {
                            context.DeleteEntity(Model.Table, e);
                        }
                        // Deletes within one partition go out as a single batch. After a
                        // non-critical failure, the same context is saved again without batching,
                        // and a non-critical error on that second try is ignored.
                        context.SaveBatchChangesWithRetries();
                    }
                    catch (Exception x)
                    {
                        if (Utils.IsExceptionCritical(x)) { throw; }
                        try
                        {
                            context.SaveChangesWithRetries();
                        }
                        catch (Exception y) { if (Utils.IsExceptionCritical(y)) { throw; } }
                    }
                }
            } while (pk != null || rk != null);
            return true;
        }

        /// <summary>
        /// Returns the number of rows read from the source, or -1 with cancel set when the worker
        /// is cancelled. Every progress report passes 0 as the percentage along with a status text.
        /// </summary>
        private long ReadAndImportData(BackgroundWorker worker, out bool cancel)
        {
            cancel = false;
            if (Model.DeleteExistingData)
            {
                worker.ReportProgress(0, Resources.DeletingExistingData);
                // The callback lets the delete loop stop between pages when cancellation is
                // requested.
                if (!DeleteExistingData(() => !worker.CancellationPending)) { cancel = true; return (-1); }
            }

            // A cancel requested after the delete has finished is caught here, before the SQL
            // connection is opened.
            if (worker.CancellationPending) { cancel = true; return (-1); }

            worker.ReportProgress(0, Resources.EstablishingConnection);
            using (var connection = new SqlConnection(Model.GetConnectionProperties(false).ToString()))
            {
                connection.Open();
                try
                {
                    long count = 0;

                    worker.ReportProgress(0, Resources.ExecutingQuery);
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = connection;
                        // A TableView source is wrapped in a full select; every other source type
                        // runs Model.Query as given.
                        cmd.CommandText = (Model.Type == ImportSourceType.TableView)
                            ? string.Format("SELECT * FROM {0}", Model.Query) : Model.Query;

                        var list = new List<TableEntity>();
                        using (var reader = cmd.ExecuteReader())
                        {
                            worker.ReportProgress(0, Resources.ImportingData);

                            while (reader.Read())
                            {
                                var entity = new TableEntity();
                                // Key values are read through ToString, so a NULL key becomes an
                                // empty string. It then stops the whole import with an exception,
                                // whatever IgnoreErrors is set to.
                                entity.RowKey = reader[Utils.TrimParens(Model.RowKey)].ToString();
                                if (string.IsNullOrEmpty(entity.RowKey)) 
                                    { throw new InvalidOperationException(Resources.RowKeyCantBeNullOrEmpty); }
                                entity.PartitionKey = reader[Utils.TrimParens(Model.PartitionKey)].ToString();
                                if (string.IsNullOrEmpty(entity.PartitionKey)) 
                                    { throw new InvalidOperationException(Resources.PartitionKeyCantBeNullOrEmpty); }

                                // Only selected properties that are not NULL in this row are
                                // added, so rows can carry different property sets.
                                foreach (var s in Model.Properties)
                                {
                                    var name = Utils.TrimParens(s);
                                    // GetOrdinal throws if a selected property name is not a
                                    // column of the result.
                                    var col = reader.GetOrdinal(name);
                                    if (!reader.IsDBNull(col))
                                    {
                                        TableEntityProperty prop = new TableEntityProperty();
                                        prop.Name = name;
                                        prop.Value = reader[name];
#pragma warning disable 1692,1691
                                        // The column's CLR type picks the property type: smaller
                                        // integers and Int32 map to Int32, UInt32 and the 64-bit
                                        // integers map to Int64, Char maps to String, and Single
                                        // and Double map to Double.
                                        switch (Type.GetTypeCode(reader.GetFieldType(col)))
                                        {
                                            case TypeCode.Boolean:
                                                prop.Type = EntityPropertyType.Boolean;
                                                break;
                                            case TypeCode.SByte:
                                            case TypeCode.Byte:
                                            case TypeCode.Int16:
                                            case TypeCode.UInt16:
                                            case TypeCode.Int32:
                                                prop.Type = EntityPropertyType.Int32;
                                                break;
                                            case TypeCode.Char:
                                            case TypeCode.String:
                                                prop.Type = EntityPropertyType.String;
                                                break;
                                            case TypeCode.DateTime:
                                                prop.Type = EntityPropertyType.DateTime;
                                                break;
                                            case TypeCode.Decimal:
                                                prop.Type = EntityPropertyType.Double;
                                                // Decimals are stored as double, e.g. 12.50m becomes
                                                // 12.5, so very large or very exact decimals can
                                                // lose precision.
                                                prop.Value = (double)(decimal)prop.Value;
                                                break;
                                            case TypeCode.Single:
                                            case TypeCode.Double:
                                                prop.Type = EntityPropertyType.Double;
                                                break;
                                            case TypeCode.UInt32:
                                            case TypeCode.Int64:
                                            case TypeCode.UInt64:
                                                prop.Type = EntityPropertyType.Int64;
                                                break;
                                            default:
                                                // For other column types the value itself is tested:
                                                // byte arrays become Binary, DateTimeOffset becomes
                                                // DateTime and Guid stays Guid. Any other value
                                                // leaves prop.Type as the constructor set it.
                                                if (prop.Value is byte[])
                                                {
                                                    prop.Type = EntityPropertyType.Binary;
                                                }
                                                else if (prop.Value is DateTimeOffset)
                                                {
                                                    prop.Type = EntityPropertyType.DateTime;
                                                    // The offset is dropped by converting to UTC, e.g.
                                                    // 10:00 at +02:00 is stored as 08:00.
                                                    prop.Value = ((DateTimeOffset)prop.Value).UtcDateTime;
                                                }
                                                else if (prop.Value is Guid)
                                                {
                                                    prop.Type = EntityPropertyType.Guid;
                                                }
                                                break;
                                        }
#pragma warning restore 1692,1691                                        
                                        entity.Properties.Add(prop);
                                    }
                                }
                                count++;

                                // Without batching, each row is saved right away through its own
                                // context, and cancellation is checked after every save. With
                                // batching, rows are collected in list.
                                if (!Model.UseBatching)
                                {
                                    var context = CreateServiceContext();
                                    context.CreateEntity(Model.Table, entity);
                                    context.SaveChangesWithRetries();
                                    if (worker.CancellationPending) { cancel = true; return (-1); }
                                }                                
                                else
                                {
                                    list.Add(entity);
                                }

                                // Progress is reported for every row below 100, for every 10th row
                                // below 1000, and for every 100th row after that. The counts that
                                // report are 1 to 99, then 100, 110 and so on up to 990, then
                                // 1000, 1100 and onward.
                                if (count < BatchSize || (count < 1000 && count % 10 == 0) || (count % 100 == 0))
                                {
                                    // In batching mode, cancellation is checked only at these
                                    // reporting points.
                                    if (Model.UseBatching && worker.CancellationPending) { cancel = true; return (-1); }
                                    worker.ReportProgress(0, string.Format(Resources.ImportingDataRows, count));
                                }

                                // A full list is sent and then cleared, so list never holds more
                                // than BatchSize entities.
                                if (list.Count == BatchSize)
                                {
                                    InsertBatch(list, Model.IgnoreErrors);
                                    list.Clear();
                                }
                            }
                        }

                        // Any rows left after the reader finishes, fewer than BatchSize, are sent
                        // last; for example, 250 rows give batches of 100, 100 and 50.
                        if (list.Count > 0)
                        {
                            if (worker.CancellationPending) { cancel = true; return (-1); }
                            InsertBatch(list, Model.IgnoreErrors);
                        }

                        worker.ReportProgress(0, Resources.Finishing);
                    }
                    return count;
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Reads at most PreviewCount rows, turning every property value into a string, with no
        /// type mapping and no key checks. Returns null with cancel set when cancelled.
        /// </summary>
        private List<TableEntity> ReadPreviewData(BackgroundWorker worker, out bool cancel)
        {
            cancel = false;
            worker.ReportProgress(0, Resources.EstablishingConnection);
            using (var connection = new SqlConnection(Model.GetConnectionProperties(false).ToString()))
            {
                connection.Open();
                try
                {
                    worker.ReportProgress(0, Resources.ExecutingQuery);
                    using (var cmd = new SqlCommand())
                    {
                        cmd.Connection = connection;
                        cmd.CommandText = (Model.Type == ImportSourceType.TableView)
                            ? string.Format("SELECT * FROM {0}", Model.Query) : Model.Query;

                        var list = new List<TableEntity>();
                        using (var reader = cmd.ExecuteReader())
                        {
                            while (reader.Read() && list.Count < PreviewCount)
                            {
                                var entity = new TableEntity();
                                entity.RowKey = reader[Utils.TrimParens(Model.RowKey)].ToString();
                                entity.PartitionKey = reader[Utils.TrimParens(Model.PartitionKey)].ToString();

                                foreach (var s in Model.Properties)
                                {
                                    var name = Utils.TrimParens(s);
                                    if (!reader.IsDBNull(reader.GetOrdinal(name)))
                                    {
                                        TableEntityProperty prop = new TableEntityProperty();
                                        prop.Name = name;
                                        prop.Value = reader[name].ToString();
                                        entity.Properties.Add(prop);
                                    }
                                }

                                list.Add(entity);
                                // On every 10th row it checks for cancellation and reports a
                                // percentage against PreviewCount, e.g. 30 rows give 30 * 100 /
                                // 100 = 30.
                                if (list.Count % 10 == 0)
                                {
                                    if (worker.CancellationPending) { cancel = true; return null; }
                                    worker.ReportProgress(list.Count * 100 / PreviewCount, string.Format(Resources.ReadingDataRows, list.Count));
                                }
                            }
                        }
                        return list;
                    }
                }
                finally
                {
                    connection.Close();
                }
            }
        }

        /// <summary>
        /// Runs ReadPreviewData behind the modal progress form and opens the preview dialog only on
        /// OK. Abort shows the error first, while Cancel and any other result end without a
        /// preview.
        /// </summary>
        public void PerformPreview()
        {
            VsUIShell.SetWaitCursor();

            List<TableEntity> entities;
            using (var modal = new HourGlassForm())
            {                
                modal.Text = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", Model.Account.AccountName, Model.Table);
                modal.WorkCallback = (worker, e) =>
                {
                    worker.ReportProgress(0, Resources.GeneratingPreview);
                    bool cancel;
                    e.Result = ReadPreviewData(worker, out cancel);
                    if (cancel) { e.Cancel = true; }
                };

                // The outcome is taken from modal.DialogResult, not from the value RunModal
                // returns.
                modal.RunModal(false);
                switch (modal.DialogResult)
                {
                    case DialogResult.Cancel: 
                        return;
                    case DialogResult.Abort: 
                        VsMessageBox.Show(string.Format(Resources.PreviewFailed, modal.Error.Message), null, 
                            MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    case DialogResult.OK: 
                        entities = (List<TableEntity>)modal.Result;
                        break;
                    default: 
                        return;
                }
            }

            VsUIShell.SetWaitCursor();
            new ImportPreviewController(entities).ShowDialog();
        }
    }
}
