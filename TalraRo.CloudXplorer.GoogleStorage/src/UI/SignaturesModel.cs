/*
 * Holds the item array, as passed in, that SignaturesController turns into URLs.
 */
namespace TalraRo.CloudXplorer.GoogleStorage.UI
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
