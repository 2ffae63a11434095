/*
 * Reads and writes the table service's logging and metrics settings for one account, kept in a
 * MetricsModel. GetProperties fetches the service properties on a background task. Back on the
 * caller's synchronization context, it stores them in the model before calling back. SetProperties
 * builds a ServiceProperties from the model's flags and sends it the same way. Each callback
 * receives null on success or the task's AggregateException. The scheduler is captured at call
 * time, so both methods must run on a thread with a synchronization context, such as the UI
 * thread.
 */
namespace TalraRo.TableXplorer.Azure.UI
{
    using System;
    using System.Threading.Tasks;
    using TalraRo.TableXplorer.Azure.Infrastructure;
    using TalraRo.TableXplorer.Common.Storage;
    using Microsoft.WindowsAzure.Storage.Shared.Protocol;

    class MetricsController
    {
        public MetricsController(IStorageAccount account)
        {
            this.Model = new MetricsModel(account);
        }

        public MetricsModel Model { get; private set; }

        public void GetProperties(Action<Exception> callback)
        {
            // The account is copied before the task starts, so the background work does not read
            // the model.
            var account = this.Model.Account;
            Task.Factory
                .StartNew(() => StorageTableManager.GetClient(account).GetServiceProperties(operationContext: TableContext.GetOperationContext()))
                .ContinueWith(task =>
                {
                    if (task.Exception == null)
                    {
                        // The model is updated only on success, since reading task.Result on a
                        // faulted task would rethrow.
                        this.Model.SetProperties(task.Result);
                    }
                    callback(task.Exception);
                }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        public void SetProperties(Action<Exception> callback)
        {
            var account = this.Model.Account;

            // Logging properties
            var props = new ServiceProperties();
            props.Logging = new LoggingProperties() { Version = "1.0" };
            // Logging starts with no operations, and each enabled flag is ORed in. Read and write
            // enabled give Read | Write.
            props.Logging.LoggingOperations = 0;
            if (this.Model.LogDeleteRequests)
            {
                props.Logging.LoggingOperations |= LoggingOperations.Delete;
            }
            if (this.Model.LogReadRequests)
            {
                props.Logging.LoggingOperations |= LoggingOperations.Read;
            }
            if (this.Model.LogWriteRequests)
            {
                props.Logging.LoggingOperations |= LoggingOperations.Write;
            }
            // Retention is set only when it is enabled and positive. Enabled with 0 days leaves it
            // unset.
            if (this.Model.LogRetentionEnabled && this.Model.LogRetentionDays > 0)
            {
                props.Logging.RetentionDays = this.Model.LogRetentionDays;
            }

            // Hour metrics
            props.HourMetrics = new MetricsProperties() { Version="1.0", MetricsLevel = MetricsLevel.None };
            if (this.Model.HourMetricsEnabled)
            {
                // A disabled hourly setting stays at None. When enabled, IncludeApis chooses
                // ServiceAndApi over Service.
                props.HourMetrics.MetricsLevel = this.Model.HourMetricsIncludeApis ? MetricsLevel.ServiceAndApi : MetricsLevel.Service;
                if (this.Model.HourMetricsRetentionEnabled && this.Model.HourMetricsRetentionDays > 0)
                {
                    props.HourMetrics.RetentionDays = this.Model.HourMetricsRetentionDays;
                }
            }

            // Minute metrics
            props.MinuteMetrics = new MetricsProperties() { Version="1.0", MetricsLevel = MetricsLevel.None };
            if (this.Model.MinuteMetricsEnabled)
            {
                props.MinuteMetrics.MetricsLevel = this.Model.MinuteMetricsIncludeApis ? MetricsLevel.ServiceAndApi : MetricsLevel.Service;
                // Minute metrics follow the same rules as hour metrics, using their own flags and
                // day count.
                if (this.Model.MinuteMetricsRetentionEnabled && this.Model.MinuteMetricsRetentionDays > 0)
                {
                    props.MinuteMetrics.RetentionDays = this.Model.MinuteMetricsRetentionDays;
                }
            }

            // An exception from SetServiceProperties is captured by the task and passed to the
            // callback on the UI context.
            Task.Factory
                .StartNew(() => { StorageTableManager.GetClient(account).SetServiceProperties(props, operationContext: TableContext.GetOperationContext()); })
                .ContinueWith(task => callback(task.Exception), TaskScheduler.FromCurrentSynchronizationContext());
        }
    }
}
