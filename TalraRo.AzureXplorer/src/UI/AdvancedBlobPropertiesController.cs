namespace TalraRo.AzureXplorer.UI
{
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Helpers;

    /// <summary>
    /// Controller to handle the <see cref="AdvancedBlobPropertiesModel"/>.
    /// </summary>
    internal class AdvancedBlobPropertiesController
    {
        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        /// <value>The model.</value>
        public AdvancedBlobPropertiesModel Model { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AdvancedBlobPropertiesController"/> class.
        /// </summary>
        /// <param name="contentType">Type of the content.</param>
        /// <param name="contentEncoding">Content encoding.</param>
        /// <param name="contentLanguage">Content language.</param>
        /// <param name="cacheControl">The cache control.</param>
        public AdvancedBlobPropertiesController(string contentType, string contentEncoding, string contentLanguage, string cacheControl)
        {
            // The model is seeded with the current header values as passed in; nulls pass through
            // unchanged.
            this.Model = new AdvancedBlobPropertiesModel
            {
                ContentType = contentType,
                ContentEncoding = contentEncoding,
                ContentLanguage = contentLanguage,
                CacheControl = cacheControl
            };
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        /// <param name="owner">Owner of the dialog.</param>
        /// <returns>The dialog result.</returns>
        public DialogResult ShowDialog(IWin32Window owner)
        {
            // The result is taken before the form is disposed. The model stays on this controller
            // and can still be read after the dialog closes.
            using (var dlg = new AdvancedBlobPropertiesForm(this))
            {
                return DialogHelper.ShowDialog(owner, dlg);
            }
        }
    }
}
