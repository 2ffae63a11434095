/*
 * Parses the XML body of a blob listing into a ListBlobsResponse holding blob properties, prefix
 * names and the continuation marker. The document is loaded with a null XmlResolver, and malformed
 * XML is rethrown as an AzureServerException marking a bad service response. Prefixes are
 * collected first, then each blob entry with its name, snapshot, optional Properties element and
 * optional Metadata element. The marker is read last, from the whole document.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    /// <summary>
    /// The result of one listing call, whose values are fixed once the internal constructor has set
    /// them.
    /// </summary>
    internal class ListBlobsResponse
    {
        internal ListBlobsResponse(IEnumerable<BlobProperties> blobs, IEnumerable<string> blobPrefixes,
                                    string marker)
        {
            Blobs = blobs;
            BlobPrefixes = blobPrefixes;
            Marker = marker;
        }

        public IEnumerable<BlobProperties> Blobs { get; private set; }

        public IEnumerable<string> BlobPrefixes { get; private set; }

        /// <summary>
        /// The value read from the NextMarkerQuery node of the response.
        /// </summary>
        public string Marker { get; private set; }

        internal static ListBlobsResponse CreateBlobsResponseFromStream(Stream stream)
        {
            // A null XmlResolver stops the loader from fetching external DTDs or entities named in
            // the response.
            var doc = new XmlDocument { XmlResolver = null };
            try
            {
                doc.Load(stream);
            }
            catch (XmlException exc)
            {
                // No HTTP status is known while parsing, so the default value of zero is passed.
                throw new AzureServerException(
                    AzureErrorCode.ServiceBadResponse,
                    Error.InvalidResponse,
                    default(HttpStatusCode),
                    exc);
            }

            var blobPrefixes = new List<string>();
            var blobs = new List<BlobProperties>();

            XmlNodeList xBlobPrefixList = doc.SelectNodes(XPathQueries.BlobPrefixQuery);

            foreach (XmlNode xBlobPrefix in xBlobPrefixList)
            {
                string blobPref = XPathQueries.GetNodeStringValue(xBlobPrefix, "Name");

                // Prefix entries whose Name is missing or empty are dropped.
                if (!string.IsNullOrEmpty(blobPref))
                {
                    blobPrefixes.Add(blobPref);
                }
            }

            XmlNodeList xBlobList = doc.SelectNodes(XPathQueries.BlobQuery);
            
            foreach (XmlNode xBlob in xBlobList)
            {
                string blobName = XPathQueries.GetNodeStringValue(xBlob, "Name");
                XPathQueries.GetNodeStringValue(xBlob, "Url");
                string snapshot = XPathQueries.GetNodeStringValue(xBlob, "Snapshot");

                var bp = new BlobProperties(blobName)
                             {
                                 Snapshot = DateTimeHelper.SnapshotStringToDateTime(snapshot)
                             };

                XmlNode xBlobProps = xBlob.SelectSingleNode("Properties");

                if (xBlobProps != null)
                {
                    System.DateTime? lastModifiedUtc = XPathQueries.GetNodeHttpDateTimeValue(xBlobProps, "Last-Modified");

                    // LastModifiedUtc is assigned only when the date parses, so otherwise it keeps
                    // whatever BlobProperties starts with.
                    if (lastModifiedUtc.HasValue)
                    {
                        bp.LastModifiedUtc = lastModifiedUtc.Value;
                    }

                    bp.ETag = XPathQueries.GetNodeStringValue(xBlobProps, "Etag");
                    bp.ContentType = XPathQueries.GetNodeStringValue(xBlobProps, "Content-Type");
                    bp.ContentEncoding = XPathQueries.GetNodeStringValue(xBlobProps, "Content-Encoding");
                    bp.ContentLanguage = XPathQueries.GetNodeStringValue(xBlobProps, "Content-Language");
                    bp.ContentMD5 = XPathQueries.GetNodeStringValue(xBlobProps, "Content-MD5");
                    bp.CacheControl = XPathQueries.GetNodeStringValue(xBlobProps, "Cache-Control");

                    string leaseStateString = XPathQueries.GetNodeStringValue(xBlobProps, "LeaseState");

                    if (!string.IsNullOrEmpty(leaseStateString))
                    {
                        // The parse ignores case, so "locked" and "Locked" give the same member,
                        // but a name not in LeaseState throws an ArgumentException that is not
                        // caught here.
                        bp.LeaseState = (LeaseState)System.Enum.Parse(typeof(LeaseState), leaseStateString, true);
                    }

                    long? contentLength = XPathQueries.GetNodeLongValue(xBlobProps, "Content-Length");
                    // A missing Content-Length is treated as a length of 0.
                    bp.Length = contentLength == null ? 0 : contentLength.Value;

                    string blobTypeString = XPathQueries.GetNodeStringValue(xBlobProps, "BlobType");

                    // Only "PageBlob", in any casing, gives PageBlob, and every other value,
                    // including a missing one, gives BlockBlob.
                    bp.BlobType = string.Compare(blobTypeString, "PageBlob", System.StringComparison.OrdinalIgnoreCase) == 0 ? BlobType.PageBlob : BlobType.BlockBlob;
                }

                //get the metadata
                XmlNode xBlobMetadata = xBlob.SelectSingleNode("Metadata");

                if (xBlobMetadata != null)
                {
                    foreach (XmlNode xMetaData in xBlobMetadata.ChildNodes)
                    {
                        // A metadata value is the Value of the element's first child, its text
                        // node, and elements with no child or empty text are skipped.
                        string metaNodeValue = xMetaData.FirstChild != null ? xMetaData.FirstChild.Value : null;

                        if (!string.IsNullOrEmpty(metaNodeValue))
                        {
                            // The collection is created lazily, so Metadata stays null for a blob
                            // with no non-empty entries.
                            if (bp.Metadata == null)
                            {
                                bp.Metadata = new System.Collections.Specialized.NameValueCollection();
                            }

                            // NameValueCollection.Add appends, so a repeated element name keeps
                            // both values under one key.
                            bp.Metadata.Add(xMetaData.Name, metaNodeValue);
                        }
                    }
                }

                //add the blob to the list
                blobs.Add(bp);
            }

            // The marker query runs against the whole document, not against a single blob node.
            string nextMarker = XPathQueries.GetNodeStringValue(doc, XPathQueries.NextMarkerQuery);

            return new ListBlobsResponse(blobs, blobPrefixes, nextMarker);
        }
    }
}
