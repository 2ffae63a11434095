/*
 * Builds an AdvancedBlobPropertiesModel from the five blob header values and the read-only flag it
 * is given. AdvancedBlobPropertiesForm fills its text boxes from this model on load and writes
 * edited values back into it on OK.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
    internal sealed class AdvancedBlobPropertiesController
    {
        #region Public Contructors

        public AdvancedBlobPropertiesController(string contentType, string contentEncoding, string contentLanguage, string cacheControl, string contentDisposition, bool isReadOnly)
        {
            Model = new AdvancedBlobPropertiesModel(isReadOnly)
                        {
                            ContentType = contentType,
                            ContentEncoding = contentEncoding,
                            ContentLanguage = contentLanguage,
                            CacheControl = cacheControl,
                            ContentDisposition = contentDisposition
                        };
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// This is the model the form reads when it loads and overwrites when OK is clicked.
        /// </summary>
        public AdvancedBlobPropertiesModel Model { get; set; }

        #endregion
    }
}
