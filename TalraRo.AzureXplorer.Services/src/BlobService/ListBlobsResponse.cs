/*
 * Parses a blob listing XML response into blob properties, prefix names and a marker.
 * CreateBlobsResponseFromStream loads the whole stream first and collects the prefix names. It
 * then builds one BlobProperties per blob node, filling in details only when a Properties child
 * exists, and reads the marker last. The constructor only stores these three results, which the
 * properties expose read-only.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Xml;
using TalraRo.AzureXplorer.Services.Properties;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    internal class ListBlobsResponse
    {
        internal ListBlobsResponse(IEnumerable<BlobProperties> blobs, IEnumerable<string> blobPrefixes, string marker)
        {
            this.Blobs = blobs;
            this.BlobPrefixes = blobPrefixes;
            this.Marker = marker;
        }

        public IEnumerable<BlobProperties> Blobs { get; private set; }
        public IEnumerable<string> BlobPrefixes { get; private set; }
        public string Marker { get; private set; }

        internal static ListBlobsResponse CreateBlobsResponseFromStream(Stream stream)
        {
            var document = new XmlDocument();
            document.XmlResolver = null;
            try
            {
                document.Load(stream);
            }
            catch (XmlException e)
            {
                // A response that is not well-formed XML becomes a ServiceBadResponse error with
                // no status code, and nothing is partly parsed.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Resources.Error_InvalidResponse, default(HttpStatusCode), e);
            }

            var blobPrefixes = new List<string>();
            var blobPrefixNodes = document.SelectNodes(XPathQueries.BlobPrefixQuery);
            foreach (XmlNode blobPrefixNode in blobPrefixNodes)
            {
                var blobName = XPathQueries.GetNodeStringValue(blobPrefixNode, "Name");
                // Prefix nodes with an empty or missing Name are dropped rather than added as
                // empty strings.
                if (!string.IsNullOrEmpty(blobName))
                    blobPrefixes.Add(blobName);
            }

            var blobs = new List<BlobProperties>();
            var nodes = document.SelectNodes(XPathQueries.BlobQuery);
            foreach (XmlNode innerNode in nodes)
            {
                var name = XPathQueries.GetNodeStringValue(innerNode, "Name");
                var snapshot = XPathQueries.GetNodeStringValue(innerNode, "Snapshot");

                // The blob is created from Name and Snapshot alone. A node without Properties is
                // still listed and keeps the BlobProperties defaults for everything else.
                var blob = new BlobProperties(name)
                {
                    Snapshot = DateTimeHelper.SnapshotStringToDateTime(snapshot)
                };

                var propertiesNode = innerNode.SelectSingleNode("Properties");
                if (propertiesNode != null)
                {
                    var lastModified = XPathQueries.GetNodeHttpDateTimeValue(propertiesNode, "Last-Modified");
                    // LastModifiedUtc is set only when Last-Modified parses as an HTTP date, so an
                    // unparsable value leaves the property's default.
                    if (lastModified.HasValue)
                        blob.LastModifiedUtc = lastModified.Value;
                    blob.ETag = XPathQueries.GetNodeStringValue(propertiesNode, "Etag");
                    blob.ContentType = XPathQueries.GetNodeStringValue(propertiesNode, "Content-Type");
                    blob.ContentEncoding = XPathQueries.GetNodeStringValue(propertiesNode, "Content-Encoding");
                    blob.ContentLanguage = XPathQueries.GetNodeStringValue(propertiesNode, "Content-Language");
                    blob.ContentMD5 = XPathQueries.GetNodeStringValue(propertiesNode, "Content-MD5");
                    blob.CacheControl = XPathQueries.GetNodeStringValue(propertiesNode, "Cache-Control");

                    var contentLength = XPathQueries.GetNodeLongValue(propertiesNode, "Content-Length");
                    // A missing Content-Length gives a length of 0, so a blob of unknown length
                    // looks the same as an empty blob.
                    blob.Length = (contentLength == null ? 0 : contentLength.Value);

                    var blobType = XPathQueries.GetNodeStringValue(propertiesNode, "BlobType");
                    // Only "PageBlob", compared case-insensitively, gives PageBlob. Any other or
                    // missing value gives BlockBlob.
                    blob.BlobType = string.Compare(blobType, "PageBlob", System.StringComparison.OrdinalIgnoreCase) == 0
                        ? BlobType.PageBlob
                        : BlobType.BlockBlob;
                }

                blobs.Add(blob);
            }

            // The marker is read from the document with NextMarkerQuery after all blobs are built.
            // It is stored exactly as GetNodeStringValue returns it.
            var next = XPathQueries.GetNodeStringValue(document, XPathQueries.NextMarkerQuery);
            return new ListBlobsResponse(blobs, blobPrefixes, next);
        }
    }
}
