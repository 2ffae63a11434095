using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CreateTableModel
    {
        public IStorageAccountProperties AccountProperties { get; private set; }

        /// <summary>
        /// The name of the created table; null until creation succeeds.
        /// </summary>
        public string Table { get; set; }

        public CreateTableModel(IStorageAccountProperties properties)
        {
            this.AccountProperties = properties;
        }
    }
}
