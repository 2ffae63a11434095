/*
 * Holds one table row in memory: partition and row keys, ETag, timestamp, and a name-keyed
 * property dictionary created on first access. Equality and hashing use only the two keys, so
 * instances whose properties or ETags differ still compare equal. Assign and Clone rebuild every
 * property as a new TableEntityProperty, but the values are assigned as-is, so a reference-type
 * value such as a byte array is shared between both entities.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;


namespace TalraRo.TableXplorer.Azure.Infrastructure
{
    [Serializable]
    class TableEntity : ICloneable
    {
        private Dictionary<string, TableEntityProperty> m_properties;        

        public Dictionary<string, TableEntityProperty> Properties
        {
            get
            {
                if (this.m_properties == null)
                {
                    // Created lazily on first access; the current-culture comparer is case
                    // sensitive, so Name and name are two separate properties.
                    this.m_properties = new Dictionary<string, TableEntityProperty>(StringComparer.CurrentCulture);
                }
                return this.m_properties;
            }
        }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// PartitionKey is like a folder name
        /// For more information on partitions, see 
        /// http://www.windowsazure.com/en-us/develop/net/how-to-guides/table-services/#structure
        /// </summary>
        public string PartitionKey { get; set; }

        /// <summary>
        /// RowKey is like a file name within a folder (or table within a partition).
        /// The combination of PartititionKey and RowKey must be unique
        /// </summary>
        public string RowKey { get; set; }

        /// <summary>
        /// A concurrency identifier
        /// </summary>
        public string ETag { get; set; }

        public TableEntity()
        {
        }

        public TableEntity(string partitionKey, string rowKey)
            : this()
        {
            this.PartitionKey = partitionKey;
            this.RowKey = rowKey;
        }

        public IEnumerable<TableEntityProperty> GetProperties()
        {
            // Returns a snapshot list, so callers may add or remove properties while iterating the
            // result.
            return Properties.Values.ToList();
        }

        public void RemoveProperty(TableEntityProperty property)
        {
            Properties.Remove(property.Name);
        }

        public void AddProperty(TableEntityProperty property)
        {
            // A name already present is replaced rather than causing an exception.
            this.Properties[property.Name] = property;
        }

        public bool HasProperty(string propertyName)
        {
            return this.Properties.ContainsKey(propertyName);
        }

        public TableEntityProperty GetProperty(string propertyName)
        {
            TableEntityProperty property;
            if (this.Properties.TryGetValue(propertyName, out property))
            {
                return property;
            }
            return null;
        }

        /// <summary>
        /// Overwrites all state from entity; properties are cleared first, so any property absent
        /// in the source is removed here.
        /// </summary>
        public void Assign(TableEntity entity)
        {
            PartitionKey = entity.PartitionKey;
            RowKey = entity.RowKey;
            Timestamp = entity.Timestamp;
            ETag = entity.ETag;
            Properties.Clear();
            foreach (var property in entity.GetProperties())
            {
                AddProperty(new TableEntityProperty(property.Name)
                                {
                                    Type = property.Type,
                                    Value = property.Value
                                });
            }
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            TableEntity entity = obj as TableEntity;
            if (entity == null)
            {
                return false;
            }

            return PartitionKey == entity.PartitionKey &&
                   RowKey == entity.RowKey;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "PartitionKey:{0} - RowKey:{1}",
                PartitionKey, RowKey);
        }

        /// <summary>
        /// A null PartitionKey falls back to the object's default hash. A null or empty RowKey
        /// hashes by PartitionKey alone, so keys "a" and "" give "a".GetHashCode().
        /// </summary>
        public override int GetHashCode()
        {
            // Make sure PartitonKey/RowKey is not null, this is really only for robustness
            if (PartitionKey == null)
            {
                return base.GetHashCode();
            }

            if (!string.IsNullOrEmpty(RowKey))
            {
                return PartitionKey.GetHashCode() ^ RowKey.GetHashCode();
            }
            return PartitionKey.GetHashCode();
        }

        public object Clone()
        {
            var clone = new TableEntity
                            {
                                ETag = this.ETag,
                                PartitionKey = this.PartitionKey,
                                RowKey = this.RowKey,
                                Timestamp = this.Timestamp
                            };
            foreach (var property in Properties.Values)
            {
                clone.AddProperty(new TableEntityProperty(property.Name) { Type = property.Type, Value = property.Value });
            }
            return clone;
        }
    }
}
