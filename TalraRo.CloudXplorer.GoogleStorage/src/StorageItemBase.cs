/*
 * Abstract base for storage items that only carries a Tag object set by the caller.
 */
namespace TalraRo.CloudXplorer.GoogleStorage
{
	using TalraRo.CloudXplorer.Common.Infrastructure;
	using TalraRo.CloudXplorer.GoogleStorage.Helpers;
	using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

	public abstract class StorageItemBase
	{
		public object Tag { get; set; }
	}
}
