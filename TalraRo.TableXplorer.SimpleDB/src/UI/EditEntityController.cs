/*
 * Deletes, inserts or updates one SimpleDB item for the entity editor, running each storage call
 * on a worker task.
 */
using System;
using System.Threading.Tasks;

using WriteException = System.Action<System.Exception>;
using Amazon.SimpleDB.Model;
using TalraRo.TableXplorer.SimpleDB.Infrastructure;
using TalraRo.TableXplorer.SimpleDB.Helpers;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.SimpleDB.UI
{
    class EditEntityController
    {
        public EditEntityController(IStorageAccount account, string tableName, TableEntity entity) {
            Model = new EditEntityModel(account, tableName, entity);
        }

        public EditEntityModel Model { get; private set; }

        /// <summary>
        /// Blocks the calling thread until the delete finishes, and a failure arrives as an
        /// AggregateException from Wait.
        /// </summary>
        public void Delete(string itemName) {
            var acc = Model.Account;
            var tableName = Model.TableName;
            // A failure is rethrown to the caller.
            Task.Factory.StartNew(() => {
                new TableContext(acc).DeleteEntity(tableName, new TableEntity(itemName));
            }).Wait();
        }

        /// <summary>
        /// The continuation runs on the calling thread's context. On success the model keeps the
        /// saved entity, or null when it has no properties left, and the callback gets the
        /// AggregateException or null.
        /// </summary>
        public void Save(TableEntity entity, bool isNew, Action<Exception> callback) {
            var acc = Model.Account;
            var tableName = Model.TableName;
            Task.Factory.StartNew(() => {
                var context = new TableContext(acc);
                if (isNew)
                    context.InsertEntity(tableName, entity);
                else
                    context.UpdateEntity(tableName, entity);
            })
            .ContinueWith(e => {
                if (e.Exception == null) {
                    Model.Entity = (entity.Properties.Count > 0 ? entity : null);
                }
                callback(e.Exception);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
