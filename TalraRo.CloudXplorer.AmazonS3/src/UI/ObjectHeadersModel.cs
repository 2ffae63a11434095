/*
 * Holds the five header strings edited by the headers form, whether editing is allowed, and an
 * optional object; when Object is null the form fills its boxes from these strings without
 * fetching anything.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class ObjectHeadersModel
    {
        public ObjectHeadersModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        public ObjectHeadersModel(S3Object obj, bool isReadOnly)
            : this(isReadOnly)
        {
            Object = obj;
        }

        public S3Object Object { get; private set; }
        public string ContentType { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string CacheControl { get; set; }
        public string ContentDisposition { get; set; }
        public bool IsReadOnly { get; private set; }
    }
}
