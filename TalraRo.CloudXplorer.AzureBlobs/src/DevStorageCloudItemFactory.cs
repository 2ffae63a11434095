/*
 * Reuses every CloudItemFactory conversion unchanged, exported under the dev storage account type.
 */
using TalraRo.CloudXplorer.Common.Storage;
using System.ComponentModel.Composition;

namespace TalraRo.CloudXplorer.AzureBlobs
{
    [global::System.ComponentModel.Composition.Export(typeof(ICloudItemFactory))]
	[ExportMetadata("AccountType", StorageAccountType.AzureDevStorage)]
	public class DevStorageCloudItemFactory : CloudItemFactory
    {
    }
}
