/*
 * Holds the fixed starting Source and the Target from the dialog's latest selection.
 */
namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    class BrowseFolderModel
    {
        public object Target { get; set; }
        public object Source { get; private set; }

        public BrowseFolderModel(object source)
        {
            Source = source;
        }
    }
}
