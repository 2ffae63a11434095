/*
 * Turns the XML bodies of management responses into affinity-group objects. Each method reads the
 * response stream into a document with a namespace manager through
 * Response.GetXmlFromResponseStream, selects nodes with the shared XPathQueries, and builds
 * objects bound to the given subscription, skipping nodes whose name is missing or empty. List
 * gives one group per matched node. GetProperties gathers the hosted services and storage accounts
 * listed in a single response into one properties object.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;
using System.Xml;
using System;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
	static class AffinityGroupResponse
    {
		public static IEnumerable<AffinityGroup> List(ISubscriptionProperties subscription, HttpWebResponse response)
		{
			var affinityGroups = new List<AffinityGroup>();

			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);
			
				var nodes = xml.SelectNodes(XPathQueries.AffinityGroupQuery, nsmgr);

				foreach (XmlNode node in nodes)
				{
					var name = XPathQueries.GetNodeStringValue(node, "ns:Name", nsmgr);
					var labelBase64 = XPathQueries.GetNodeStringValue(node, "ns:Label", nsmgr);
					var description = XPathQueries.GetNodeStringValue(node, "ns:Description", nsmgr);
					var location = XPathQueries.GetNodeStringValue(node, "ns:Location", nsmgr);
					
					if (!string.IsNullOrEmpty(name))
					{
						// The label arrives Base64-encoded and is decoded as UTF-8 text before it
						// is stored; description and location are kept exactly as read.
						affinityGroups.Add(new AffinityGroup(subscription, name) 
						{ 
							Description = description, 
							Location = location,
							Label = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(labelBase64)) 
						});
					}
				}
	
				return affinityGroups;
			}
		}

		public static AffinityGroupProperties GetProperties(ISubscriptionProperties subscription, HttpWebResponse response)
		{
			var hostedServices = new List<HostedService>();
			var storageAccounts = new List<SubscriptionStorageAccount>();

			// The whole body is parsed into memory first, so both node sets below are read from
			// the same document before the stream is disposed.
			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);
			
				var hostedServiceNodes = xml.SelectNodes(XPathQueries.HostedServiceQuery, nsmgr);

				foreach (XmlNode node in hostedServiceNodes)
				{
					var serviceName = XPathQueries.GetNodeStringValue(node, "ns:ServiceName", nsmgr);
					var url = XPathQueries.GetNodeStringValue(node, "ns:Url", nsmgr);

					if (!string.IsNullOrEmpty(serviceName))
					{
						hostedServices.Add(new HostedService(subscription, serviceName) { Url = url });
					}
				}

				var storageAccountNodes = xml.SelectNodes(XPathQueries.StorageAccountQuery, nsmgr);

				foreach (XmlNode node in storageAccountNodes)
				{
					// Storage account entries are read from the same ServiceName and Url elements
					// as hosted services; only the XPath query that selects them differs.
					var accountName = XPathQueries.GetNodeStringValue(node, "ns:ServiceName", nsmgr);
					var url = XPathQueries.GetNodeStringValue(node, "ns:Url", nsmgr);

					if (!string.IsNullOrEmpty(accountName))
					{
						storageAccounts.Add(new SubscriptionStorageAccount(subscription, accountName) { Url = url });
					}
				}

				// Either list may be empty when the response names no services or accounts, but
				// neither is null.
				var properties = new AffinityGroupProperties() { HostedServices = hostedServices, StorageAccounts = storageAccounts };
				return properties;
			}
		}
	}
}
