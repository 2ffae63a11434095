/*
 * Gives every item a free-form Tag object that callers can attach and read back.
 */
namespace TalraRo.CloudXplorer.GoogleDrive
{
    using TalraRo.CloudXplorer.Common.Storage;

    public abstract class StorageItemBase
    {
        #region Properties

        public object Tag
        { 
            get; set;
        }

        #endregion
    }
}
