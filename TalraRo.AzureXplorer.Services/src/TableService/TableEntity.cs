namespace TalraRo.AzureXplorer.Services.TableService
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Common;

    /// <summary>
    /// A table entity: its keys and timestamp, and its other properties as a typed list that the
    /// context reads and writes (TableStorageDataServiceContext).
    /// </summary>
    [Serializable]
    [DataServiceKey("PartitionKey", "RowKey")]
    public class TableEntity
    {
        private readonly List<TableEntityProperty> properties = new List<TableEntityProperty>();

        public string PartitionKey { get; set; }

        public string RowKey { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Read only, so the data service context leaves it out of the entity's own properties.
        /// </summary>
        public List<TableEntityProperty> Properties
        {
            get { return properties; }
        }
    }
}
