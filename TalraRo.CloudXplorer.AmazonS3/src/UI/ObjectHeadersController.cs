/*
 * Holds the five content headers of an S3 object in an ObjectHeadersModel, filled either from an
 * S3Object or from values passed in. LoadPropertiesAsync refreshes them after
 * item.GetPropertiesAsync completes.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
	internal class ObjectHeadersController
	{
		public ObjectHeadersModel Model { get; set; }

		public ObjectHeadersController(S3Object obj, bool isReadOnly)
		{
			Model = new ObjectHeadersModel(obj, isReadOnly);
		}

		public ObjectHeadersController(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly)
		{
			Model = new ObjectHeadersModel(isReadOnly)
			{
				ContentType = contentType,
				ContentEncoding = contentEncoding,
				ContentLanguage = contentLanguage,
				CacheControl = cacheControl,
				ContentDisposition = contentDisposition
			};
		}

		public async Task LoadPropertiesAsync(S3Object item)
		{
			// The property fetch runs on the thread pool; after the await, the five headers are
			// copied into Model on the caller's context.
			await Task.Run(async () => 
			{ 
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
