namespace TalraRo.AzureXplorer.UI
{
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Helpers;

    /// <summary>
    /// Controls the storage account properties dialog.
    /// </summary>
    internal class StorageAccountPropertiesController
    {
        /// <summary>
        /// Gets the model with the account.
        /// </summary>
        public StorageAccountPropertiesModel Model { get; private set; }

        /// <summary>
        /// Creates the controller with an initial empty model.
        /// </summary>
        public StorageAccountPropertiesController(bool isDevStorage)
            : this(null, isDevStorage)
        {
        }

        /// <summary>
        /// Initializes with a specific model.
        /// </summary>
        public StorageAccountPropertiesController(IStorageAccountProperties connection, bool isDevStorage)
        {
            // The connection may be null, which is what the single-argument constructor passes.
            this.Model = new StorageAccountPropertiesModel(connection, isDevStorage);
        }

        /// <summary>
        /// Shows the modal property dialog.
        /// </summary>
        public DialogResult ShowDialog()
        {
           // The form is disposed once the dialog closes, and its result is passed back to the
           // caller.
           using (var f = new StorageAccountPropertiesForm(this))
           {
               return DialogHelper.ShowDialog(f);
           }
        }
    }
}
