/*
 * Abstract base that gives storage items a free-form Tag object.
 */
namespace TalraRo.CloudXplorer.AzureBlobs
{
    public abstract class StorageItemBase
    {
        public object Tag
        {
            get;
            set;
        }
    }
}
