/*
 * Holds the account, table name and entity that an entity editor works on. Only the entity can be
 * replaced after construction; the account and table name stay fixed.
 */
namespace TalraRo.TableXplorer.SimpleDB.UI
{
    using TalraRo.TableXplorer.Common.Storage;
    using TalraRo.TableXplorer.SimpleDB.Infrastructure;

    internal class EditEntityModel
    {
        public string TableName { get; private set; }

        public TableEntity Entity { get; set; }

        public IStorageAccount Account { get; private set; } 

        public EditEntityModel(IStorageAccount account, string tableName, TableEntity entity)
        {
            this.Entity = entity;
            this.Account = account;
            this.TableName = tableName;
        }
    }
}
