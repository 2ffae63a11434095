/*
 * Holds the browser's fixed starting source and, as Target, the Tag of the last selected node.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
{
    internal class BrowseFolderModel
    {
        public object Target { get; set; }

        public object Source { get; private set; }

        public BrowseFolderModel(object source)
        {
            Source = source;
        }
    }
}
