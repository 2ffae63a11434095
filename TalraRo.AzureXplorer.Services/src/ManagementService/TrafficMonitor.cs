using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Represents a Traffic Manager monitor.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class TrafficMonitor
    {
        /// <summary>
        /// Gets or sets the intervals between two checks in seconds.
        /// </summary>
        public int IntervalInSeconds { get; set; }

        /// <summary>
        /// Gets or sets the maximum response time in seconds, after which an endpoint is determined to be offline.
        /// </summary>
        public int TimeoutInSeconds { get; set; }

        /// <summary>
        /// Gets or sets the number of check failures that will be tolerated before the endpoint is taken offline.
        /// </summary>
        public int ToleratedNumberOfFailures { get; set; }

        /// <summary>
        /// Gets or sets the protocol used when monitoring endpoints.
        /// <para/>The allowed values are HTTP and HTTPS.
        /// </summary>
        public TrafficProtocol Protocol { get; set; }

        /// <summary>
        /// Gets or sets the port number used when monitoring endpoints.
        /// <para/>The allowed values are between 1 and 65535.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the HTTP verb used when monitoring endpoints using HTTP or HTTPS.
        /// </summary>
        public string HttpVerb { get; set; }

        /// <summary>
        /// Gets or sets the path relative to baseURL used when monitoring endpoints using HTTP or HTTPS.
        /// </summary>
        public string HttpRelativePath { get; set; }

        /// <summary>
        /// Gets or sets the HTTP status code returned by the monitored endpoint that is classified as success.
        /// </summary>
        public int ExpectedStatusCode { get; set; }
    }
}
