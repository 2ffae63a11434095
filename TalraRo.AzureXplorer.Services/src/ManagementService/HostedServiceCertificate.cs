using System;
using System.Reflection;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Represents a service certificate.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class HostedServiceCertificate {
        #region Constructors (1) 

        /// <summary>
        /// Initializes an instance of <see cref="HostedServiceCertificate" />.
        /// </summary>
        /// <param name="url">The URL to the certificate.</param>
        /// <param name="rawData">The raw certificate data.</param>
        public HostedServiceCertificate(string url, byte[] rawData) {
            // Empty raw data is accepted; only a null array is rejected.
            if (string.IsNullOrEmpty(url)) {
                throw new ArgumentNullException("url");
            }
            if (rawData == null) {
                throw new ArgumentNullException("rawData");
            }

            Url = url;
            // The array is stored as given, not copied, so later changes to it by the caller show
            // through.
            RawData = rawData;
        }

        #endregion Constructors 

        #region Properties (4) 

        /// <summary>
        /// Gets the URL to the certificate.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// Gets the raw certificate data.
        /// </summary>
        public byte[] RawData { get; private set; }

        /// <summary>
        /// Gets or sets the thumbprint algorithm used to
        /// compute the thumbprint.
        /// </summary>
        public string ThumbprintAlgorithm { get; set; }

        /// <summary>
        /// Gets or sets the thumbprint value of the certificate.
        /// </summary>
        public string Thumbprint { get; set; }

        #endregion Properties 
    }
}
