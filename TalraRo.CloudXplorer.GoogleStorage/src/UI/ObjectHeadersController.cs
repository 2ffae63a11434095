/*
 * Holds the editable HTTP headers of a storage object. It is built either from an object or from
 * given values, and can refresh the headers from the object's fetched properties.
 */
using System;
using System.Threading.Tasks;

using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI {
	internal class ObjectHeadersController {
		public ObjectHeadersModel Model { get; set; }

		public ObjectHeadersController(GsObject obj, bool isReadOnly) {
			Model = new ObjectHeadersModel(obj, isReadOnly);
		}

		public ObjectHeadersController(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly) {
			Model = new ObjectHeadersModel(isReadOnly) {
				ContentType = contentType,
				ContentEncoding = contentEncoding,
				ContentLanguage = contentLanguage,
				CacheControl = cacheControl,
				ContentDisposition = contentDisposition
			};
		}

		/// <summary>
		/// The fetch runs on the thread pool. The five headers are copied into the model after the
		/// await, back on the caller's context.
		/// </summary>
		public async Task LoadPropertiesAsync(GsObject item) {
			await Task.Run(async () => {
				await item.GetPropertiesAsync();
			});

			Model.ContentType = item.Properties.ContentType;
			Model.ContentEncoding = item.Properties.ContentEncoding;
			Model.ContentDisposition = item.Properties.ContentDisposition;
			Model.ContentLanguage = item.Properties.ContentLanguage;
			Model.CacheControl = item.Properties.CacheControl;
		}
	}
}
