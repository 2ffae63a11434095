/*
 * Base type that gives each storage item a settable Tag object.
 */
namespace TalraRo.CloudXplorer.AzureFiles
{
  public abstract class StorageItemBase
  {
    public object Tag { get; set; }
  }
}
