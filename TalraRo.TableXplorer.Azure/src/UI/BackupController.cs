/*
 * Backs up Azure tables to local files for a given storage account. LoadTables gathers table names
 * on a background task and hands them to a callback on the caller's synchronization context.
 * PerformBackup exports either one named table or every table, and returns the number of tables
 * and rows written. For each table, BackupData builds a file path and calls ExportController to
 * write XML or CSV. It removes the partial file when a storage error occurs and treats HTTP 404 as
 * an empty table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;
using TalraRo.TableXplorer.Common;
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class BackupController
    {
        public BackupModel Model { get; private set; }

        public BackupController(IStorageAccount account)
        {
            Model = new BackupModel(account);
        }

        /// <summary>
        /// Must be called on a thread with a SynchronizationContext, such as the UI thread, because
        /// FromCurrentSynchronizationContext throws otherwise.
        /// </summary>
        public void LoadTables(Action<Exception, IEnumerable<string>> callback)
        {
            IStorageAccount account = Model.Account;
            Task.Factory.StartNew(
                () =>
                {
                    // Development storage and real accounts get their table clients from different
                    // managers.
                    var tableClient = account.Type == StorageAccountType.WindowsAzureDevStorage
                        ? DevStorageTableManager.GetClient(account)
                        : StorageTableManager.GetClient(account);
                    // Analytics table names come first, then the listed names. ToList forces the
                    // listing on the background thread, so a failure reaches the callback as
                    // e.Exception with a null list.
                    return
                        AccountHelper.AnalyticsTables.Concat(
                            tableClient.ListTables(null, null, TableContext.GetOperationContext()).Select(x => x.Name))
                            .ToList();
                })
                .ContinueWith(
                    e => callback(e.Exception, e.Exception == null ? e.Result : null),
                    TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Item1 of the result is the table count and Item2 the row count. The owner is cast to
        /// Form, so any other IWin32Window throws.
        /// </summary>
        public Tuple<long, long> PerformBackup(
            IWin32Window owner,
            IStorageAccount account,
            string baseUri,
            string tableName,
            string exportPath,
            bool asXml,
            string separator,
            CancellationToken token,
            Action<int, string> callback)
        {
            Tuple<long, long> result;
            // A null or empty table name means back up every table.
            if (String.IsNullOrEmpty(tableName))
            {
                long tableCount = 0;
                long count = 0;
                var tableClient = account.Type == StorageAccountType.WindowsAzureDevStorage
                    ? DevStorageTableManager.GetClient(account)
                    : StorageTableManager.GetClient(account);
                foreach (string tableName1 in AccountHelper.AnalyticsTables.Concat(tableClient.ListTables(null, null, TableContext.GetOperationContext()).Select(x => x.Name)))
                {
                    // Cancellation is checked before each table starts.
                    token.ThrowIfCancellationRequested();
                    ((Form)owner).Invoke(new MethodInvoker(() => (owner as Form).Text = String.Format("{0}:{1}", account, tableName1)));
                    try
                    {
                        count += BackupData(account, baseUri, tableName1, exportPath, asXml, separator, token, callback);
                        // Only tables that did not throw are counted, so five tables with one
                        // skipped failure give a table count of four.
                        tableCount += 1;
                    }
                    catch (Exception exc)
                    {
                        // If the failure came from cancellation, this rethrows instead of asking
                        // the user.
                        token.ThrowIfCancellationRequested();
                        bool @continue = true;
                        ((Form)owner).Invoke(new MethodInvoker(() =>
                        {
                            // Invoke blocks until the dialog closes, so @continue is settled
                            // before it is tested below.
                            if (TaskDialogMessageBox.Show(
                                owner,
                                String.Format(Resources.Continue, exc.GetExceptionMessage()),
                                Resources.TableXplorer,
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Error) != DialogResult.Yes)
                            {
                                @continue = false;
                            }
                        }));
                        if (!@continue)
                        {
                            // Stopping keeps the counts gathered so far, and the finishing
                            // callback still runs.
                            break;
                        }
                    }
                }
                result = new Tuple<long, long>(tableCount, count);
            }
            else
            {
                long count = BackupData(account, baseUri, tableName, exportPath, asXml, separator, token, callback);
                // One table is reported even when a 404 produced zero rows.
                result = new Tuple<long, long>(1, count);
            }
            // Cancellation that arrives after the last table still throws rather than reporting
            // completion.
            token.ThrowIfCancellationRequested();
            callback(100, Resources.Finishing);
            return result;
        }

        private long BackupData(
            IStorageAccount account,
            string baseUri,
            string tableName,
            string exportPath,
            bool asXml,
            string separator,
            CancellationToken token,
            Action<int, string> callback)
        {
            // For example, table Orders with asXml false becomes Orders.csv inside exportPath.
            exportPath = Path.Combine(exportPath, FileHelper.ReplaceInvalidChars(tableName, Path.GetInvalidFileNameChars()) + (asXml ? ".xml" : ".csv"));
            try
            {
                if (asXml)
                {
                    string[] requestIds;
                    return ExportController.WriteXmlData(account, baseUri, tableName, null, null, null, exportPath, token, callback, out requestIds);
                }
                else
                {
                    return ExportController.WriteCsvData(account, baseUri, tableName, null, null, null, separator, exportPath, token, callback);
                }
            }
            catch (StorageException exc)
            {
                // The partial file is deleted for every storage error, before deciding whether to
                // rethrow.
                FileHelper.Delete(exportPath);
                if (exc.RequestInformation == null || exc.RequestInformation.HttpStatusCode != 404)
                {
                    throw;
                }
            }
            // Reached only after a swallowed 404.
            return 0;
        }
    }
}
