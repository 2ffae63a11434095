/*
 * Plain holder for four settable strings (content type, encoding, language and cache control) with
 * no validation or logic; each property starts null.
 */
namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class AdvancedBlobPropertiesModel
    {
        public string ContentType { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string CacheControl { get; set; }
    }
}
