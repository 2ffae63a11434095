#region Using Directives
using System;
using System.IO;
using System.Xml;


#endregion
namespace TalraRo.AzureXplorer.Services
{
    [Serializable]
    public class StorageServiceProperties
    {
        /// <summary>
        /// Indicates whether log to requests of type "Delete" is true or false.
        /// </summary>
        public bool LogDeleteRequests { get; set; }

        /// <summary>
        /// Indicates whether log to requests of type "Read" is true or false.
        /// </summary>
        public bool LogReadRequests { get; set; }

        /// <summary>
        /// Indicates whether log to requests of type "Write" is true or false.
        /// </summary>
        public bool LogWriteRequests { get; set; }

        /// <summary>
        /// Gets or sets the number of days to retain the logged data in the account.
        /// </summary>
        public int LogRetentionDays { get; set; }

        /// <summary>
        /// Indicates the status of metrics collection.
        /// </summary>
        public bool MetricsEnabled { get; set; }

        /// <summary>
        /// Indicates whether API operation level metric collection is true or false.
        /// </summary>
        public bool MetricsIncludeApis { get; set; }

        /// <summary>
        /// Gets or sets the number of days to retain the metric collective data in the account.
        /// </summary>
        public int MetricsRetentionDays { get; set; }

        internal static StorageServiceProperties CreateFromStream(Stream stream)
        {
            // The resolver is null so that external entities and DTDs in the response are never
            // fetched.
            var document = new XmlDocument { XmlResolver = null };
            try
            {
                document.Load(stream);    
            }
            catch (XmlException e)
            {
                // Malformed XML is reported as a bad service response, with the parse error kept
                // as the inner exception.
                throw new AzureServerException(AzureErrorCode.ServiceBadResponse, Properties.Resources.Error_InvalidResponse, 0, e);
            }

            var properties = new StorageServiceProperties();

            XmlNode loggingNode = document.SelectSingleNode(XPathQueries.StorageServicePropertiesLoggingQuery);
            if (loggingNode != null)
            {
                // Only a case-insensitive "true" counts; a missing or any other value leaves the
                // flag false.
                properties.LogDeleteRequests = String.Equals(XPathQueries.GetNodeStringValue(loggingNode, "Delete"), "true", StringComparison.OrdinalIgnoreCase);
                properties.LogReadRequests = String.Equals(XPathQueries.GetNodeStringValue(loggingNode, "Read"), "true", StringComparison.OrdinalIgnoreCase);
                properties.LogWriteRequests = String.Equals(XPathQueries.GetNodeStringValue(loggingNode, "Write"), "true", StringComparison.OrdinalIgnoreCase);

                XmlNode retentionPolicy = loggingNode.SelectSingleNode("RetentionPolicy");
                // Retention days are read only when the policy is enabled, so a disabled policy
                // leaves LogRetentionDays at 0.
                if ((retentionPolicy != null) && String.Equals(XPathQueries.GetNodeStringValue(retentionPolicy, "Enabled"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    long? retentionDays = XPathQueries.GetNodeLongValue(retentionPolicy, "Days");
                    if (retentionDays != null && retentionDays.Value > 0)
                    {
                        // Only positive values are taken; the cast assumes Days fits in an int.
                        properties.LogRetentionDays = (int)retentionDays.Value;
                    }
                }
            }

            XmlNode metricsNode = document.SelectSingleNode(XPathQueries.StorageServicePropertiesMetricsQuery);
            if (metricsNode != null)
            {
                properties.MetricsEnabled = String.Equals(XPathQueries.GetNodeStringValue(metricsNode, "Enabled"), "true", StringComparison.OrdinalIgnoreCase);
                properties.MetricsIncludeApis = String.Equals(XPathQueries.GetNodeStringValue(metricsNode, "IncludeAPIs"), "true", StringComparison.OrdinalIgnoreCase);

                XmlNode retentionPolicy = metricsNode.SelectSingleNode("RetentionPolicy");
                if ((retentionPolicy != null) && String.Equals(XPathQueries.GetNodeStringValue(retentionPolicy, "Enabled"), "true", StringComparison.OrdinalIgnoreCase))
                {
                    long? retentionDays = XPathQueries.GetNodeLongValue(retentionPolicy, "Days");
                    if (retentionDays != null && retentionDays.Value > 0)
                    {
                        // Same rule as logging: zero, a negative or missing Days, or a disabled
                        // policy leaves the value at 0.
                        properties.MetricsRetentionDays = (int)retentionDays.Value;
                    }
                }
            }
            return properties;
        }
    }
}
