/*
 * Builds the service-level properties requests, each carrying restype=service and comp=properties
 * in its query. GetProperties returns a ready GET. SetProperties returns a PUT and, through its
 * out parameter, the XML body; the caller must send both together, for example with
 * RequestHelper.SendRequest(request, stream, ...). Both take their version string from
 * GetQueueStorageRequestVersion.
 */
using System.IO;
using System.Net;

namespace TalraRo.AzureXplorer.Services {
    internal static class StorageRequest {
        private static UriQueryBuilder GetStorageUriQueryBuilder() {
            var builder = new UriQueryBuilder();
            builder.Add("restype", "service");
            return builder;
        }

        public static HttpWebRequest GetProperties(System.Uri uri) {
            var builder = GetStorageUriQueryBuilder();
            builder.Add("comp", "properties");
            return Request.Get(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri));
        }

        /// <summary>
        /// Writes StorageServiceProperties with a Logging section and a Metrics section. A
        /// retention period of zero or less gives Enabled false and no Days element; for example,
        /// LogRetentionDays 7 writes Enabled true and Days 7. IncludeAPIs is written only when
        /// metrics are enabled.
        /// </summary>
        public static HttpWebRequest SetProperties(System.Uri uri, StorageServiceProperties properties, out Stream stream) {
            var builder = GetStorageUriQueryBuilder();
            builder.Add("comp", "properties");
            HttpWebRequest request = Request.Put(uri, builder, RequestHelper.GetQueueStorageRequestVersion(uri));

            stream = Request.GetRequestXml(request, writer => {
                writer.WriteStartElement("StorageServiceProperties");

                writer.WriteStartElement("Logging");
                writer.WriteElementString("Version", "1.0");
                writer.WriteElementString("Delete", properties.LogDeleteRequests ? "true" : "false");
                writer.WriteElementString("Read", properties.LogReadRequests ? "true" : "false");
                writer.WriteElementString("Write", properties.LogWriteRequests ? "true" : "false");
                writer.WriteStartElement("RetentionPolicy");
                writer.WriteElementString("Enabled", properties.LogRetentionDays > 0 ? "true" : "false");
                if (properties.LogRetentionDays > 0) {
                    writer.WriteElementString("Days", properties.LogRetentionDays.ToString());
                }
                // Closes RetentionPolicy and then Logging. The same pair closes the Metrics
                // section, and the final call closes the root.
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteStartElement("Metrics");
                writer.WriteElementString("Version", "1.0");
                writer.WriteElementString("Enabled", properties.MetricsEnabled ? "true" : "false");
                if (properties.MetricsEnabled) {
                    writer.WriteElementString("IncludeAPIs", properties.MetricsIncludeApis ? "true" : "false");
                }
                writer.WriteStartElement("RetentionPolicy");
                writer.WriteElementString("Enabled", properties.MetricsRetentionDays > 0 ? "true" : "false");
                if (properties.MetricsRetentionDays > 0) {
                    writer.WriteElementString("Days", properties.MetricsRetentionDays.ToString());
                }
                writer.WriteEndElement();
                writer.WriteEndElement();

                writer.WriteEndElement();
            });

            return request;
        }
    }
}
