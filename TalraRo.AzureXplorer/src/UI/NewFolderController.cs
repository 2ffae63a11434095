/*
 * Creates a new directory under the folder held by its model on a background worker, and shows the
 * dialog form that drives it. The constructor stores the current folder in a NewFolderModel.
 * CreateDirectory reads that folder, builds and creates the directory off the calling thread,
 * announces the addition, and reports back through an optional callback.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.BlobService;
using Container = TalraRo.AzureXplorer.Services.BlobService.Container;

namespace TalraRo.AzureXplorer.UI
{
    internal class NewFolderController
    {
        #region Properties

        public NewFolderModel Model { get; private set; }

        #endregion

        #region Constructors

        public NewFolderController(object currentFolder)
        {
            Model = new NewFolderModel(currentFolder);
        }

        #endregion

        #region Methods

        public void CreateDirectory(String name, Action<Exception, object> callback)
        {
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
                                 {
                                     BlobDirectory newDirectory;
                                     // The folder must be a Container or a BlobDirectory. Any
                                     // other type fails the cast, and BackgroundWorker passes that
                                     // exception to the completion handler as e.Error.
                                     if (Model.CurrentFolder is Container)
                                     {
                                         newDirectory =
                                             ((Container) Model.CurrentFolder).GetDirectoryReference(name);
                                     }
                                     else
                                     {
                                         newDirectory =
                                             ((BlobDirectory) Model.CurrentFolder).GetDirectoryReference(name);
                                     }
                                     newDirectory.Create();
                                     e.Result = newDirectory;
                                     // The notification is sent only after Create returns, so a
                                     // failed create never announces a directory.
                                     AzureChangeNotificationManager.ChangeNotify(NotificationEvent.Add, newDirectory);
                                 };
            worker.RunWorkerCompleted += (sender, e) =>
                                             {
                                                 // Result is read only when Error is null, because
                                                 // reading it after a failure throws. On failure the
                                                 // callback gets the exception and null, and on
                                                 // success it gets null and the new BlobDirectory.
                                                 if (callback != null)
                                                     callback(e.Error, e.Error == null ? e.Result : null);
                                             };
            worker.RunWorkerAsync();
        }

        public DialogResult ShowDialog()
        {
            // The form is disposed once the modal dialog closes.
            using (var form = new NewFolderForm(this))
            {
                return DialogHelper.ShowDialog(form);
            }
        }

        #endregion
    }
}
