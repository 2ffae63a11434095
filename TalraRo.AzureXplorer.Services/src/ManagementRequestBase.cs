/*
 * Attaches a client certificate to a management request. The certificate comes either from a
 * Windows certificate store, found by thumbprint, or from a file path. Failures are turned into a
 * CertificateNotFoundOrInvalid client error. Request builders such as SqlAzureRequest call this
 * after creating each request.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services
{
    internal abstract class ManagementRequestBase
    {
        protected static void AddRequestCertificate(HttpWebRequest request, SubscriptionCertificate cert)
        {
            try
            {
                X509Certificate certificate;

                if (cert.IsStoreCertificate)
                {
                    var store = new X509Store(cert.StoreName, cert.StoreLocation);
                    // OpenExistingOnly makes a missing store an error instead of creating it.
                    store.Open(OpenFlags.OpenExistingOnly);

                    try
                    {
                        // Passing false for validOnly lets expired or untrusted certificates match
                        // too. When several certificates match, the first one is used.
                        certificate =
                            store.Certificates
                                 .Find(X509FindType.FindByThumbprint, cert.Thumbprint, false)
                                 .Cast<X509Certificate>()
                                 .FirstOrDefault();

                        if (certificate == null)
                            throw new AzureClientException(AzureErrorCode.CertificateNotFoundOrInvalid,
                                                           Resources.Error_CertificateNotFoundOrInvalid);
                    }
                    finally
                    {
                        store.Close();
                    }
                }
                else
                {
                    // The file at cert.Path is loaded without a password.
                    certificate = new X509Certificate2(cert.Path);
                }

                request.ClientCertificates.Add(certificate);
            }
            catch (Exception ex)
            {
                // Exceptions that ExceptionHelper counts as critical are rethrown unchanged. Any
                // other exception, including the not-found error thrown above, leaves as a
                // CertificateNotFoundOrInvalid error wrapping the original.
                if (ExceptionHelper.IsExceptionCritical(ex))
                    throw;
                throw new AzureClientException(AzureErrorCode.CertificateNotFoundOrInvalid,
                                               Resources.Error_CertificateNotFoundOrInvalid, default(HttpStatusCode), null, ex);
            }
        }
    }
}
