/*
 * Runs delete, merge and save operations for one table entity against a storage account on
 * background tasks, with the edited entity held in an EditEntityModel. Each operation first copies
 * the account and table name out of the model, then builds a fresh TableContext inside its task.
 * Merge and Save report back through a callback that runs, together with the model update, on the
 * synchronization context captured at call time, so they need a caller thread that has one. Delete
 * instead blocks the calling thread until the server call finishes.
 */
using System;
using System.Threading.Tasks;
using TalraRo.TableXplorer.Azure.Helpers;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;


namespace TalraRo.TableXplorer.Azure.UI
{
    internal class EditEntityController
    {
        public EditEntityModel Model { get; private set; }

        public EditEntityController(IStorageAccount account, string tableName, TableEntity entity)
        {
            Model = new EditEntityModel(account, tableName, entity);
        }

        /// <summary>
        /// Unlike Merge and Save, this takes no callback and leaves Model.Entity unchanged.
        /// </summary>
        public void Delete(string partitionKey, string rowKey)
        {
            var account = Model.Account;
            var tableName = Model.TableName;

            Task.Factory.StartNew(() =>
            {
                var ctx = new TableContext(account);
                // The "*" ETag deletes whatever version exists; a failure is rethrown to the
                // caller.
                ctx.DeleteEntity(tableName, new TableEntity(partitionKey, rowKey), "*");
            }).Wait();
        }

        /// <summary>
        /// Three-way merge of origEntity (as first loaded), newEntity (local edits) and the
        /// server's current copy: a property the user left unchanged follows the server, one the
        /// user changed keeps the local value. With save false nothing is merged or written and the
        /// server copy becomes the model entity, which is null if the row no longer exists.
        /// </summary>
        public void Merge(TableEntity origEntity, TableEntity newEntity, bool save, Action<Exception> callback)
        {
            var account = Model.Account;
            var tableName = Model.TableName;

            Task.Factory.StartNew(() =>
            {
                var ctx = new TableContext(account);
                var currEntity = ctx.GetEntity(tableName, newEntity.PartitionKey, newEntity.RowKey);

                if (currEntity != null)
                {
                    if (save)
                    {
                        // The update carries the version just read rather than the one loaded when
                        // editing began.
                        newEntity.ETag = currEntity.ETag;
                        newEntity.Timestamp = currEntity.Timestamp;

                        // Apply changes made to current entity
                        foreach (var currProp in currEntity.GetProperties())
                        {
                            var newProp = newEntity.GetProperty(currProp.Name);

                            if (newProp == null)
                            {
                                // A property missing locally is added back only if it was absent
                                // from origEntity too, meaning it was added on the server; if
                                // origEntity had it, the user deleted it and it stays deleted.
                                if (!origEntity.HasProperty(currProp.Name))
                                {
                                    newEntity.AddProperty(new TableEntityProperty(currProp.Name)
                                    {
                                        Type = currProp.Type,
                                        Value = currProp.Value
                                    });
                                }
                            }
                            else
                            {
                                var origProp = origEntity.GetProperty(currProp.Name);

                                // The user left this property unchanged, so the server's type and
                                // value win.
                                if (origProp != null && EntityPropertyHelper.Equals(newProp, origProp))
                                {
                                    newProp.Type = currProp.Type;
                                    newProp.Value = currProp.Value;
                                }
                            }
                        }

                        // Apply changes made to local copy
                        foreach (var newProp in newEntity.GetProperties())
                        {
                            // A property absent on the server but unchanged from origEntity was
                            // deleted there and is dropped; one with no origEntity counterpart is
                            // a user addition and is kept.
                            if (!currEntity.HasProperty(newProp.Name))
                            {
                                var origProp = origEntity.GetProperty(newProp.Name);

                                if (origProp != null && EntityPropertyHelper.Equals(newProp, origProp))
                                {
                                    newEntity.RemoveProperty(newProp);
                                }
                            }
                        }
                    }
                }

                if (save)
                {
                    // If the row was gone on the server, currEntity is null and newEntity is
                    // written exactly as edited.
                    ctx.UpdateEntity(tableName, newEntity, true);

                    return newEntity;
                }

                return currEntity;
            })
            .ContinueWith(e =>
            {
                // Reading Result on a faulted task would throw, so on failure the model keeps its
                // previous entity and the callback receives the AggregateException; on success it
                // receives null.
                if (e.Exception == null)
                {
                    Model.Entity = e.Result;
                }

                callback.Invoke(e.Exception);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// On success the model entity becomes the same instance that was passed in.
        /// </summary>
        public void Save(TableEntity entity, bool isNew, bool overwrite, Action<Exception> callback)
        {
            var account = Model.Account;
            var tableName = Model.TableName;

            Task.Factory.StartNew(() =>
            {
                var ctx = new TableContext(account);

                if (isNew)
                {
                    ctx.InsertEntity(tableName, entity);
                }
                else
                {
                    ctx.UpdateEntity(tableName, entity, overwrite);
                }

                return entity;
            })
            .ContinueWith(e =>
            {
                if (e.Exception == null)
                {
                    Model.Entity = e.Result;
                }

                callback.Invoke(e.Exception);
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
