namespace TalraRo.AzureXplorer.Services.TableService
{
    using System;

    /// <summary>
    /// Represents an entity property.
    /// </summary>
    [Serializable]
    public class TableEntityProperty
    {
        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        public EntityPropertyType Type { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public object Value { get; set; }
    }
}
