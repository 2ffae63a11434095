/*
 * Describes a Google Drive item: its identifiers, name, owning storage account, parent folder and
 * a caller-set tag.
 */
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure {
    public interface IGoogleDriveItem {
        string Id { get; }
        string Uri { get; }
        string Name { get; }
        IStorageAccount Account { get; }
        Folder Parent { get; }
        /// <summary>
        /// The only writable member, and typed as object, so it can hold any value.
        /// </summary>
        object Tag { get; set; }
    }
}
