/*
 * Fetches a domain's metadata on a worker task, then fills the model's row count and size on the
 * calling thread's context before invoking the callback.
 */
using System;

using WriteException = System.Action<System.Exception>;
using Amazon.SimpleDB.Model;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.Common.Storage;
using System.Threading.Tasks;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class DomainPropertiesController
    {
        public DomainPropertiesController(IStorageAccount account, string tableName) {
            Model = new DomainPropertiesModel(account, tableName);
        }

        public DomainPropertiesModel Model { get; private set; }

        /// <summary>
        /// Call this from a thread that has a SynchronizationContext, because the continuation is
        /// scheduled there. The callback gets the task's AggregateException or null, and the model
        /// is left unchanged on failure.
        /// </summary>
        public void LoadProperties(Action<Exception> callback) {
            var acc = Model.Account;
            var table = Model.TableName;
            Task.Factory.StartNew(() => {
                return StorageTableManager.GetClient(acc).DomainMetadata(new DomainMetadataRequest {
                    DomainName = table
                });
            })
            .ContinueWith(e => {
                if (e.Exception == null && e.Result != null) {
                    Model.RowCount = e.Result.ItemCount;
                    // Size counts item names, attribute names and attribute values, e.g. 200 + 300 +
                    // 1000 bytes gives 1500.
                    Model.Size = e.Result.ItemNamesSizeBytes + e.Result.AttributeNamesSizeBytes + e.Result.AttributeValuesSizeBytes;
                }
                callback(e.Exception);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
