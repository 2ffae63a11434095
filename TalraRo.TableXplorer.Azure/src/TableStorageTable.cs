/*
 * Entity type for a table's name record, keyed by TableName for the data service client. The
 * context resolves payload type names that end in "Entity" or equal "Table" to this class.
 */
using System;
using System.Data.Services.Common;

namespace TalraRo.TableXplorer.Azure
{
    [Serializable]
    [DataServiceKey("TableName")]
    public class TableStorageTable
    {
        public TableStorageTable()
        {
        }

        public TableStorageTable(string name)
        {
            this.TableName = name;
        }

        public string TableName { get; set; }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            var table = obj as TableStorageTable;
            if (table == null)
            {
                return false;
            }

            // Case-sensitive, culture-aware comparison, so "Orders" and "orders" count as
            // different tables.
            return string.Compare(TableName, table.TableName, StringComparison.CurrentCulture) == 0;
        }

        public override int GetHashCode()
        {
            return TableName.GetHashCode();
        }
    }
}
