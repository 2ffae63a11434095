/*
 * Carries one grid row, pairing an object name with its generated signature.
 */
namespace TalraRo.CloudXplorer.AzureBlobs.UI
{
  internal class ServiceSharedAccessSignatureContainer
  {
    public string ObjectName { get; set; }

    public string Signature { get; set; }
  }
}
