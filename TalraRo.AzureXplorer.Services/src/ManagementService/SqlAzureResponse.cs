/*
 * Reads SQL Azure management responses: the name of a created server, an auto-detected client
 * address, firewall rules and servers. Every method parses the response stream through
 * Response.GetXmlFromResponseStream and disposes the stream before returning. Both listing methods
 * read elements with the sqlns prefix and skip nodes with no Name. CreateServer returns null when
 * the expected element text is absent, and CreateFirewallRuleAutoDetect also returns null when the
 * text is not an address.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using TalraRo.AzureXplorer.Common;
using System.Xml;
using System.Net.NetworkInformation;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
	static class SqlAzureResponse
    {
		public static string CreateServer(HttpWebResponse response)
		{
			string result = null;

			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);

				// The result is the first child of the matched element, normally its text node; an
				// empty element or a missing element leaves the result null.
				var node = xml.SelectSingleNode(XPathQueries.SqlAzureServerNameQuery, nsmgr);
				if ((node != null) && node.FirstChild != null)
				{
					result = node.FirstChild.Value;
				}
			}

			return result;
		}

		public static IPAddress CreateFirewallRuleAutoDetect(ISubscriptionProperties subscription, SqlAzureServer server, HttpWebResponse response)
		{
			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);

				// The address is taken from the text under the document's first node. Missing
				// nodes, empty text or text that TryParse rejects all give null rather than an
				// exception.
				if ((xml.FirstChild != null) && (xml.FirstChild.FirstChild != null))
				{
					var text = xml.FirstChild.FirstChild.Value;
					IPAddress address;

					if (!string.IsNullOrEmpty(text) && IPAddress.TryParse(text, out address))
					{
						return address;
					}
				}
			
				return null;
			}
		}

		public static IEnumerable<SqlAzureFirewallRule> ListFirewallRules(ISubscriptionProperties subscription, SqlAzureServer server, HttpWebResponse response)
		{
			var rules = new List<SqlAzureFirewallRule>();

			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);
			
				var ruleNodes = xml.SelectNodes(XPathQueries.SqlAzureFirewallRuleQuery, nsmgr);

				foreach (XmlNode node in ruleNodes)
				{
					var name = XPathQueries.GetNodeStringValue(node, "sqlns:Name", nsmgr);
					if (!string.IsNullOrEmpty(name))
					{
						// Start and end addresses are read only for rules that have a name, and
						// each rule is attached to the server passed in, not to anything read from
						// the XML.
						var startIP = IPAddress.Parse(XPathQueries.GetNodeStringValue(node, "sqlns:StartIpAddress", nsmgr));
						var endIP = IPAddress.Parse(XPathQueries.GetNodeStringValue(node, "sqlns:EndIpAddress", nsmgr));

						rules.Add(new SqlAzureFirewallRule(server, name) { StartIpAddress = startIP, EndIpAddress = endIP });
					}
				}
	
				return rules;
			}
		}

		public static IEnumerable<SqlAzureServer> ListServers(ISubscriptionProperties subscription, HttpWebResponse response)
		{
			var servers = new List<SqlAzureServer>();

			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);
			
				var serverNodes = xml.SelectNodes(XPathQueries.SqlAzureServerQuery, nsmgr);

				foreach (XmlNode node in serverNodes)
				{
					var name = XPathQueries.GetNodeStringValue(node, "sqlns:Name", nsmgr);
					if (!string.IsNullOrEmpty(name))
					{
						// Login and location are copied as read; only the name decides whether the
						// server is kept.
						var administratorLogon = XPathQueries.GetNodeStringValue(node, "sqlns:AdministratorLogin", nsmgr);
						var location = XPathQueries.GetNodeStringValue(node, "sqlns:Location", nsmgr);

						servers.Add(new SqlAzureServer(subscription, name) { AdministratorLogin = administratorLogon, Location = location });
					}
				}
	
				return servers;
			}
		}
	}
}
