/*
 * Parses a management response that lists locations into Location objects tied to the
 * subscription, keeping only nodes with a non-empty Name.
 */
using System.Net;
using TalraRo.AzureXplorer.Common;
using System.Xml;
using System.IO;
using System.Collections.Generic;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
	static class LocationResponse
	{
		public static IEnumerable<Location> List(ISubscriptionProperties subscription, HttpWebResponse response)
		{
			var locations = new List<Location>();

			using (Stream s = response.GetResponseStream())
			{
				XmlNamespaceManager nsmgr;
				XmlDocument xml = Response.GetXmlFromResponseStream(s, out nsmgr);

				var servers = xml.SelectNodes(XPathQueries.LocationsQuery, nsmgr);

				foreach (XmlNode node in servers)
				{
					var name = XPathQueries.GetNodeStringValue(node, "ns:Name", nsmgr);
					if (!string.IsNullOrEmpty(name))
					{
						locations.Add(new Location(subscription, name));
					}
				}

				// When no node matches, the result is an empty list, not null.
				return locations;
			}
		}
	}
}
