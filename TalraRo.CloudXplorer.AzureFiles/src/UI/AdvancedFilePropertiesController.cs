/*
 * Builds an AdvancedFilePropertiesModel from a file's content header values and its read-only
 * flag, and exposes it as Model.
 */
namespace TalraRo.CloudXplorer.AzureFiles.UI
{
    internal class AdvancedFilePropertiesController
    {
        public AdvancedFilePropertiesModel Model { get; set; }

        public AdvancedFilePropertiesController(string contentType, string contentEncoding,
            string contentLanguage, string cacheControl,
            string contentDisposition, bool isReadOnly)
        {
            // The read-only flag goes to the model's constructor. The five header strings are
            // copied as given, nulls included.
            Model = new AdvancedFilePropertiesModel(isReadOnly)
            {
                ContentType = contentType,
                ContentEncoding = contentEncoding,
                ContentLanguage = contentLanguage,
                CacheControl = cacheControl,
                ContentDisposition = contentDisposition
            };
        }
    }
}
