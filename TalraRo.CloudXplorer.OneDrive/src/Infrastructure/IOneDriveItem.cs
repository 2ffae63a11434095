using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{
    /// <summary>
    /// Common shape of files and folders in a OneDrive account.
    /// </summary>
    public interface IOneDriveItem
    {
        string Id { get; }
        string Uri { get; }
        string Name { get; }
        IStorageAccount Account { get; }
        Folder Parent { get; }
        object Tag { get; set; }
    }
}
