/*
 * Names the three preview modes: hex, text and image.
 */
namespace TalraRo.CloudXplorer.UI
{
    internal enum PreviewMode
    {
        Hex,
        Text,
        Image
    };
}
