/*
 * Holds the logging and metrics settings being edited for one storage account and storage type.
 * SetProperties copies them from StorageServiceProperties and derives each retention flag from its
 * day count.
 */
using System.Reflection;
using TalraRo.AzureXplorer.Common;
using TalraRo.AzureXplorer.Services;

namespace TalraRo.AzureXplorer.UI
{
    [Obfuscation(Feature = "properties renaming")]
    internal class MetricsModel
    {
        public string StorageType { get; private set; }
        public IStorageAccount Account { get; private set; }

        public bool LogDeleteRequests { get; set; }
        public bool LogReadRequests { get; set; }
        public bool LogWriteRequests { get; set; }
        public bool LogRetentionEnabled { get; set; }
        public int LogRetentionDays { get; set; }

        public bool MetricsEnabled { get; set; }
        public bool MetricsIncludeApis { get; set; }
        public bool MetricsRetentionEnabled { get; set; }
        public int MetricsRetentionDays { get; set; }

        public MetricsModel(IStorageAccount account, string storageType)
        {
            this.Account = account;
            this.StorageType = storageType;
        }

        public void SetProperties(StorageServiceProperties properties)
        {
            // A null argument leaves every setting as it was.
            if (properties != null)
            {
                this.LogDeleteRequests = properties.LogDeleteRequests;
                this.LogReadRequests = properties.LogReadRequests;
                this.LogWriteRequests = properties.LogWriteRequests;
                // A positive day count turns retention on and is copied, so 7 gives enabled with 7
                // days. A count of 0 turns retention off and keeps the old day count, which is
                // zero on a new model.
                this.LogRetentionEnabled = properties.LogRetentionDays > 0;
                if (this.LogRetentionEnabled)
                {
                    this.LogRetentionDays = properties.LogRetentionDays;
                }
                this.MetricsEnabled = properties.MetricsEnabled;
                this.MetricsIncludeApis = properties.MetricsIncludeApis;
                // Metrics retention follows the same rule: a positive count enables it and is
                // copied, and otherwise the previous count stays.
                this.MetricsRetentionEnabled = properties.MetricsRetentionDays > 0;
                if (this.MetricsRetentionEnabled)
                {
                    this.MetricsRetentionDays = properties.MetricsRetentionDays;
                }
            }
        }
    }
}
