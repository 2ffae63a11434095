/*
 * Holds a container's public access level and its shared access policies, and rebuilds the policy
 * list from an XML stream. The constructor sets SharedAccessPolicies to an empty list. Callers can
 * add to that list but cannot replace it, because the setter is private.
 * CreateSharedAccessPoliciesFromStream loads the stream into an XmlDocument and turns XML parse
 * errors into an AzureServerException. It then builds one SharedAccessPolicy for each selected
 * identifier node that has an AccessPolicy child.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Res = TalraRo.CloudXplorer.WindowsAzure.Properties.Error;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The container's permissions.
    /// </summary>
    [Serializable]
    public class ContainerPermissions
    {
        /// <summary>
        /// Gets and sets the public access granted level.
        /// </summary>
        public ContainerAccessControl PublicAccess { get; set; }
        /// <summary>
        /// Gets and sets the <see cref="SharedAccessPolicy"/>s list.
        /// </summary>
        public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContainerPermissions "/> class.
        /// </summary>
        public ContainerPermissions()
        {
            // Creating the list here means it is never null after construction, so callers can add
            // policies without a check.
            this.SharedAccessPolicies = new List<SharedAccessPolicy>();
        }

        /// <summary>
        /// Creates <see cref="SharedAccessPolicy"/> array.
        /// </summary>
        /// <param name="stream">Stream instance contains serialized <see cref="SharedAccessPolicy"/> in xml format.</param>
        /// <returns>A List of <see cref="SharedAccessPolicy"/>s.</returns>
        internal static List<SharedAccessPolicy> CreateSharedAccessPoliciesFromStream(Stream stream)
        {
            XmlDocument document = new XmlDocument();
            try
            {
                // The stream is only read here, never disposed; closing it stays with the caller.
                document.Load(stream);
            }
            catch (XmlException ex)
            {
                // No HTTP status is known at this point, so the zero default of HttpStatusCode is
                // passed along with ServiceBadResponse and the caught XmlException.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Res.InvalidResponse, default(System.Net.HttpStatusCode), ex);
            }
            List<SharedAccessPolicy> sharedAccessPolicies = new List<SharedAccessPolicy>();

            XmlNodeList accessPolicyNodeList = document.SelectNodes(XPathQueries.ContainerSharedAccessPolicyQuery);
            string policyId;
            XmlNode accessPolicyNode;
            DateTime? policyStartTime;
            DateTime? policyExpiryTime;
            string policyPermissionsString;
            SharedAccessPolicy sharedAccessPolicy;
            foreach (XmlNode node in accessPolicyNodeList)
            {
                policyId = XPathQueries.GetNodeStringValue(node, XmlElementNames.Id);
                // A plain name in SelectSingleNode finds the first direct child with that name,
                // with no namespace.
                accessPolicyNode = node.SelectSingleNode(XmlElementNames.AccessPolicy);
                // An identifier with no AccessPolicy child is dropped entirely, even though its Id
                // was read.
                if (accessPolicyNode != null)
                {
                    // Start and expiry stay null when the helper yields no value, so a policy can
                    // have open bounds.
                    policyStartTime = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, XmlElementNames.Start);
                    policyExpiryTime = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, XmlElementNames.Expiry);
                    policyPermissionsString = XPathQueries.GetNodeStringValue(accessPolicyNode, XmlElementNames.Permission);

                    sharedAccessPolicy = new SharedAccessPolicy(policyId)
                    {
                        StartTime = policyStartTime,
                        ExpiryTime = policyExpiryTime,
                        Permissions = SharedAccessSignatureHelper.StringToPermissions(policyPermissionsString),
                    };

                    sharedAccessPolicies.Add(sharedAccessPolicy);
                }
            }

            // If no identifier node matches, the list is empty rather than null.
            return sharedAccessPolicies;
        }
    }
}
