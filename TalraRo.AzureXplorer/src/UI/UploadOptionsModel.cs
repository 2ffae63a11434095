/*
 * Holds upload options; compression is on unless turned off.
 */
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class UploadOptionsModel
    {
        public bool Compress { get; set; }

        public UploadOptionsModel()
        {
            Compress = true;
        }
    }
}
