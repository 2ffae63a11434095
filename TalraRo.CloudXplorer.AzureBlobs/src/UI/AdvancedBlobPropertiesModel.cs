/*
 * Holds the five blob header strings the advanced properties dialog edits, plus a read-only flag
 * fixed at construction. On OK the form overwrites each string with null for an untouched field or
 * with trimmed text for an edited one.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal sealed class AdvancedBlobPropertiesModel
    {
        #region Public Contructors

        public AdvancedBlobPropertiesModel(bool isReadOnly)
        {
            IsReadOnly = isReadOnly;
        }

        #endregion

        #region Public Properties

        public string ContentType { get; set; }

        public string ContentEncoding { get; set; }

        public string ContentLanguage { get; set; }

        public string CacheControl { get; set; }

        public string ContentDisposition { get; set; }

        public bool IsReadOnly { get; private set; }

        #endregion
    }
}
