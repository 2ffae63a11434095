/*
 * Holds an object name, method and signature as three settable strings with no behavior.
 */
using System.Reflection;

namespace TalraRo.CloudXplorer.WindowsAzure.UI
{
  [Obfuscation(Feature = "properties renaming")]
  internal class SharedAccessSignatureContainer
  {
    public string ObjectName { get; set; }
    public string Method { get; set; }
    public string Signature { get; set; }
  }
}
