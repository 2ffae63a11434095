/*
 * Creates a queue in the background for the account in its CreateQueueModel and records the result
 * in the model. The controller also opens the dialog that uses it.
 */
using System;
using TalraRo.AzureXplorer.Services.QueueService;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateQueueController
    {
        #region Properties

        public CreateQueueModel Model { get; private set; }

        #endregion

        #region Methods

        #region Constructors

        public CreateQueueController(IStorageAccountProperties properties)
        {
            Model = new CreateQueueModel(properties);
        }

        #endregion

        /// <summary>
        /// QueueStorage.CreateQueue runs on a BackgroundWorker. The completion handler stores the
        /// result in Model.Queue only on success. The callback gets the error and, only when there
        /// is none, the result; a null callback is allowed.
        /// </summary>
        public void CreateQueue(string name, Action<Exception, object> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(
                delegate(object sender, DoWorkEventArgs e)
                {
                    var queues = new QueueStorage(Model.AccountProperties.ToStorageAccount());
                    e.Result = queues.CreateQueue(name);
                });
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
                delegate(object sender, RunWorkerCompletedEventArgs e)
                {
                    if (e.Error == null)
                    {
                        // The worker's result is cast to Queue, so CreateQueue must return that
                        // type.
                        Model.Queue = (Queue)e.Result;
                    }

                    if (callback != null)
                    {
                        callback(e.Error, e.Error == null ? e.Result : null);
                    }
                });
            worker.RunWorkerAsync();
        }

        public DialogResult ShowDialog()
        {
            // The form gets this controller and is disposed once the dialog closes, whatever
            // result it returns.
            using (var form = new CreateQueueForm(this))
            {
                return DialogHelper.ShowDialog(form);
            }
        }

        #endregion
    }
}
