using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Common.Storage;

namespace TalraRo.TableXplorer.Azure.UI
{
    /// <summary>
    /// The entity the edit dialog works on; a null entity means a new one. After a save it holds
    /// the saved entity, and null after a delete.
    /// </summary>
    internal class EditEntityModel
    {
        public EditEntityModel(IStorageAccount account, string tableName, TableEntity entity)
        {
            Account = account;
            TableName = tableName;
            Entity = entity;
            IsNew = entity == null;
        }

        public IStorageAccount Account { get; private set; }

        public string TableName { get; private set; }

        public bool IsNew { get; private set; }

        public TableEntity Entity { get; set; }
    }
}
