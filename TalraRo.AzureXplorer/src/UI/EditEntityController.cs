/*
 * Edits or creates one table entity through an EditEntityModel and shows the dialog built around
 * this controller. Save writes the entity on a BackgroundWorker and reports back through an
 * optional callback.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.TableService;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    internal class EditEntityController
    {
        #region Properties

        public EditEntityModel Model { get; private set; }

        #endregion

        #region Methods

        #region Constructors

        public EditEntityController(IStorageAccount account, string tableName, TableEntity entity)
        {
            Model = new EditEntityModel(account, tableName, entity);
        }

        #endregion

        public DialogResult ShowDialog()
        {
            using (var form = new EditEntityForm(this))
            {
                return DialogHelper.ShowDialog(form);
            }
        }

        #region Service calls

        private TableStorageDataServiceContext CreateServiceContext()
        {
            return new TableStorageDataServiceContext(Model.Account);
        }

        /// <summary>
        /// Model.IsNew chooses between CreateEntity and UpdateEntity. Both are followed by one
        /// SaveChangesWithRetries on a new context.
        /// </summary>
        public void Save(Action<Exception> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                var serviceContext = CreateServiceContext();
                if (Model.IsNew)
                {
                    serviceContext.CreateEntity(Model.TableName, Model.Entity);
                }
                else
                {
                    serviceContext.UpdateEntity(Model.TableName, Model.Entity);
                }
                serviceContext.SaveChangesWithRetries();
                // Reached only if the save did not throw, so the local timestamp changes only
                // after a successful write. It is the client's UTC time, not the value held by the
                // service.
                Model.Entity.Timestamp = DateTime.UtcNow;
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // Exceptions from the worker arrive here as e.Error instead of being thrown.
                if (callback != null) callback(e.Error);
            };
            worker.RunWorkerAsync();
        }

        #endregion

        #endregion
    }
}
