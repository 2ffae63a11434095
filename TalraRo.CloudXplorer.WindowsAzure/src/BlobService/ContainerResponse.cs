/*
 * Turns HTTP responses from container operations into model objects. The two list methods hand the
 * response stream to the parsers on ListContainersResponse and ListBlobsResponse, and GetAcl
 * combines the public access header with shared access policies parsed from the body. Each method
 * disposes the response stream it opens but not the response itself.
 */
using System;
using System.IO;
using System.Net;
using System.Xml.XPath;
using TalraRo.CloudXplorer.WindowsAzure.Properties;

namespace TalraRo.CloudXplorer.WindowsAzure.BlobService
{
    static class ContainerResponse
    {
        public static ListContainersResponse List(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                ListContainersResponse containersResponse = ListContainersResponse.CreateContainersResponseFromStream(stream);
                return containersResponse;
            }
        }

        public static ListBlobsResponse ListBlobs(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                ListBlobsResponse blobsResponse = ListBlobsResponse.CreateBlobsResponseFromStream(stream);
                return blobsResponse;
            }
        }

        public static ContainerPermissions GetAcl(HttpWebResponse response)
        {
            ContainerPermissions permissions = new ContainerPermissions();
            // A missing or empty header means Private, true and container both map to Container,
            // and blob maps to Blob, all compared case-insensitively. Any other value throws
            // AzureServerException with a default status code of zero.
            string publicBlobResponse = response.Headers["x-ms-blob-public-access"];
            if (string.IsNullOrEmpty(publicBlobResponse))
            {
                permissions.PublicAccess = ContainerAccessControl.Private;
            }
            else if ((string.Compare(publicBlobResponse, "true", StringComparison.OrdinalIgnoreCase) == 0) ||
                     (string.Compare(publicBlobResponse, "container", StringComparison.OrdinalIgnoreCase) == 0))
            {
                permissions.PublicAccess = ContainerAccessControl.Container;
            }
            else if (string.Compare(publicBlobResponse, "blob", StringComparison.OrdinalIgnoreCase) == 0)
            {
                permissions.PublicAccess = ContainerAccessControl.Blob;
            }
            else
            {
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Error.InvalidResponse, default(HttpStatusCode));
            }

            // The body is read only after the header check passes, so an unknown access value
            // never consumes the stream.
            using (Stream stream = response.GetResponseStream())
            {
                permissions.SharedAccessPolicies.AddRange(ContainerPermissions.CreateSharedAccessPoliciesFromStream(stream));
            }

            return permissions;
        }
    }
}
