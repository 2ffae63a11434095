/*
 * Holds a queue's stored access policies and builds them from an XML permissions response.
 * CreateSharedAccessPoliciesFromStream loads the stream and selects each policy node. For each one
 * it reads the Id and the Start, Expiry and Permission values of its AccessPolicy child, turning
 * the permission string into flags with SharedAccessSignatureHelper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TalraRo.AzureXplorer.Services.QueueService
{
	[Serializable]
	public class QueuePermissions
	{
		public List<SharedAccessPolicy> SharedAccessPolicies { get; private set; }

		public QueuePermissions()
		{
			SharedAccessPolicies = new List<SharedAccessPolicy>();
		}

		internal static List<SharedAccessPolicy> CreateSharedAccessPoliciesFromStream(Stream stream)
		{
			var xml = new XmlDocument();
			// With no resolver, the document does not fetch external DTDs or entities that the
			// response refers to.
			xml.XmlResolver = null;

			try
			{
				xml.Load(stream);
			}
			catch (XmlException ex)
			{
				// Malformed XML is reported as a bad-service-response server error with status 0,
				// and the parse exception is kept as the inner exception.
				throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Properties.Resources.Error_InvalidResponse, 0, ex);
			}

			var policies = new List<SharedAccessPolicy>();
			var accessPolicies = xml.SelectNodes(XPathQueries.SharedAccessPolicyQuery);
			foreach (XmlNode accessPolicy in accessPolicies)
			{
				var id = XPathQueries.GetNodeStringValue(accessPolicy, "Id");
				var accessPolicyNode = accessPolicy.SelectSingleNode("AccessPolicy");
				// Entries without an AccessPolicy child are skipped, so the result can be shorter
				// than the number of matched nodes.
				if (accessPolicyNode != null)
				{
					var startTime = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, "Start");
					var expiryTime = XPathQueries.GetNodeIsoDateTimeValue(accessPolicyNode, "Expiry");
					var permissions = XPathQueries.GetNodeStringValue(accessPolicyNode, "Permission");
					var policy = new SharedAccessPolicy(id)
					{
						StartTime = startTime,
						ExpiryTime = expiryTime,
						Permissions = SharedAccessSignatureHelper.StringToPermissions(permissions)
					};

					policies.Add(policy);
				}
			}

			return policies;
		}
	}
}
