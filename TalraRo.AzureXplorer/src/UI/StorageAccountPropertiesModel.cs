/*
 * Wraps the storage account settings that the properties form binds into its property grid as
 * Connection. A null connection is replaced by fresh default properties, dev-storage or regular
 * depending on isDevStorage.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI {
    [Obfuscation(Feature = "properties renaming")]
    internal class StorageAccountPropertiesModel {

        public IStorageAccountProperties Connection { get; private set; }

        public StorageAccountPropertiesModel(IStorageAccountProperties connection, bool isDevStorage) {

            if (connection == null) {
                connection = isDevStorage ? (IStorageAccountProperties)new DevStorageAccountProperties() : new StorageAccountProperties();
            }
            
            Connection = connection;
        }
    }
}
