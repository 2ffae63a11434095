/*
 * Holds a model for the given queue, shows CreateMessageForm modally, and posts the model's
 * message text with its time-to-live on a background worker.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Helpers;
using TalraRo.AzureXplorer.Services.QueueService;

namespace TalraRo.AzureXplorer.UI
{
	sealed class CreateMessageController
	{
		public CreateMessageController(Queue queue) {
			this.Model = new CreateMessageModel(queue);
		}

		public CreateMessageModel Model { get; private set; }

	    public bool ShowDialog() {
			using (var dialog = new CreateMessageForm(this)) {
				// Returns true only for OK, and the using block disposes the dialog afterwards.
				return DialogHelper.ShowDialog(dialog) == DialogResult.OK;
			}
	    }

		public void CreateMessage(Action<Exception> callback) {
			var bgWorker = new BackgroundWorker();
			bgWorker.DoWork += (sender, e) => {
				this.Model.Queue.PutMessage(this.Model.MessageText, this.Model.TimeToLive);
			};
			bgWorker.RunWorkerCompleted += (sender, e) => {
				// e.Error is null on success, so the callback receives null then.
				callback(e.Error);
			};
			bgWorker.RunWorkerAsync();
		}
	}
}
