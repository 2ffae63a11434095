/*
 * Creates an upload options model and exposes it for the upload options UI.
 */
namespace TalraRo.AzureXplorer.UI {

	internal class UploadOptionsController {
		public UploadOptionsModel Model { get; private set; }

		public UploadOptionsController() {
			this.Model = new UploadOptionsModel();
		}
	}
}
