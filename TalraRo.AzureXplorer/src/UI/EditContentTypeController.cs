/*
 * Creates the model for editing one file extension's content type, prefilled with the given
 * extension and content type.
 */
namespace TalraRo.AzureXplorer.UI
{
    internal class EditContentTypeController
    {
        public EditContentTypeModel Model { get; private set; }

        public EditContentTypeController(string extension, string contentType)
        {
            this.Model = new EditContentTypeModel()
                             {
                                 Extension = extension,
                                 ContentType = contentType
                             };
        }
    }
}
