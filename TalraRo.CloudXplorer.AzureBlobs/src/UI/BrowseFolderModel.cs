/*
 * Holds the Tag of the node last selected in the folder browser.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal class BrowseFolderModel
    {
        public object Target { get; set; }
    }
}
