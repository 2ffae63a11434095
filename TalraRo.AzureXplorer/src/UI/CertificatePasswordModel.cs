using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CertificatePasswordModel
    {
        public string Password { get; set; }
    }
}
