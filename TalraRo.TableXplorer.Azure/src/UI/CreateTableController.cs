/*
 * Creates a named table on a background task, then, back on the caller's synchronization context,
 * records the name in the model on success and passes any exception to the callback.
 */
using TalraRo.TableXplorer.Common.Storage;
using System;
using System.Threading.Tasks;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class CreateTableController
    {
        public CreateTableModel Model { get; private set; }

        public CreateTableController(IStorageAccount account)
        {
            Model = new CreateTableModel(account);
        }

        public void CreateTable(string name, Action<Exception> callback)
        {
            // Captured before the task starts, so the background work uses the account present at
            // call time.
            var acc = Model.StorageAccount;

            Task.Factory.StartNew(() =>
            {
                var table = StorageTableManager.GetClient(acc).GetTableReference(name);
                table.Create(null, Infrastructure.TableContext.GetOperationContext());
            }).ContinueWith(e =>
            {
                // TableName changes only when creation raised nothing; on success the callback
                // receives null.
                if (e.Exception == null)
                {
                    Model.TableName = name;
                }
                if (callback != null)
                {
                    callback(e.Exception);
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
