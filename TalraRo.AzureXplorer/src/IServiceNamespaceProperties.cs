/*
 * Read-only description of a Service Bus namespace (name, service path, issuer credentials),
 * clonable so callers can copy it.
 */
using System;
using System.Reflection;

namespace TalraRo.AzureXplorer
{
    [Obfuscation(Feature = "properties renaming")]
    public interface IServiceNamespaceProperties : ICloneable
    {
        string Name
        {
            get;
        }

        string ServicePath
        {
            get;
        }

        string IssuerName
        {
            get;
        }

        string IssuerSecret
        {
            get;
        }
    }
}
