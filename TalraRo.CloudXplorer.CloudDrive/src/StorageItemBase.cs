/*
 * Base for the item wrappers, giving each a free-form Tag slot.
 */
namespace TalraRo.CloudXplorer.CloudDrive
{
    public abstract class StorageItemBase
    {
        public object Tag { get; set; }
    }
}
