using System;
using System.Data.Services;
using System.Data.Services.Client;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Represents a Traffic Manager endpoint.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class TrafficEndpoint
    {
        /// <summary>
        /// Gets or sets the fully qualified domain name of the endpoint.
        /// </summary>
        public string DomainName { get; set; }

        /// <summary>
        /// Gets or sets whether the endpoint is enabled or not.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets the current status of the endpoint.
        /// </summary>
        public TrafficMonitorStatus Status { get; internal set; }
    }
}
