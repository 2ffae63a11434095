/*
 * Holds a table's shared access policies and parses a signed-identifier XML response into a new
 * list of them, using the same steps that ContainerPermissions uses for containers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services.TableService
{
    /// <summary>
    /// Stores shared access policies for a table.
    /// </summary>
    [Serializable]
    public class TablePermissions
    {
        /// <summary>
        /// Only the contents of the list can change; unlike containers, tables have no public
        /// access level here.
        /// </summary>
        public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }

        public TablePermissions()
        {
            this.SharedAccessPolicies = new List<SharedAccessPolicy>();
        }

        internal static List<SharedAccessPolicy> CreateSharedAccessPoliciesFromStream(Stream stream)
        {
            var document = new XmlDocument();
            // External DTDs and entities are not resolved while the document loads.
            document.XmlResolver = null;
            try
            {
                document.Load(stream);
            }
            catch (XmlException e)
            {
                // Malformed XML becomes a ServiceBadResponse AzureServerException with no status
                // code and the parse error as the inner exception.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Resources.Error_InvalidResponse, default(HttpStatusCode), e);
            }

            var policies = new List<SharedAccessPolicy>();

            var nodes = document.SelectNodes(XPathQueries.SharedAccessPolicyQuery);
            foreach (XmlNode innerNode in nodes)
            {
                var id = XPathQueries.GetNodeStringValue(innerNode, "Id");

                var accessPolicyNode = innerNode.SelectSingleNode("AccessPolicy");
                // Identifiers without an AccessPolicy child are left out of the result.
                if (accessPolicyNode != null)
                {
                    var start = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, "Start");
                    var expiry = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, "Expiry");
                    var permissions = XPathQueries.GetNodeStringValue(accessPolicyNode, "Permission");

                    // Start and Expiry are read as ISO dates, and Permission is converted by
                    // SharedAccessSignatureHelper.StringToPermissions.
                    var policy = new SharedAccessPolicy(id)
                    {
                        StartTime = start,
                        ExpiryTime = expiry,
                        Permissions = SharedAccessSignatureHelper.StringToPermissions(permissions)
                    };

                    policies.Add(policy);
                }
            }

            return policies;
        }
    }
}
