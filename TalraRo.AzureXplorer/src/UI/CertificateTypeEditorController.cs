using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.UI
{
    /// <summary>
    /// Edits a copy of a subscription's certificate reference in its form (View).
    /// </summary>
    internal class CertificateTypeEditorController
    {
        public CertificateTypeEditorModel Model { get; private set; }

        public CertificateTypeEditorForm View { get; private set; }

        public CertificateTypeEditorController(object value)
        {
            var certificate = value as SubscriptionCertificate;
            this.Model = new CertificateTypeEditorModel(certificate == null ? null : (SubscriptionCertificate)certificate.Clone());
            this.View = new CertificateTypeEditorForm(this);
        }
    }
}
