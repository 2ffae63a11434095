/*
 * Builds a TablePermissions from an access-policy response. The body stream is parsed by
 * TablePermissions.CreateSharedAccessPoliciesFromStream, the policies are appended to
 * SharedAccessPolicies, and the stream is disposed before the result is returned.
 */
namespace TalraRo.AzureXplorer.Services.TableService
{
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Linq;
    using System.Net;

    /// <summary>
    /// Parses responses from the table storage API.
    /// </summary>
    internal static class TableResponse
    {
        public static TablePermissions GetAcl(HttpWebResponse response)
        {
            TablePermissions permissions = new TablePermissions();

            using (var s = response.GetResponseStream())
            {
                permissions.SharedAccessPolicies.AddRange(TablePermissions.CreateSharedAccessPoliciesFromStream(s));
            }

            return permissions;
        }
    }
}
