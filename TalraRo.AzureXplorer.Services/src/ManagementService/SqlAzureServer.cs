using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Reflection;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService {
    /// <summary>
    /// Represents a SQL Azure server.
    /// </summary>
    [Serializable]
    [Obfuscation(Feature = "properties renaming")]
    public class SqlAzureServer {
        #region Properties (4) 

        ISubscriptionProperties Subscription { get; set; }

        public string Name { get; private set; }

        /// <summary>
        /// Gets or sets the location of the server.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets the administrator login.
        /// </summary>
        public string AdministratorLogin { get; set; }

        #endregion Properties 

        #region Constructors (1) 

        /// <summary>
        /// Creates an instance of <see cref="SqlAzureServer" /> instance.
        /// </summary>
        /// <param name="subscription">The subscription.</param>
        /// <param name="name">The unique DNS prefix of the server.</param>
        public SqlAzureServer(ISubscriptionProperties subscription, string name) {
            if (subscription == null) {
                throw new ArgumentNullException("subscription");
            }
            if (string.IsNullOrEmpty(name)) {
                throw new ArgumentNullException("name");
            }
            Name = name;
            Subscription = subscription;
        }

        #endregion Constructors 

        #region Methods (7) 

        /// <summary>
        /// Deletes the SQL Azure server.
        /// </summary>
        public void Delete() {
            var request = SqlAzureRequest.SqlAzureDeleteServer(Subscription, Name);

            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Resets the administrator password of the SQL Azure server.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        public void ResetAdministratorPassword(string newPassword) {
            Stream stream;
            var request = SqlAzureRequest.SqlAzureResetAdministratorPassword(Subscription, Name, newPassword, out stream);

            RequestHelper.SendRequest(request, stream, response => {
                if (response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Lists the firewall rules for the SQL Azure server.
        /// </summary>
        public IEnumerable<SqlAzureFirewallRule> ListFirewallRules() {
            IEnumerable<SqlAzureFirewallRule> rules = null;

            var request = SqlAzureRequest.SqlAzureListFirewallRules(Subscription, Name);
            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                rules = SqlAzureResponse.ListFirewallRules(Subscription, this, response);
            });

            return rules;
        }

        /// <summary>
        /// Deletes a firewall rule for the SQL Azure server.
        /// </summary>
        /// <param name="ruleName">The name of the firewall rule.</param>
        public void DeleteFirewallRule(string ruleName) {
            var request = SqlAzureRequest.SqlAzureDeleteFirewallRule(Subscription, Name, ruleName);

            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.OK) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
            });
        }

        /// <summary>
        /// Creates a firewall rule for the SQL Azure server which
        /// allows access to the Internet from a remote IP address.
        /// </summary>
        /// <param name="ruleName">The name of the firewall rule.</param>
        public SqlAzureFirewallRule CreateFirewallRuleAutoDetect(string ruleName) {
            SqlAzureFirewallRule rule = null;
            var request = SqlAzureRequest.SqlAzureCreateFirewallRuleAutoDetect(
                Subscription, Name, ruleName);
            request.ContentLength = 0;

            RequestHelper.SendRequest(request, response => {
                if (response.StatusCode != HttpStatusCode.OK &&
                    response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.Created) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                IPAddress ipAddress = SqlAzureResponse.CreateFirewallRuleAutoDetect(
                    Subscription, this, response);
                if (ipAddress != null) {
                    // Auto-detection gives a single address, so the range both starts and ends at
                    // it.
                    rule = new SqlAzureFirewallRule(this, ruleName) {
                        StartIpAddress = ipAddress,
                        EndIpAddress = ipAddress
                    };
                }
            });

            return rule;
        }

        /// <summary>
        /// Creates a firewall rule for the specified SQL Azure server.
        /// Allows the specified IPv4 address range access to the Internet.
        /// </summary>
        /// <param name="ruleName">The name of the firewall rule.</param>
        /// <param name="startIpAddress">The start of the IPv4 range that is
        /// allowed to access the Internet.</param>
        /// <param name="endIpAddress">The end of the IPv4 range that is
        /// allowed to access the Internet.</param>
        public SqlAzureFirewallRule CreateFirewallRule(string ruleName, IPAddress startIpAddress,
            IPAddress endIpAddress) {
            SqlAzureFirewallRule rule = null;
            Stream stream;
            var request = SqlAzureRequest.SqlAzureCreateFirewallRule(
                Subscription, Name, ruleName, startIpAddress, endIpAddress, out stream);

            RequestHelper.SendRequest(request, stream, response => {
                if (response.StatusCode != HttpStatusCode.OK &&
                    response.StatusCode != HttpStatusCode.Accepted &&
                    response.StatusCode != HttpStatusCode.Created) {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }
                // The rule is rebuilt from the arguments, not from the response body.
                rule = new SqlAzureFirewallRule(this, ruleName) {
                    StartIpAddress = startIpAddress,
                    EndIpAddress = endIpAddress
                };
            });

            return rule;
        }

        public override string ToString() {
            return string.Format("{0} ({1})", Name, Location);
        }

        #endregion Methods 
    }
}
