/*
 * Holds a file extension and a content type as two settable strings, both null until set.
 */
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class EditContentTypeModel
    {
        #region Properties

        public string Extension { get; set; }

        public string ContentType { get; set; }

        #endregion
    }
}
