/*
 * Turns an object graph into a Base64 string with BinaryFormatter and turns such a string back
 * into objects, so values can be stored as text. Deserialize(Serialize(x)) rebuilds an equal
 * graph, provided every type in it is marked serializable and can still be loaded when it is read
 * back.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace TalraRo.AzureXplorer.Helpers
{
    internal class SerializationHelper
    {
        public static string Serialize(object value)
        {
            using(MemoryStream serializationStream = new MemoryStream())
            {
                BinaryFormatter serializer = new BinaryFormatter();

                // Throws SerializationException if any object in the graph is not marked
                // serializable.
                serializer.Serialize(serializationStream, value);

                return Convert.ToBase64String(serializationStream.ToArray());
            }
        }

        public static object Deserialize(string value)
        {
            // A null or empty string means nothing was stored, so it yields null rather than a
            // FormatException.
            if(string.IsNullOrEmpty(value))
                return null;

            // Text that is not valid Base64 throws FormatException here, before any
            // deserialization starts.
            byte[] serializationData = Convert.FromBase64String(value);

            using (MemoryStream serializationStream = new MemoryStream(serializationData)) 
            {
                BinaryFormatter deserializer = new BinaryFormatter()
                                                   {
                                                       Binder = new AzureXplorerSerializationBinder()
                                                   };

                return deserializer.Deserialize(serializationStream);
            }
        }

        class AzureXplorerSerializationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // Rejoins the names into an assembly-qualified form such as "Ns.Type, Asm,
                // Version=..." and resolves it; Type.GetType returns null when the type cannot be
                // found.
                return Type.GetType(string.Format(CultureInfo.InvariantCulture,
                                 "{0}, {1}", typeName, assemblyName));
            }
        }
    }
}
