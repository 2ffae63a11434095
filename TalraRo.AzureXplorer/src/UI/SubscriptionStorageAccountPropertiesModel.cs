/*
 * Holds one subscription storage account, fixed at construction; its properties and a string key
 * pair are filled in later through the setters.
 */
namespace TalraRo.AzureXplorer.UI {
  using System.Collections.Generic;
  using TalraRo.AzureXplorer.Services.ManagementService;

  [System.Reflection.Obfuscation(Feature = "properties renaming")]
  class SubscriptionStorageAccountPropertiesModel {
    public SubscriptionStorageAccount StorageAccount { get; private set; }
    public SubscriptionStorageAccountProperties Properties { get; set; }
    public KeyValuePair<string, string> Keys { get; set; }

    public SubscriptionStorageAccountPropertiesModel(SubscriptionStorageAccount storageAccount) {
      this.StorageAccount = storageAccount;
    }
  }
}
