namespace TalraRo.AzureXplorer.Services.TableService
{
    using System.Data.Services.Common;

    /// <summary>
    /// A table as the Tables feed lists it.
    /// </summary>
    [DataServiceKey("TableName")]
    public class TableStorageTable
    {
        public TableStorageTable()
        {
        }

        public TableStorageTable(string name)
        {
            TableName = name;
        }

        public string TableName { get; set; }
    }
}
