/*
 * Lists and creates SQL Azure servers for one subscription. Each call builds a request through
 * SqlAzureRequest and sends it with RequestHelper. Inside the response callback it checks the
 * status and parses the result into a local variable, which the method returns afterwards.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    using System;
    using TalraRo.AzureXplorer.Common;

    public class SqlAzureService
    {
        /// <summary>
        /// Set once by the constructor, which rejects null, and passed to every request and every
        /// server built here.
        /// </summary>
        private ISubscriptionProperties Subscription { get; set; }

        public SqlAzureService(ISubscriptionProperties subscription)
        {
            if (subscription == null)
            {
                throw new ArgumentNullException("subscription");
            }

            this.Subscription = subscription;
        }

        #region Public Methods

        public IEnumerable<SqlAzureServer> ListServers()
        {
            // Stays null unless the callback runs with a 200 OK response.
            IEnumerable<SqlAzureServer> servers = null;

            var request = SqlAzureRequest.SqlAzureListServers(this.Subscription);

            RequestHelper.SendRequest(request, response =>
            {
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    servers = SqlAzureResponse.ListServers(this.Subscription, response);
                    return;
                }

                throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
            });

            return servers;
        }

        public SqlAzureServer CreateServer(string administratorLogin, string administratorPassword, string location)
        {
            SqlAzureServer server = null;

            Stream stream;
            // The request builder also returns the body stream, which is handed to SendRequest
            // together with the request.
            HttpWebRequest request = SqlAzureRequest.SqlAzureCreateServer(this.Subscription, administratorLogin, administratorPassword, location, out stream);

            RequestHelper.SendRequest(request, stream, response =>
            {
                // 200, 201 and 202 all count as success; any other status throws.
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Accepted && response.StatusCode != HttpStatusCode.Created)
                {
                    throw ExceptionHelper.ProcessUnexpectedStatusCode(response);
                }

                var serverName = SqlAzureResponse.CreateServer(response);

                // If the response has no server name, no object is built and null is returned. The
                // password is not stored on the result.
                if (!string.IsNullOrEmpty(serverName))
                {
                    server = new SqlAzureServer(this.Subscription, serverName)
                    {
                        AdministratorLogin = administratorLogin,
                        Location = location,
                    };
                }
            });

            return server;
        }

        #endregion
    }
}
