/*
 * Abstract base that gives each storage item a free-form Tag.
 */
namespace TalraRo.CloudXplorer.BackBlaze
{
	public abstract class StorageItemBase
	{
		public object Tag { get; set; }
	}
}
