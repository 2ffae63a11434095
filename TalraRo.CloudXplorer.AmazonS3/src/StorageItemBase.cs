/*
 * Base class giving each S3 item a free-form Tag slot for attached data.
 */
namespace TalraRo.CloudXplorer.AmazonS3
{
    public abstract class StorageItemBase
    {
        public object Tag { get; set; }
    }
}
