/*
 * Holds a hosted service and a bindable list of its certificates. SetCertificates replaces the
 * list's contents in one batch, so bound controls refresh once instead of once per item.
 */
using System.Collections.Generic;
using TalraRo.AzureXplorer.Services.ManagementService;
using System.ComponentModel;
using System.Reflection;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class ManageCertificatesModel
    {
        public HostedService HostedService { get; private set; }
        public BindingList<HostedServiceCertificate> Certificates { get; private set; }

        public ManageCertificatesModel(HostedService hostedService)
        {
            HostedService = hostedService;
            Certificates = new BindingList<HostedServiceCertificate>();
        }

        public void SetCertificates(IEnumerable<HostedServiceCertificate> certificates)
        {
            // A null sequence just empties the list.
            if (certificates == null)
            {
                Certificates.Clear();
                return;
            }

            // Per-item notifications are suspended during the refill. The finally block turns them
            // back on and raises a single reset. It does so even if enumerating the source throws
            // partway, in which case the list holds only the items added so far.
            Certificates.RaiseListChangedEvents = false;
            try
            {
                Certificates.Clear();
                foreach (var cert in certificates)
                {
                    Certificates.Add(cert);
                }
            }
            finally
            {
                Certificates.RaiseListChangedEvents = true;
                Certificates.ResetBindings();
            }
        }
    }
}
