/*
 * Turns XML management-service responses into storage account values. Each method reads the
 * response stream inside a using block and loads it with Response.GetXmlFromResponseStream. That
 * call also returns the namespace manager that the "ns:" prefixes resolve against. Nodes are then
 * selected with queries from XPathQueries and read field by field with GetNodeStringValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    internal static class SubscriptionStorageAccountResponse
    {
        /// <summary>
        /// Creates one SubscriptionStorageAccount per matched node with a non-empty ServiceName,
        /// attaching the given subscription and the node's Url. Nameless nodes are skipped, and a
        /// response with no matching nodes gives an empty list.
        /// </summary>
        public static IEnumerable<SubscriptionStorageAccount> List(TalraRo.AzureXplorer.Common.ISubscriptionProperties subscription, HttpWebResponse response)
        {
            List<SubscriptionStorageAccount> list = new List<SubscriptionStorageAccount>();

            using (var stream = response.GetResponseStream())
            {
                XmlNamespaceManager nsmgr;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out nsmgr);

                var nodes = doc.SelectNodes(XPathQueries.StorageAccountQuery, nsmgr);

                foreach (XmlNode node in nodes)
                {
                    var name = XPathQueries.GetNodeStringValue(node, "ns:ServiceName", nsmgr);
                    var url = XPathQueries.GetNodeStringValue(node, "ns:Url", nsmgr);

                    if (!string.IsNullOrEmpty(name))
                    {
                        list.Add(new SubscriptionStorageAccount(subscription, name) { Url = url });
                    }
                }

                return list;
            }
        }

        /// <summary>
        /// Returns null when the properties node is absent. Label holds Base64 of UTF-8 text and is
        /// decoded here, so a Label that is not valid Base64 makes Convert.FromBase64String throw.
        /// </summary>
        public static SubscriptionStorageAccountProperties GetProperties(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                XmlNamespaceManager nsmgr;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out nsmgr);

                var node = doc.SelectSingleNode(XPathQueries.StorageAccountPropertiesQuery, nsmgr);
                if (node != null)
                {
                    var description = XPathQueries.GetNodeStringValue(node, "ns:Description", nsmgr);
                    var affinityGroup = XPathQueries.GetNodeStringValue(node, "ns:AffinityGroup", nsmgr);
                    var location = XPathQueries.GetNodeStringValue(node, "ns:Location", nsmgr);
                    var label = XPathQueries.GetNodeStringValue(node, "ns:Label", nsmgr);

                    return new SubscriptionStorageAccountProperties
                    {
                        Description = description,
                        Location = location,
                        AffinityGroup = affinityGroup,
                        Label = Encoding.UTF8.GetString(Convert.FromBase64String(label))
                    };
                }

                return null;
            }
        }

        /// <summary>
        /// The primary key becomes Key and the secondary becomes Value; when the keys node is
        /// absent, the default pair, with both null, is returned.
        /// </summary>
        public static KeyValuePair<string,string> GetKeys(HttpWebResponse response)
        {
            KeyValuePair<string, string> keys = new KeyValuePair<string, string>();

            using (Stream stream = response.GetResponseStream())
            {
                XmlNamespaceManager nsmgr;
                XmlDocument doc = Response.GetXmlFromResponseStream(stream, out nsmgr);

                var node = doc.SelectSingleNode(XPathQueries.StorageAccountKeysQuery, nsmgr);

                if (node != null)
                {
                    keys = new KeyValuePair<string,string>(
                        XPathQueries.GetNodeStringValue(node, "ns:Primary", nsmgr),
                        XPathQueries.GetNodeStringValue(node, "ns:Secondary", nsmgr)
                    );
                }

                return keys;
            }
        }
    }
}
