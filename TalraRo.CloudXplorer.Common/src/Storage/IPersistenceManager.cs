using System.Collections.Generic;
using System.Xml;

namespace TalraRo.CloudXplorer.Common.Storage
{
	/// <summary>Writes and reads back a provider's items (favorites.xml).</summary>
	public interface IPersistenceManager
	{
		void Persist(XmlWriter writer, IEnumerable<ICloudItem> items);

		IEnumerable<ICloudItem> UnPersist(XmlNode node);
	}
}
