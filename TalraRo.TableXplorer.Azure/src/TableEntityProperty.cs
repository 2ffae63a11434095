using System;
using TalraRo.TableXplorer.Common;

namespace TalraRo.TableXplorer.Azure
{
    /// <summary>
    /// Defines an Azure table storage entity property.
    /// </summary>
    [Serializable]
    public class TableEntityProperty : ITableEntityProperty
    {
        /// <summary>
        /// Create an empty entity property.
        /// </summary>
        public TableEntityProperty()
        {
        }

        /// <summary>
        /// The data type.
        /// </summary>
        public EntityPropertyType Type { get; set; }

        /// <summary>
        /// The property name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The property value.
        /// </summary>
        public object Value { get; set; }
    }
}
