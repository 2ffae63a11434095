/*
 * Holds the id and display name shared by OneDrive property classes, and serializes both under the
 * keys "Id" and "Name".
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.OneDrive.Infrastructure
{

    [Serializable]
    public class BaseProperties : ISerializable
    {
        public string Id { get; internal set; }
        public string Name { get; internal set; }

        /// <summary>
        /// Both values are required; null for either throws.
        /// </summary>
        public BaseProperties(string id, string name)
        {
            if (id == null) throw new ArgumentNullException("id");
            if (name == null) throw new ArgumentNullException("name");

            Id = id;
            Name = name;
        }

        /// <summary>
        /// Reads the same keys that GetObjectData writes; subclasses chain to this constructor to
        /// restore them.
        /// </summary>
        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            Id = info.GetString("Id");
            Name = info.GetString("Name");
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Virtual so that subclasses can call it and then add their own values.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue("Name", Name);
        }
    }
}
