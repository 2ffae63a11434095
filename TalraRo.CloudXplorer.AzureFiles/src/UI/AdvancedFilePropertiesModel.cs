/*
 * Holds the five content header values for the advanced properties dialog and a read-only flag.
 */
namespace TalraRo.CloudXplorer.AzureFiles.UI {
    internal class AdvancedFilePropertiesModel {
        public string ContentType { get; set; }
        public string ContentEncoding { get; set; }
        public string ContentLanguage { get; set; }
        public string CacheControl { get; set; }
        public string ContentDisposition { get; set; }
        /// <summary>
        /// Set only in the constructor. When it is true, the form locks its boxes and ignores OK.
        /// </summary>
        public bool IsReadOnly { get; private set; }

        public AdvancedFilePropertiesModel(bool isReadOnly) {
            this.IsReadOnly = isReadOnly;
        }
    }
}
