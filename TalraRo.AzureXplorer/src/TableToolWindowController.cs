/*
 * Drives a table tool window over a TableToolWindowModel built from an account and table name.
 * Queries run on a FetchThread that Abort can stop. Entities are saved on a BackgroundWorker and
 * deleted synchronously as a batch, with a per-entity fallback. Export, import and data generation
 * set the wait cursor and hand the account and table to their manager classes.
 */
using System;
using TalraRo.AzureXplorer.Export;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.TableService;
using VSXtra.Shell;
using System.ComponentModel;
using System.Collections.Generic;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Import;
using TalraRo.AzureXplorer.Gen;

namespace TalraRo.AzureXplorer
{
    internal class TableToolWindowController
    {
        /// <summary>
        /// Public limit on entities per batch; no method of this class reads it.
        /// </summary>
        public const int MaxBatchEntities = 100;
        /// <summary>
        /// Non-null while a query runs; cleared by the completion handler or by Abort.
        /// </summary>
        private FetchThread FetchThread { get; set; }
        public bool LastRequestAborted { get; set; }

        public TableToolWindowModel Model { get; private set; }

        public TableToolWindowController(IStorageAccount account, string tableName)
        {
            Model = new TableToolWindowModel(account, tableName);
        }

        private TableStorageDataServiceContext CreateServiceContext()
        {
            return new TableStorageDataServiceContext(Model.Account);
        }

        public void ExecuteQuery(FetchActionType action, Action<Exception> callback)
        {
            // Reset so the flag describes only the request now starting.
            LastRequestAborted = false;
            FetchThread = new FetchThread(Model)
            {
                TableName = Model.TableName,
                FilterExpression = Model.FilterExpression,
            };
            // The field is cleared before the callback runs. The callback is invoked without a
            // null check, so it must be supplied.
            FetchThread.Start(action, exc =>
            {
                FetchThread = null;
                callback(exc);
            });
        }

        public void Abort()
        {
            // A local copy is taken so the instance that is aborted is the same one that was
            // checked, even if completion clears the field meanwhile.
            var thread = FetchThread;
            if (thread != null)
            {
                FetchThread = null;
                thread.Abort();
                // Set only when a fetch was actually running.
                LastRequestAborted = true;
            }
        }

        public void SaveEntity(TableEntity entity, Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var serviceContext = new TableStorageDataServiceContext(Model.Account);
                serviceContext.UpdateEntity(Model.TableName, entity);
                serviceContext.SaveChangesWithRetries();
                // Set locally to the current UTC time once the save has returned without throwing;
                // the service's own timestamp is not read back.
                entity.Timestamp = DateTime.UtcNow;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Errors are handed to the callback rather than thrown; a null callback is
                // allowed.
                if (callback != null) callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Queues every delete on one context and sends them together, then calls callback with
        /// each pair's Value. On a non-critical failure each entity is retried alone, and callback
        /// runs only for those deleted. For example, with three entities where one delete fails,
        /// the batch throws and the fallback reports the other two values. Critical exceptions are
        /// rethrown.
        /// </summary>
        public void DeleteBatch(List<KeyValuePair<TableEntity, int>> batch, Action<int> callback)
        {
            var serviceContext = CreateServiceContext();

            try
            {
                foreach (var pair in batch)
                {
                    serviceContext.DeleteEntity(Model.TableName, pair.Key);
                }
                serviceContext.SaveBatchChangesWithRetries();

                foreach (var pair in batch)
                {
                    callback(pair.Value);
                }
            }
            catch (Exception exc)
            {
                if (ExceptionHelper.IsExceptionCritical(exc)) throw;

                foreach (var pair in batch)
                {
                    try
                    {
                        // A fresh context per entity, so deletes still queued on the failed
                        // context are not sent again.
                        serviceContext = CreateServiceContext();

                        serviceContext.DeleteEntity(Model.TableName, pair.Key);
                        serviceContext.SaveChangesWithRetries();

                        callback(pair.Value);
                    }
                    catch (Exception exc2)
                    {
                        // Non-critical failures of a single entity are ignored, so that entity's
                        // value is simply not reported.
                        if (ExceptionHelper.IsExceptionCritical(exc2)) throw;
                    }
                }
            }
        }

        public void ExportFile()
        {
            VsUIShell.SetWaitCursor();

            // The export and import managers receive a one-element table list plus the same table
            // name.
            var tables = new[] { Model.TableName };
            FileExportManager.PerformExport(Model.Account, tables, Model.TableName);
        }


        public void ImportFile()
        {
            VsUIShell.SetWaitCursor();

            var tables = new[] { Model.TableName };
            FileImportManager.PerformImport(Model.Account, tables, Model.TableName);
        }

        public void ImportSqlServer()
        {
            VsUIShell.SetWaitCursor();
            
            SqlImportManager.PerformImport(Model.Account, Model.TableName);
        }

        public void GenerateData()
        {
            VsUIShell.SetWaitCursor();

            GenManager.GenerateData(Model.Account, Model.TableName);
        }
    }
}
