/*
 * Shared base giving OneDrive items a settable, untyped Tag object.
 */
namespace TalraRo.CloudXplorer.OneDrive
{
    public abstract class StorageItemBase
    {
        public object Tag { get; set; }
    }
}
