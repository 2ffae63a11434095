using System;

namespace TalraRo.AzureXplorer.Services.ManagementService
{
    /// <summary>
    /// Status of an asynchronous management operation. Its setters are internal, so only this
    /// library fills them in.
    /// </summary>
    [Serializable]
    public class AsyncOperationStatus
    {
        /// <summary>
        /// Gets the status of the asynchronous operation.
        /// </summary>
        public OperationStatus Status { get; internal set; }

        /// <summary>
        /// Gets a correlation ID valid between the caller and the service.
        /// </summary>
        public string RequestId { get; internal set; }

        /// <summary>
        /// Gets an indication corresponding to the success or type of failure.
        /// </summary>
        public int HttpStatusCode { get; internal set; }

        /// <summary>
        /// Gets extended error information.
        /// </summary>
        public ExtendedErrorInformation Error { get; internal set; }
    }
}
