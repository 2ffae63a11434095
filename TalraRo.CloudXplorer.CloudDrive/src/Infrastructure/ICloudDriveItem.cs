/*
 * Declares what a cloud drive item exposes: its address, name, storage account, parent folder and
 * a settable tag.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
    public interface ICloudDriveItem
    {
        string Uri { get; }

        string Name { get; }

        IStorageAccount Account { get; }

        Folder Parent { get; }

        /// <summary>
        /// This is the only writable member, and it can hold any object a caller attaches.
        /// </summary>
        object Tag { get; set; }
    }
}
