using System;
using System.Xml.Serialization;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// The type of an EntityProperty.
    /// </summary>
    [Serializable]
    public enum EntityPropertyType
    {
        /// <summary>
        /// A string.
        /// </summary>
        String,
        /// <summary>
        /// A 32-bit integer.
        /// </summary>
        Int32,
        /// <summary>
        /// A 64-bit integer.
        /// </summary>
        Int64,
        /// <summary>
        /// A Guid.
        /// </summary>
        Guid,
        /// <summary>
        /// A double-precision floating point.
        /// </summary>
        Double,
        /// <summary>
        /// A DateTime
        /// </summary>
        DateTime,
        /// <summary>
        /// A boolean.
        /// </summary>
        Boolean,
        /// <summary>
        /// Binary data.
        /// </summary>
        Binary
    }
}
