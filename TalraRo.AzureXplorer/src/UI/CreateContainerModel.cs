/*
 * Pairs the storage account a new container belongs to, which is fixed at construction, with a
 * Container that callers set and that stays null until then.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CreateContainerModel
    {
        #region Properties

        public IStorageAccountProperties AccountProperties { get; private set; }

        public Container Container { get; set; }

        #endregion

        #region Constructors

        public CreateContainerModel(IStorageAccountProperties properties)
        {
            AccountProperties = properties;
        }

        #endregion
    }
}
