/*
 * A serializable property bag holding an item's non-null Name, which ToString also returns;
 * GetObjectData and the protected constructor store and read it under the key "Name", and
 * subclasses extend both.
 */
using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    [Serializable]
    public class BaseProperties : ISerializable
    {
        public string Name { get; internal set; }

        public BaseProperties(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
        }

        protected BaseProperties(SerializationInfo info, StreamingContext context)
        {
            this.Name = info.GetString("Name");
        }

        public override string ToString()
        {
            return this.Name;
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Name", this.Name);
        }
    }
}
