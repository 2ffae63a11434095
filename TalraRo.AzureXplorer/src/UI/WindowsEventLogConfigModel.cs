using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class WindowsEventLogConfigModel
    {
        /// <summary>
        /// The event log source to collect, e.g. "System!*".
        /// </summary>
        public string DataSource { get; set; }
    }
}
