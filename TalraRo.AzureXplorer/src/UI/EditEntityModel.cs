/*
 * Holds the storage account, table name and entity being edited. A null entity marks a new entity,
 * and CreateEntity then supplies an empty TableEntity to fill.
 */
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.UI
{
    [System.Reflection.Obfuscation(Feature = "properties renaming")]
    internal class EditEntityModel
    {
        public string TableName { get; private set; }
        public bool IsNew { get; private set; }
        public TableEntity Entity { get; private set; }
        public IStorageAccount Account { get; private set; }

        public EditEntityModel(IStorageAccount account, string tableName, TableEntity entity)
        {
            Entity = entity;
            IsNew = entity == null;
            Account = account;
            TableName = tableName;
        }

        /// <summary>
        /// IsNew is not touched here, so it stays true after the empty entity replaces null.
        /// </summary>
        public void CreateEntity()
        {
            Entity = new TableEntity();
        }
    }
}
