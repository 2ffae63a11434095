/*
 * Serializable base holding an Id and a required Name. GetObjectData writes both under the keys
 * "Id" and "Name", and the protected constructor reads them back. Derived types override
 * GetObjectData and chain to it.
 */
using System;
using System.Runtime.Serialization;
using System.Text;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
	[Serializable]
	public class BaseProperties : ISerializable
	{
	    public string Id { get; set; }

	    public string Name { get; internal set; }

	    /// <summary>
	    /// Name must not be null, but Id may stay unset.
	    /// </summary>
	    public BaseProperties(string name)
	    {
	        if (name == null)
	        {
	            throw new ArgumentNullException("name");
	        }
	        Name = name;
	    }

	    protected BaseProperties(SerializationInfo info, StreamingContext context)
		{
			Id = info.GetString("Id");
			Name = info.GetString("Name");
		}

		public override string ToString()
		{
			return Name;
		}

		virtual public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", Id);
			info.AddValue("Name", Name);
		}
	}
}
