using System;
using System.Net;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Represents a conditional IP address filter that controls
    /// access to an Azure SQL Database Server.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class SqlAzureFirewallRule {
        /// <summary>
        /// A rule must belong to a server and have a non-empty name; the address range is filled in
        /// afterward.
        /// </summary>
        public SqlAzureFirewallRule(SqlAzureServer server, string name) {
            if (server == null) {
                throw new ArgumentNullException("server");
            }
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Server = server;
        }

        public string Name { get; private set; }

        public SqlAzureServer Server { get; private set; }

        /// <summary>
        /// Gets or sets the start of the IP range used in the firewall rule.
        /// </summary>
        public IPAddress StartIpAddress { get; set; }

        /// <summary>
        /// Gets or sets the end of the IP range used in the firewall rule.
        /// </summary>
        public IPAddress EndIpAddress { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whetner to automatically detect
        /// the starting IP address. This property is used when creating or
        /// updating the firewall rule.
        /// </summary>
        public bool AutoDetect { get; set; }
    }
}
