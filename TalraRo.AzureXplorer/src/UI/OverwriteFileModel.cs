/*
 * A plain settable model for an overwrite choice: a destination and a source of any type, plus
 * ApplyToAll and Snapshot flags.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System.Reflection;

    [Obfuscation(Feature = "properties renaming", Exclude = true)]
    internal class OverwriteFileModel
    {
        public object Destination { get; set; }

        public object Source { get; set; }

        public bool ApplyToAll { get; set; }

        public bool Snapshot { get; set; }
    }
}
