/*
 * Turns XML responses from the blob service into lists, one method for page ranges and one for
 * block entries. Both open the response stream in a using block, parse it with
 * Response.GetXmlFromResponseStream, and run XPath queries from XPathQueries over the document.
 * Child values are read through the XPathQueries helpers, and the stream is closed before the list
 * is returned.
 */
using System.Collections.Generic;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Services.BlobService;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    static class BlobResponse
    {
        /// <summary>
        /// Builds one PageRange per node matched by the page list query. A node with no readable
        /// Start or End is skipped rather than stored with a default, so the list can be shorter
        /// than the match count, and it is empty when nothing matches.
        /// </summary>
        public static List<PageRange> GetPageListFromResponse(HttpWebResponse response)
        {
            var list = new List<PageRange>();
            using (var stream = response.GetResponseStream())
            {
                var doc = Response.GetXmlFromResponseStream(stream);
                var pageRanges = doc.SelectNodes(XPathQueries.PageListQuery);
                foreach (XmlNode node in pageRanges)
                {
                    var start = XPathQueries.GetNodeLongValue(node, "Start");
                    var end = XPathQueries.GetNodeLongValue(node, "End");
                    if (start.HasValue && end.HasValue)
                    {
                        list.Add(new PageRange { Start = start.Value, End = end.Value });
                    }
                }
            }                
            return list;
        }

        /// <summary>
        /// Committed blocks come first, then uncommitted ones, because the two queries run in that
        /// order. Each item's IsCommitted records which query matched it.
        /// </summary>
        public static List<ListBlockItem> GetBlockListFromResponse(HttpWebResponse response)
        {
            var list = new List<ListBlockItem>();
            using (var stream = response.GetResponseStream())
            {
                var doc = Response.GetXmlFromResponseStream(stream);
                var queries = new[] { XPathQueries.CommitedBlockQuery, XPathQueries.UncommitedBlockQuery };
                foreach (var query in queries)
                {
                    var blockNodes = doc.SelectNodes(query);
                    // The ordinal comparison against the committed query sets the flag for each
                    // pass: true on the first pass, false on the second.
                    var indicatesCommitted = string.CompareOrdinal(query, XPathQueries.CommitedBlockQuery) == 0;
                    foreach (XmlNode node in blockNodes)
                    {
                        var name = XPathQueries.GetNodeStringValue(node, "Name");
                        var size = XPathQueries.GetNodeLongValue(node, "Size");
                        // A missing Size is stored as -1 instead of failing, so callers must read
                        // -1 as unknown size.
                        list.Add(new ListBlockItem
                                     {
                                         Name = name,
                                         Size = size == null ? -1 : size.Value,
                                         IsCommitted = indicatesCommitted
                                     });
                    }
                }
            }                
            return list;
        }
    }
}
