/*
 * Describes an entry in a file share: its URI, name, share, parent folder and a settable tag.
 */
namespace TalraRo.CloudXplorer.AzureFiles.Infrastructure
{
    public interface IFileItem
    {
        string Uri { get; }
        string Name { get; }
        Share Share { get; }
        Folder Parent { get; }

        object Tag { get; set; }
    }
}
