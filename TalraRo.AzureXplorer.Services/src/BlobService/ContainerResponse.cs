/*
 * Turns HTTP responses from blob container calls into result objects. The listing methods hand the
 * response body to the XML parsers of the listing types, and the access-list method combines a
 * response header with the parsed body. Each method disposes the response stream it opens.
 */
using System.Net;

namespace TalraRo.AzureXplorer.Services.BlobService
{
    using System.IO;
    using TalraRo.AzureXplorer.Services.Properties;

    internal static class ContainerResponse
    {
        public static ListContainersResponse List(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                return ListContainersResponse.CreateContainersResponseFromStream(stream);
            }
        }

        public static ListBlobsResponse ListBlobs(HttpWebResponse response)
        {
            using (Stream stream = response.GetResponseStream())
            {
                return ListBlobsResponse.CreateBlobsResponseFromStream(stream);
            }
        }

        /// <summary>
        /// Reads the public access level from the header first, then parses the body into shared
        /// access policies; an unrecognized header value throws before the body is read.
        /// </summary>
        public static ContainerPermissions GetAcl(HttpWebResponse response)
        {
            ContainerPermissions permissions = new ContainerPermissions();
            string accessControl = response.Headers["x-ms-blob-public-access"];
            // A missing or empty header means no public access.
            if (string.IsNullOrEmpty(accessControl))
            {
                permissions.PublicAccess = ContainerAccessControl.Private;
            }
            else if (string.Compare(accessControl, "true", System.StringComparison.OrdinalIgnoreCase) == 0 || string.Compare(accessControl, "container", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Both "true" and "container" map to container-level access, compared without
                // regard to case.
                permissions.PublicAccess = ContainerAccessControl.Container;
            }
            else if (string.Compare(accessControl, "blob", System.StringComparison.OrdinalIgnoreCase) == 0)
            {
                permissions.PublicAccess = ContainerAccessControl.Blob;
            }
            else
            {
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Resources.Error_InvalidResponse, 0, null, null);
            }

            using (Stream stream = response.GetResponseStream())
            {
                permissions.SharedAccessPolicies.AddRange(ContainerPermissions.CreateSharedAccessPoliciesFromStream(stream));
            }

            return permissions;
        }
    }
}
