using System;
using System.Collections.Generic;
using System.Data.Services.Common;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// The Azure table storage PartitionKey and RowKey of a database entity.
    /// </summary>
    [DataServiceKey("PartitionKey", "RowKey")]
    [Serializable]
    public class TableEntity : ITableEntity
    {
        /// <summary>
        /// Created lazily on first read, so Properties never returns null. There is no setter, so
        /// callers change the list in place.
        /// </summary>
        private IList<ITableEntityProperty> _properties;

        /// <summary>
        /// Create a new TableEntity.
        /// </summary>
        public TableEntity(string partitionKey, string rowKey)
        {
            PartitionKey = partitionKey;
            RowKey = rowKey;
        }

        /// <summary>
        /// Create an empty TableEntity.
        /// </summary>
        public TableEntity()
        {
        }

        /// <summary>
        /// A collection of entity properties.
        /// </summary>
        public IList<ITableEntityProperty> Properties
        {
            get
            {
                if (_properties == null)
                {
                    _properties = new List<ITableEntityProperty>();
                }
                return _properties;
            }
        }

        /// <summary>
        /// The timestamp indicating the last time the entity was edited in the database.
        /// </summary>
        public DateTime Timestamp { get; set; }

        /// <summary>
        /// The PartitionKey.
        /// </summary>
        public string PartitionKey { get; set; }

        /// <summary>
        /// The RowKey.
        /// </summary>
        public string RowKey { get; set; }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            // The `is` check also admits subclasses.
            if (obj == null || !(obj is TableEntity))
            {
                return false;
            }

            var entity = (TableEntity) obj;
            // Only the two key fields count, matching the DataServiceKey pair; Timestamp and
            // Properties are ignored.
            return (PartitionKey == entity.PartitionKey &&
                    RowKey == entity.RowKey);
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            return string.Format("TableEntity: PartitionKey = {0}, RowKey = {1}", PartitionKey, RowKey);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current Object.</returns>
        public override int GetHashCode()
        {
            // With no partition key, the hash falls back to the object's own identity.
            if (PartitionKey == null)
            {
                return base.GetHashCode();
            }

            // An empty RowKey hashes the same as a null one. For example, ("p", "") and ("p",
            // null) both hash as "p".GetHashCode().
            if (!String.IsNullOrEmpty(RowKey))
            {
                return PartitionKey.GetHashCode() ^ RowKey.GetHashCode();
            }

            return PartitionKey.GetHashCode();
        }
    }
}
