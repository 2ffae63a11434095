/*
 * Reads the XML bodies of blob service responses into lists. One method reads page ranges and the
 * other reads committed and uncommitted blocks. Each method opens the response stream and parses
 * it with Response.GetXmlFromResponseStream. It then selects nodes with an XPathQueries expression
 * and reads child values through XPathQueries helpers, keyed by XmlElementNames constants. The
 * stream is disposed when parsing ends, but the HttpWebResponse itself is left to the caller.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// Contains BlobService response parsers.
    /// </summary>
    internal static class BlobResponse
    {
        /// <summary>
        /// Gets a list of <see cref="PageRange"/>s from response.
        /// </summary>
        /// <param name="response">HTTP response.</param>
        /// <returns>A list of <see cref="PageRange"/>s.</returns>
        public static List<PageRange> GetPageListFromResponse(HttpWebResponse response)
        {
            List<PageRange> pages = new List<PageRange>();
            // The using block disposes the response stream even if parsing or node reading throws,
            // so no half-read stream stays open.
            using (Stream stream = response.GetResponseStream())
            {
                XmlDocument document = Response.GetXmlFromResponseStream(stream);

                XmlNodeList pageRangeNodeList = document.SelectNodes(XPathQueries.PageListQuery);

                // These are declared once outside the loop and overwritten for every node, so
                // nothing carries over between ranges.
                long? rangeStart;
                long? rangeEnd;

                foreach (XmlNode node in pageRangeNodeList)
                {
                    rangeStart = XPathQueries.GetNodeLongValue(node, XmlElementNames.Start);
                    rangeEnd = XPathQueries.GetNodeLongValue(node, XmlElementNames.End);
                    // A range that lacks either bound is skipped rather than stored with a
                    // default. For example, three matched nodes with one missing End give a
                    // two-item list.
                    if (rangeStart.HasValue && rangeEnd.HasValue)
                    {
                        // Bounds are copied as read, with no check that Start is not above End and
                        // no check on page alignment.
                        PageRange page = new PageRange()
                        {
                            Start = rangeStart.Value,
                            End = rangeEnd.Value
                        };

                        pages.Add(page);
                    }
                }
            }

            return pages;
        }

        /// <summary>
        /// Gets a list of <see cref="ListBlockItem"/>s from response.
        /// </summary>
        /// <param name="response">HTTP response.</param>
        /// <returns>A list of <see cref="ListBlockItem"/>s.</returns>
        public static List<ListBlockItem> GetBlockListFromResponse(HttpWebResponse response)
        {
            List<ListBlockItem> blocks = new List<ListBlockItem>();
            using (Stream stream = response.GetResponseStream())
            {
                XmlDocument document = Response.GetXmlFromResponseStream(stream);
                // The committed query runs first, so every committed block comes before any
                // uncommitted one in the returned list.
                string[] blockQueries = new string[] { XPathQueries.CommitedBlockQuery, XPathQueries.UncommitedBlockQuery };

                XmlNodeList blockList;
                bool committedBlock;
                string blockName;
                long? blockSize;
                foreach (string blockQuery in blockQueries)
                {
                    blockList = document.SelectNodes(blockQuery);
                    // Whether a block is committed depends only on which query found it, by
                    // ordinal comparison with the committed query string.
                    committedBlock = string.CompareOrdinal(blockQuery, XPathQueries.CommitedBlockQuery) == 0;
                    foreach (XmlNode blockItem in blockList)
                    {
                        blockName = XPathQueries.GetNodeStringValue(blockItem, XmlElementNames.Name);
                        blockSize = XPathQueries.GetNodeLongValue(blockItem, XmlElementNames.Size);
                        // Unlike page ranges, a block with no readable size is still added, with
                        // Size set to -1.
                        blocks.Add(new ListBlockItem()
                        {
                            Name = blockName,
                            Size = blockSize.HasValue ? blockSize.Value : -1L,
                            IsCommitted = committedBlock
                        });
                    }
                }
            }

            return blocks;
        }
    }
}
