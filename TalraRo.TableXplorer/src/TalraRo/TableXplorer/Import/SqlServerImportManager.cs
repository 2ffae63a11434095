/*
 * Imports rows from a SQL Server table or query into a table-storage table for one account. Import
 * first gathers settings from a wizard dialog. It then runs the copy on a background worker owned
 * by a progress dialog, which optionally deletes existing data and reads rows with a
 * SqlDataReader. Each row becomes an entity with a row key, a partition key and typed properties,
 * and entities are written one at a time or in groups of 100. Cancellation is polled at several
 * points, and the row count becomes the worker's result, which the dialog's close handler reports.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Import
{
    public static class SqlServerImportManager
    {
        /// <summary>
        /// Returns at once if the wizard is not confirmed with OK. Otherwise it returns right after
        /// showing the progress dialog, and the worker lambda and the FormClosed handler do the
        /// rest through the captured settings, factory and account.
        /// </summary>
        public static void Import(IWin32Window owner, string tableName, IStorageAccount acc)
        {
            ExportWizardForm wizard;
            ImportSettings settings;
            // The wizard is disposed before the import runs, so everything the worker needs is
            // copied into settings while the form is still alive.
            using (wizard = new ExportWizardForm())
            {
                wizard.SetAccount(acc);
                if (wizard.ShowDialog(owner) != DialogResult.OK)
                    return;

                settings = wizard.BuildImportSettings();
            }

            var pw = new ProgressDialog
                         {
                             Text = string.Format(ResourceStrings.GetImportTitleFormat(), acc, tableName)
                         };

            // This runs on the worker thread. It talks to the UI only through ReportProgress, and
            // it ends by setting e.Cancel on a cancel, by throwing on a failure, or by storing the
            // row count in e.Result.
            pw.WorkHandler = (bgw, e) =>
                                      {
                                          // The storage factory is resolved by the account's type,
                                          // so entity, property and context objects match the kind
                                          // of account being written to.
                                          var factory = IoC.Resolve<IStorageFactory>(acc.Type);

                                          if (settings.GetDeleteExisting())
                                          {
                                              bgw.ReportProgress(0, ResourceStrings.GetDeletingExistingText());
                                              // The cancel check is handed to the delete as a
                                              // callback so a long delete can stop early. If the
                                              // delete reports false, the handler returns without
                                              // importing and without setting e.Cancel.
                                              if (!TableStorageHelper.DeleteExistingData(tableName, factory, acc, () => !bgw.CancellationPending))
                                                  return;
                                          }

                                          if (bgw.CancellationPending)
                                          {
                                              e.Cancel = true;
                                              return;
                                          }

                                          bgw.ReportProgress(0, ResourceStrings.GetConnectingText());

                                          // The connection string comes from the settings object's
                                          // ToString output.
                                          using (var conn = new SqlConnection(settings.GetConnection().ToString()))
                                          {
                                              conn.Open();

                                              try
                                              {
                                                  // The running count of rows read. It drives progress
                                                  // throttling and becomes the final result.
                                                  var cnt = 0L;

                                                  bgw.ReportProgress(0, ResourceStrings.GetQueryingText());

                                                  using (var cmd = new SqlCommand())
                                                  {
                                                      cmd.Connection = conn;
                                                      // For a built statement, the table-or-query text is
                                                      // substituted into a format string supplied by
                                                      // StringDecryptor. Otherwise the text is run as the
                                                      // full command.
                                                      cmd.CommandText = settings.GetSourceKind() ==
                                                                        SelectStatementType.BuildStatement
                                                                            ? string.Format(StringDecryptor.DecodeString(93866718), settings.GetTableOrQuery())
                                                                            : settings.GetTableOrQuery();

                                                      // This is the buffer for batch mode. It is flushed
                                                      // whenever it reaches 100 entities and once more
                                                      // after the reader ends, so a run of 250 rows sends
                                                      // 100, 100 and then 50.
                                                      var entities = new List<ITableEntity>();

                                                      using (var rdr = cmd.ExecuteReader())
                                                      {
                                                          bgw.ReportProgress(0, ResourceStrings.GetImportingRowsText());

                                                          while (rdr.Read())
                                                          {
                                                              var entity = factory.CreateTableEntity();
                                                              // A NULL key column reads as DBNull, whose ToString
                                                              // gives an empty string, so a missing row key stops
                                                              // the whole import with an exception instead of
                                                              // being skipped.
                                                              entity.RowKey = rdr[ControlHelpers.TrimBrackets(settings.GetRowKeyColumn())].ToString();
                                                              if (string.IsNullOrEmpty(entity.RowKey))
                                                                  throw new InvalidOperationException(ResourceStrings.GetEmptyRowKeyText());

                                                              entity.PartitionKey = rdr[ControlHelpers.TrimBrackets(settings.GetPartitionKeyColumn())].ToString();
                                                              if (string.IsNullOrEmpty(entity.PartitionKey))
                                                                  throw new InvalidOperationException(ResourceStrings.GetEmptyPartitionKeyText());

                                                              // GetOrdinal throws if a chosen column is not in the
                                                              // result set. NULL values are skipped, so that
                                                              // property is simply absent from this entity.
                                                              foreach (var propertyName in settings.GetColumns())
                                                              {
                                                                  var columnName = ControlHelpers.TrimBrackets(propertyName);

                                                                  var ordinal = rdr.GetOrdinal(columnName);
                                                                  if (rdr.IsDBNull(ordinal))
                                                                      continue;

                                                                  var property = factory.CreateTableEntityProperty();

                                                                  property.Name = columnName;
                                                                  property.Value = rdr[columnName];

                                                                  // The CLR field type reported by the reader picks
                                                                  // the entity property type. Byte, Int16 and Int32
                                                                  // become Int. UInt32 joins the Long group because
                                                                  // its range does not fit in a signed 32-bit Int.
                                                                  switch (Type.GetTypeCode(rdr.GetFieldType(ordinal)))
                                                                  {
                                                                      case TypeCode.Boolean:
                                                                          property.Type = EntityPropertyType.Boolean;
                                                                          break;
                                                                      case TypeCode.Byte:
                                                                      case TypeCode.SByte:
                                                                      case TypeCode.Int16:
                                                                      case TypeCode.UInt16:
                                                                      case TypeCode.Int32:
                                                                          property.Type = EntityPropertyType.Int;
                                                                          break;
                                                                      case TypeCode.Int64:
                                                                      case TypeCode.UInt32:
                                                                      case TypeCode.UInt64:
                                                                          property.Type = EntityPropertyType.Long;
                                                                          break;
                                                                      case TypeCode.Char:
                                                                      case TypeCode.String:
                                                                          property.Type = EntityPropertyType.String;
                                                                          break;
                                                                      case TypeCode.DateTime:
                                                                          property.Type = EntityPropertyType.DateTime;
                                                                          break;
                                                                      case TypeCode.Decimal:
                                                                          property.Type = EntityPropertyType.Double;
                                                                          // The boxed value is a decimal, so it must be
                                                                          // unboxed as decimal before being converted to
                                                                          // double. A direct cast to double would throw
                                                                          // InvalidCastException.
                                                                          property.Value = (double)(decimal)property.Value;
                                                                          break;
                                                                      case TypeCode.Single:
                                                                      case TypeCode.Double:
                                                                          property.Type = EntityPropertyType.Double;
                                                                          break;
                                                                      // Types without their own TypeCode, such as byte[],
                                                                      // Guid and DateTimeOffset, arrive here as
                                                                      // TypeCode.Object. Anything not matched below keeps
                                                                      // whatever Type the factory gave the new property.
                                                                      default:
                                                                          if (property.Value is byte[])
                                                                              property.Type = EntityPropertyType.Binary;
                                                                          else if (property.Value is DateTimeOffset)
                                                                          {
                                                                              property.Type = EntityPropertyType.DateTime;
                                                                              // The offset is folded into a UTC DateTime. For
                                                                              // example, 10:00 at +02:00 is stored as 08:00 UTC.
                                                                              property.Value = ((DateTimeOffset)property.Value).UtcDateTime;
                                                                          }
                                                                          else if (property.Value is Guid)
                                                                              property.Type = EntityPropertyType.Guid;
                                                                          break;
                                                                  }

                                                                  entity.Properties.Add(property);
                                                              }

                                                              cnt++;

                                                              // When batch inserts are chosen, rows are gathered
                                                              // into a list and sent 100 at a time; otherwise each
                                                              // row is written as soon as it is read.
                                                              if (!settings.GetInsertInBatches())
                                                              {
                                                                  // In row-at-a-time mode a new context is created,
                                                                  // filled and committed for every row, so each row is
                                                                  // written before the next one is read.
                                                                  var ctx = factory.CreateDataContext(acc.AccountInfo);
                                                                  ctx.CreateEntity(tableName, entity);
                                                                  ctx.CommitChangesWithRetries();

                                                                  // In this mode cancellation is checked after every
                                                                  // committed row.
                                                                  if (bgw.CancellationPending)
                                                                  {
                                                                      e.Cancel = true;
                                                                      return;
                                                                  }
                                                              }
                                                              else
                                                                  entities.Add(entity);

                                                              // This throttles progress messages. Every row is
                                                              // reported up to row 99, every 10th row from 100 to
                                                              // 999, and every 100th row from then on. For
                                                              // example, rows 250 and 1100 report, while rows 255
                                                              // and 1050 do not.
                                                              if (cnt < 100 || (cnt < 1000 && (cnt%10) == 0) || (cnt%100) == 0)
                                                              {
                                                                  // In batch mode cancellation is checked only at
                                                                  // these throttled points. Rows still in the buffer
                                                                  // are then dropped, while batches already sent
                                                                  // remain in the table.
                                                                  if (settings.GetInsertInBatches() && bgw.CancellationPending)
                                                                  {
                                                                      e.Cancel = true;
                                                                      return;
                                                                  }

                                                                  bgw.ReportProgress(0, string.Format(ResourceStrings.GetImportedCountFormat(), cnt));
                                                              }

                                                              // Rows are inserted in groups of exactly 100. The
                                                              // buffer stays empty in row-at-a-time mode, so this
                                                              // never fires there.
                                                              if (entities.Count == 100)
                                                              {
                                                                  TableStorageHelper.InsertBatch(entities, tableName, factory, acc);
                                                                  entities.Clear();
                                                              }
                                                          }
                                                      }

                                                      // This flushes the partial group left after the last
                                                      // full batch, unless the user has cancelled in the
                                                      // meantime.
                                                      if (entities.Count > 0)
                                                      {
                                                          if (bgw.CancellationPending)
                                                          {
                                                              e.Cancel = true;
                                                              return;
                                                          }

                                                          TableStorageHelper.InsertBatch(entities, tableName, factory, acc);
                                                      }

                                                      bgw.ReportProgress(0, ResourceStrings.GetFinishingText());
                                                  }

                                                  // The result is set only when the reader finished
                                                  // without a cancel. The close handler later shows
                                                  // pw.GetResult().
                                                  e.Result = cnt;
                                              }
                                              finally
                                              {
                                                  // The connection is closed whether the import
                                                  // succeeds, throws or returns early on a cancel.
                                                  conn.Close();
                                              }
                                          }
                                      };

            // Runs once the progress dialog closes. Abort shows the worker's error message and OK
            // shows the completion count, while any other result, such as a cancel, shows nothing.
            pw.FormClosed += delegate
                                 {
                                     pw.Dispose();
                                     switch (pw.DialogResult)
                                     {
                                         case DialogResult.Abort:
                                             MessageBox.Show(string.Format(ResourceStrings.GetImportFailedFormat(), pw.GetError().Message), ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Error);
                                             break;
                                         case DialogResult.OK:
                                             MessageBox.Show(string.Format(ResourceStrings.GetImportCompletedFormat(), pw.GetResult()), ResourceStrings.GetImportCaption(), MessageBoxButtons.OK, MessageBoxIcon.Information);
                                             break;
                                     }
                                 };

            // The settings are also passed as the dialog's argument when it starts the worker.
            pw.ShowWithArgument(owner, settings);
        }
    }
}

/// <summary>
/// Holds the platform interop declarations used by the UI code.
/// </summary>
internal static class NativeMethods
{
    /// <summary>
    /// Binds to uxtheme's SetWindowTheme. HandleRef keeps the managed owner of the window handle
    /// from being collected while the native call is in progress.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("uxtheme.dll", EntryPoint = "SetWindowTheme", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public static extern int SetWindowTheme(
        System.Runtime.InteropServices.HandleRef hWnd,
        string appName,
        string partList
        );
}
