/*
 * Holds the item array that SignaturesController reads.
 */
namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class SignaturesModel
    {
        public object[] Items { get; private set; }

        public SignaturesModel(object[] items)
        {
            Items = items;
        }
    }
}
