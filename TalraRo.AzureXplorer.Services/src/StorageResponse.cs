/*
 * Parses a service-properties response body into StorageServiceProperties and disposes the
 * response stream once parsing returns.
 */
namespace TalraRo.AzureXplorer.Services {
    using System.Net;

    internal static class StorageResponse {
        public static StorageServiceProperties GetProperties(HttpWebResponse response) {
            using (var stream = response.GetResponseStream()) {
                return StorageServiceProperties.CreateFromStream(stream);
            }
        }
    }
}
