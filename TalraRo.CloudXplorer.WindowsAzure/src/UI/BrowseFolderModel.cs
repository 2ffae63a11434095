/*
 * Holds one untyped Target object and has no behaviour of its own.
 */
namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    class BrowseFolderModel
    {
        public object Target { get; set; }
    }
}
