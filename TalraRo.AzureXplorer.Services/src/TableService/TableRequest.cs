using System;
using System.Net;
using System.IO;
using TalraRo.AzureXplorer.Common;

namespace TalraRo.AzureXplorer.Services.TableService
{
    internal static class TableRequest
    {
        /// <summary>
        /// Builds a request to get the permissions for a table.
        /// </summary>
        /// <param name="uri">A <see cref="Uri"/> that specifies the source table for the request.</param>
        /// <returns>A web request for performing the operation.</returns>
        public static HttpWebRequest GetAcl(Uri uri)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "acl");

            return Request.Get(uri, builder, uri.GetTableStorageRequestVersion("2012-02-12"));
        }

        /// <summary>
        /// Builds a request to set permissions for a table.
        /// </summary>
        /// <param name="uri">A <see cref="Uri"/> that specifies the source table for the request.</param>
        /// <param name="permissions">The access permissions for the request.</param>
        /// <param name="stream">The request body stream, or <see langword="null"/> if there are no policies.</param>
        /// <returns>A web request for performing the operation.</returns>
        public static HttpWebRequest SetAcl(Uri uri, TablePermissions permissions, out Stream stream)
        {
            UriQueryBuilder builder = new UriQueryBuilder();
            builder.Add("comp", "acl");

            // The request is pinned to the 2012-02-12 version, which matches the version the SAS
            // code signs with.
            HttpWebRequest request = Request.Put(uri, builder, uri.GetTableStorageRequestVersion("2012-02-12"));

            // With no policies, no body is built and the stream stays null; sending the request
            // then clears the table's policies.
            stream = null;
            if (permissions.SharedAccessPolicies.Count > 0)
            {
                stream = request.GetRequestXml(writer =>
                {
                    writer.WriteStartElement("SignedIdentifiers");

                    foreach (SharedAccessPolicy sharedAccessPolicy in permissions.SharedAccessPolicies)
                    {
                        writer.WriteStartElement("SignedIdentifier");
                        writer.WriteElementString("Id", sharedAccessPolicy.Id);
                        writer.WriteStartElement("AccessPolicy");
                        // A missing start or expiry is written as an empty element rather than
                        // being left out.
                        writer.WriteElementString("Start", SharedAccessSignatureHelper.GetDateTimeOrEmpty(sharedAccessPolicy.StartTime));
                        writer.WriteElementString("Expiry", SharedAccessSignatureHelper.GetDateTimeOrEmpty(sharedAccessPolicy.ExpiryTime));
                        writer.WriteElementString("Permission", SharedAccessSignatureHelper.PermissionsToString(sharedAccessPolicy.Permissions));
                        writer.WriteEndElement();
                        writer.WriteEndElement();
                    }

                    writer.WriteEndElement();
                });
            }

            return request;
        }
    }
}
