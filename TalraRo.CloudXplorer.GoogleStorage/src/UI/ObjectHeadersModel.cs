using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
	/// <summary>
	/// The five HTTP headers of an object; a null value leaves the header as it is.
	/// </summary>
	internal class ObjectHeadersModel
	{
		public ObjectHeadersModel(bool isReadOnly)
		{
			IsReadOnly = isReadOnly;
		}

		public ObjectHeadersModel(GsObject obj, bool isReadOnly) : this(isReadOnly)
		{
			ContentType = obj.Properties.ContentType;
			ContentEncoding = obj.Properties.ContentEncoding;
			ContentLanguage = obj.Properties.ContentLanguage;
			CacheControl = obj.Properties.CacheControl;
			ContentDisposition = obj.Properties.ContentDisposition;
		}

		public bool IsReadOnly { get; private set; }

		public string ContentType { get; set; }

		public string ContentEncoding { get; set; }

		public string ContentLanguage { get; set; }

		public string CacheControl { get; set; }

		public string ContentDisposition { get; set; }
	}
}
