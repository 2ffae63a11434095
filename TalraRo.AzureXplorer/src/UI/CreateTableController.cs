/*
 * Creates a storage table without blocking the UI. CreateTable runs the storage call on a
 * BackgroundWorker. On success it records the new name in the model, and then it passes either the
 * error or the name to the caller's callback. ShowDialog opens the create-table form, bound to
 * this controller.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.UI
{
    using CallbackAction = Action<System.Exception, System.Object>;
    
    internal class CreateTableController
    {
        public CreateTableModel Model { get; private set; }
        
        public CreateTableController(IStorageAccountProperties properties)
        {
            this.Model = new CreateTableModel(properties);
        }

        public void CreateTable(string name, CallbackAction callback)
        {
            var worker = new BackgroundWorker();

            // This runs on a worker thread. An exception thrown by CreateTable is caught by
            // BackgroundWorker and arrives as e.Error in the completed handler, not as e.Result.
            worker.DoWork += delegate(Object sender, DoWorkEventArgs e)
            {
                var storage = new TableStorage(Model.AccountProperties.ToStorageAccount());
                storage.CreateTable(name);

                e.Result = name;
            };

            // When the worker is started from the UI thread, this handler runs back on that
            // thread, so the model and the callback may touch controls.
            worker.RunWorkerCompleted += delegate(Object sender, RunWorkerCompletedEventArgs e)
            {
                if (e.Error == null)
                    Model.Table = (String)e.Result;

                // The callback gets either (error, null) or (null, name), never both at once.
                if (callback != null)
                    callback(e.Error, (e.Error != null) ? null : e.Result);
            };

            worker.RunWorkerAsync();
        }

        public DialogResult ShowDialog()
        {
            using (var dialog = new CreateTableForm(this))
            {
                return DialogHelper.ShowDialog(dialog);
            }
        }
    }
}
