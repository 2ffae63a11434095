/*
 * Lists, uploads and deletes the certificates of the hosted service held by
 * ManageCertificatesModel, and shows the form that drives these actions. Each operation runs its
 * service call on a BackgroundWorker thread and changes Model.Certificates only in the completion
 * handler, and only when no error occurred, so the local list follows successful service calls.
 * The completion handler then passes the error, or null, to the caller's callback, which is
 * invoked without a null check and so must not be null.
 */
namespace TalraRo.AzureXplorer.UI
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.Windows.Forms;
    using TalraRo.AzureXplorer.Helpers;
    using TalraRo.AzureXplorer.Services.ManagementService;

    /// <summary>
    /// Controller to manage the <see cref="ManageCertificatesModel"/>.
    /// </summary>
    internal class ManageCertificatesController
    {
        /// <summary>
        /// Gets the model.
        /// </summary>
        /// <value>The model.</value>
        public ManageCertificatesModel Model { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManageCertificatesController"/> class.
        /// </summary>
        /// <param name="hostedService">The hosted service.</param>
        public ManageCertificatesController(HostedService hostedService)
        {
            this.Model = new ManageCertificatesModel(hostedService);
        }

        /// <summary>
        /// Shows the dialog.
        /// </summary>
        public void ShowDialog()
        {
            // The form is given this controller and works through the same Model; the using block
            // disposes the form once the modal call returns.
            using (var dlg = new ManageCertificatesForm(this))
            {
                DialogHelper.ShowDialog(dlg);
            }
        }

        /// <summary>
        /// Adds the certificate.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        /// <param name="password">The password.</param>
        /// <param name="callback">The callback.</param>
        public void AddCertificate(string fileName, string password, Action<Exception> callback)
        {
            // An exception thrown in DoWork is caught by BackgroundWorker and shows up as e.Error
            // in RunWorkerCompleted, not at the caller.
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                    var certData = File.ReadAllBytes(fileName);
                    this.Model.HostedService.AddCertificate(certData, password);

                    // The bytes are read once and used both for the upload and to parse the
                    // certificate locally, so its thumbprint and raw data can be added to the list
                    // without listing again.
                    e.Result = new X509Certificate2(certData, password);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
                {
                    // e.Result is read only when e.Error is null, because reading it after a
                    // failure throws.
                    if (e.Error == null)
                    {
                        var cert = (X509Certificate2)e.Result;
                        this.Model.Certificates.Add(new HostedServiceCertificate("url", cert.RawData)
                        {
                            Thumbprint = cert.Thumbprint,
                            // The service names certificates by their SHA-1 thumbprint, which Thumbprint is.
                            ThumbprintAlgorithm = "sha1"
                        });
                    }
                    callback(e.Error);
                });
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Deletes the certificate.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <param name="callback">The callback.</param>
        public void DeleteCertificate(int index, Action<Exception> callback)
        {
            // The certificate is looked up before the worker starts, so DoWork receives the object
            // itself, and an exception from this lookup reaches the caller directly instead of the
            // callback.
            var cert = this.Model.Certificates[index];
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                    this.Model.HostedService.DeleteCertificate(cert);
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // Removing at the same index keeps the list in step with the deleted
                        // certificate; nothing is removed when the service call failed.
                        this.Model.Certificates.RemoveAt(index);
                    }
                    callback(e.Error);
                });
            bgw.RunWorkerAsync();
        }

        /// <summary>
        /// Lists the certificates.
        /// </summary>
        /// <param name="callback">The callback.</param>
        public void ListCertificates(Action<Exception> callback)
        {
            var bgw = new BackgroundWorker();
            bgw.DoWork += new DoWorkEventHandler((sender, e) =>
                {
                    // ToList forces the full enumeration on the worker thread, and the completion
                    // handler casts the result back to a List of HostedServiceCertificate to
                    // match.
                    e.Result = this.Model.HostedService.ListCertificates().ToList();
                });
            bgw.RunWorkerCompleted += new RunWorkerCompletedEventHandler((sender, e) =>
                {
                    if (e.Error == null)
                    {
                        // On failure the previous certificate list is left in place.
                        this.Model.SetCertificates((System.Collections.Generic.List<HostedServiceCertificate>)e.Result);
                    }
                    callback(e.Error);
                });
            bgw.RunWorkerAsync();
        }
    }
}
