/*
 * Holds the backup model and does the work for the backup form. LoadDomains lists domain names on
 * a background task and returns them through a callback on the calling synchronization context.
 * PerformBackup writes one file per table into a folder, either for one named table or for every
 * table, and totals the tables and entities written. UI work during the run, such as updating the
 * title and asking whether to continue after a failed table, goes through Invoke on the owner
 * form.
 */
namespace TalraRo.TableXplorer.SimpleDB.UI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using TalraRo.TableXplorer.Common;
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.Helpers;

    /// <summary>
    /// Manages business logic associated with <c>BackupForm</c>.
    /// </summary>
    internal class BackupController
    {
        public BackupModel Model
        {
            get;
            private set;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="account">Storage account</param>
        public BackupController(IStorageAccount account)
        {
            Model = new BackupModel(account);
        }

        /// <summary>
        /// Loads domains
        /// </summary>
        /// <param name="callback">Callback</param>
        public void LoadDomains(Action<Exception, IEnumerable<string>> callback)
        {
            var account = Model.Account;

            Task.Factory.StartNew(() => StorageTableManager.GetClient(account).ListDomains().DomainNames)
                .ContinueWith(x =>
                {
                    // The result is read only when there is no exception, since reading Result on
                    // a faulted task would throw again. On failure the callback gets the task's
                    // exception and a null list.
                    callback(x.Exception, (x.Exception == null) ? x.Result : null);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Performs backup operation
        /// </summary>
        /// <param name="owner">Owner form</param>
        /// <param name="account">Account</param>
        /// <param name="tableName">Table name</param>
        /// <param name="exportPath">Export path</param>
        /// <param name="asXml">Backup as XML indicator</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="callback">Callback delegate</param>
        public Tuple<long, long> PerformBackup(IWin32Window owner, IStorageAccount account, string tableName,
            string exportPath, bool asXml, string separator, CancellationToken token, Action<int, string> callback)
        {
            Tuple<long, long> result;

            // An empty or null table name means that every table of the account is backed up.
            if (String.IsNullOrEmpty(tableName))
            {
                var tables = 0L;
                var entities = 0L;

                foreach (var domain in new StorageTableManager().EnumerateTables(account))
                {
                    // Checked once per table, so a cancel stops the run before the next table
                    // starts.
                    token.ThrowIfCancellationRequested();
                    ((Form)owner).Invoke((MethodInvoker)(() =>
                        {
                            ((Form)owner).Text = String.Format("{0}:{1}", account, domain);
                        }));
                    try
                    {
                        entities += BackupData(account, domain, exportPath, asXml, separator, token, callback);
                        // Only tables whose backup finished are counted, so a skipped table adds
                        // nothing to either total.
                        tables++;
                    }
                    catch (Exception exc)
                    {
                        // A failure caused by cancellation is rethrown as a cancellation instead
                        // of asking the user whether to continue.
                        token.ThrowIfCancellationRequested();
                        // Ask to continue in case of fatal exception for individual table
                        var @continue = true;
                        ((Form)owner).Invoke((MethodInvoker)(() =>
                        {
                            if (TaskDialogMessageBox.Show(owner, String.Format(
                                Properties.Resources.Continue, ExceptionHelper.GetExceptionMessage(exc)), Properties.Resources.TableXplorer, MessageBoxButtons.YesNo, MessageBoxIcon.Error) != DialogResult.Yes)
                            {
                                @continue = false;
                            }
                        }));
                        if (!@continue)
                        {
                            // A null result tells the caller that the user stopped after a table
                            // failed.
                            return null;
                        }
                    }
                }

                result = Tuple.Create(tables, entities);
            }
            else
            {
                // In single-table mode an exception from BackupData reaches the caller directly,
                // with no prompt to continue.
                result = Tuple.Create(1L, BackupData(account, tableName, exportPath, asXml, separator, token, callback));
            }

            // A last cancellation check, so the finishing step is reported only for a run that was
            // not cancelled.
            token.ThrowIfCancellationRequested();
            callback(100, Properties.Resources.Finishing);
            return result;
        }

        /// <summary>
        /// Backs up the data
        /// </summary>
        /// <param name="account">Storage account</param>
        /// <param name="tableName">Table name</param>
        /// <param name="exportPath">Path to folder to export data to</param>
        /// <param name="asXml">Export data as XML indicator</param>
        /// <param name="token">Cancellation token</param>
        /// <param name="callback">Callback method</param>
        private static long BackupData(IStorageAccount account, string tableName,
            string exportPath, bool asXml, string separator, CancellationToken token, Action<int, string> callback)
        {
            // The file name is the table name with characters invalid in file names replaced, plus
            // .xml or .csv depending on the format.
            exportPath = Path.Combine(exportPath, FileHelper.ReplaceInvalidChars(tableName, Path.GetInvalidFileNameChars()) + (asXml ? ".xml" : ".csv"));

            try
            {
                if (asXml)
                {
                    string[] properties;
                    return ExportController.WriteXmlData(account, tableName, null, exportPath, token, callback, out properties);
                }
                else
                {
                    return ExportController.WriteCsvData(account, tableName, null, separator, exportPath, token, callback);
                }
            }
            catch (Exception)
            {
                // Removes the partly written file before rethrowing, so a failed table leaves no
                // incomplete export behind.
                FileHelper.Delete(exportPath);
                throw;
            }
        }
    }
}
