/*
 * Flattens a storage service's logging and metrics settings into plain boolean and day-count
 * fields that a form can bind to. SetProperties copies the logging operation flags, metrics levels
 * and retention windows from ServiceProperties. A null argument leaves every field at its current
 * value.
 */
using TalraRo.TableXplorer.Common.Storage;
using Microsoft.WindowsAzure.Storage.Shared.Protocol;

namespace TalraRo.TableXplorer.Azure.UI
{
    internal class MetricsModel
    {
        public IStorageAccount Account { get; private set; }

        public bool LogDeleteRequests { get; set; }
        public bool LogReadRequests { get; set; }
        public bool LogWriteRequests { get; set; }

        public bool LogRetentionEnabled { get; set; }
        public int LogRetentionDays { get; set; }

        public bool HourMetricsEnabled { get; set; }
        public bool HourMetricsIncludeApis { get; set; }

        public bool HourMetricsRetentionEnabled { get; set; }
        public int HourMetricsRetentionDays { get; set; }

        public bool MinuteMetricsEnabled { get; set; }
        public bool MinuteMetricsIncludeApis { get; set; }

        public bool MinuteMetricsRetentionEnabled { get; set; }
        public int MinuteMetricsRetentionDays { get; set; }

        public MetricsModel(IStorageAccount account)
        {
            Account = account;
        }

        public void SetProperties(ServiceProperties props)
        {
            if (props != null)
            {
                // LoggingOperations is a flags enum, so each HasFlag test reads one bit; for
                // example, Read|Write turns on the read and write options and turns off delete.
                LogDeleteRequests = props.Logging.LoggingOperations.HasFlag(LoggingOperations.Delete);
                LogReadRequests = props.Logging.LoggingOperations.HasFlag(LoggingOperations.Read);
                LogWriteRequests = props.Logging.LoggingOperations.HasFlag(LoggingOperations.Write);

                // A null, zero or negative retention counts as disabled, and the stored day count
                // is then left unchanged rather than reset; RetentionDays 7, for example, gives
                // enabled with 7 days.
                LogRetentionEnabled = (props.Logging.RetentionDays ?? 0) > 0;
                if (LogRetentionEnabled)
                {
                    LogRetentionDays = props.Logging.RetentionDays.Value;
                }

                // Hour and minute metrics are skipped entirely when absent, so their fields keep
                // any earlier values.
                if (props.HourMetrics != null)
                {
                    HourMetricsEnabled = (props.HourMetrics.MetricsLevel != MetricsLevel.None);
                    // Enabled means any level other than None, and only ServiceAndApi also turns
                    // on the API option.
                    HourMetricsIncludeApis = (props.HourMetrics.MetricsLevel == MetricsLevel.ServiceAndApi);

                    HourMetricsRetentionEnabled = (props.HourMetrics.RetentionDays ?? 0) > 0;
                    if (HourMetricsRetentionEnabled)
                    {
                        HourMetricsRetentionDays = props.HourMetrics.RetentionDays.Value;
                    }
                }

                if (props.MinuteMetrics != null)
                {
                    MinuteMetricsEnabled = (props.MinuteMetrics.MetricsLevel != MetricsLevel.None);
                    MinuteMetricsIncludeApis = (props.MinuteMetrics.MetricsLevel == MetricsLevel.ServiceAndApi);

                    MinuteMetricsRetentionEnabled = (props.MinuteMetrics.RetentionDays ?? 0) > 0;
                    if (MinuteMetricsRetentionEnabled)
                    {
                        MinuteMetricsRetentionDays = props.MinuteMetrics.RetentionDays.Value;
                    }
                }
            }
        }
    }
}
