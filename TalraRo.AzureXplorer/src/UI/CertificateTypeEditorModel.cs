/*
 * Wraps the certificate being edited. A null argument becomes a new empty SubscriptionCertificate,
 * so Certificate is never null.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class CertificateTypeEditorModel
    {
        public SubscriptionCertificate Certificate
        {
            get;
            private set;
        }

        public CertificateTypeEditorModel(SubscriptionCertificate certificate)
        {
            Certificate = certificate ?? new SubscriptionCertificate();
        }
    }
}
