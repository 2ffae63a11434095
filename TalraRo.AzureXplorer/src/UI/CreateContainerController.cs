using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class CreateContainerController
    {
        public CreateContainerModel Model { get; private set; }

        public CreateContainerController(IStorageAccountProperties properties)
        {
            Model = new CreateContainerModel(properties);
        }

        /// <summary>
        /// The callback gets either the error with a null result, or the new container.
        /// </summary>
        public void CreateContainer(string name, Action<Exception, object> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                {
                    var storage = new BlobStorage(Model.AccountProperties.ToStorageAccount());
                    e.Result = storage.CreateContainer(name);
                };
            worker.RunWorkerCompleted += (sender, e) =>
                {
                    if (e.Error == null)
                    {
                        Model.Container = (Container)e.Result;
                    }

                    if (callback != null)
                    {
                        callback(e.Error, e.Error == null ? e.Result : null);
                    }
                };
            worker.RunWorkerAsync();
        }

        public DialogResult ShowDialog()
        {
            using (var form = new CreateContainerForm(this))
            {
                return DialogHelper.ShowDialog(form);
            }
        }
    }
}
