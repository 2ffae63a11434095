using System.Xml;
using TalraRo.CloudXplorer.Common.Storage;

namespace TalraRo.CloudXplorer.Common.Auth
{
	/// <summary>A provider's sign-in state, kept in auth.xml.</summary>
	public interface IAuthManager
	{
		StorageAccountType AccountType { get; }

		void Persist(XmlWriter writer);

		void UnPersist(XmlNode node);
	}

	/// <summary>Loads and saves the sign-in state of every provider (auth.xml).</summary>
	public interface IAuthContextManager
	{
		void Load();

		void Save();
	}
}
