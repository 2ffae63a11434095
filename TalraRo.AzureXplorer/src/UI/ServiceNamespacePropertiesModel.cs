/*
 * Wraps service namespace properties for the UI. When given null it substitutes a new
 * ServiceNamespaceProperties, so ServiceNamespace is never null after construction.
 */
using TalraRo.AzureXplorer.Azure;
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class ServiceNamespacePropertiesModel
    {
        public IServiceNamespaceProperties ServiceNamespace { get; private set; }

        public ServiceNamespacePropertiesModel(IServiceNamespaceProperties properties)
        {
            if (properties == null)
                properties = new ServiceNamespaceProperties();

            this.ServiceNamespace = properties;
        }
    }
}
