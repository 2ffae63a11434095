namespace TalraRo.AzureXplorer.Services
{
    /// <summary>
    /// Error codes carried by service and client exceptions. The names are parsed from strings
    /// ignoring case, so renaming or removing a member makes older stored codes read as None.
    /// </summary>
    public enum AzureErrorCode
    {
        /// <summary>
        /// No service error occured.
        /// </summary>
        None,

        /// <summary>
        /// The service encountered an internal error.
        /// </summary>
        ServiceInternalError,

        /// <summary>
        /// The service timed out while processing the request.
        /// </summary>
        ServiceTimeout,

        /// <summary>
        /// The portion of the block received by the service did not match the checksum.
        /// </summary>
        ServiceIntegrityCheckFailed,

        /// <summary>
        /// Transport Level error: Connection closed/down/cancled/connect failure/name resolution error. This error
        /// does not include socket timeout errors.
        /// </summary>
        TransportError,

        /// <summary>
        /// The service returned an invalid response.
        /// </summary>
        ServiceBadResponse,

        /// <summary>
        /// The service is busy retry later.
        /// </summary>
        ServiceBusy,

        /// <summary>
        /// The request was canceled by the client application.
        /// </summary>
        Canceled,

        /// <summary>
        /// The subscription is deleted or disabled, we cannot take any further action on it. Create a new subscription to use the service.
        /// </summary>
        SubscriptionDisabled,

        /// <summary>
        /// The client certificate used to authenticate the request was not found on the service or the certificate was invalid.
        /// </summary>
        CertificateNotFoundOrInvalid,

        /// <summary>
        /// Request resource not found on the service.
        /// </summary>
        ResourceNotFound,

        /// <summary>
        /// One or more specified storage accounts was nout found on the service.
        /// </summary>
        AccountNotFound,

        /// <summary>
        /// The specified container was not found on the service.
        /// </summary>
        ContainerNotFound,

        /// <summary>
        /// The specified blob or block was not found on the service.
        /// </summary>
        BlobNotFound,

        /// <summary>
        /// The specified queue was not found on the service.
        /// </summary>
        QueueNotFound,

        /// <summary>
        /// The specified message was not found on the service.
        /// </summary>
        MessageNotFound,

        /// <summary>
        /// You do not have permissions to access the service.
        /// </summary>
        AuthenticationFailure,

        /// <summary>
        /// You do not have permission to access the service
        /// </summary>
        AccessDenied,

        /// <summary>
        /// The specified resource already exists on the service.
        /// </summary>
        ResourceAlreadyExists,

        /// <summary>
        /// The specified container already exists.
        /// </summary>
        ContainerAlreadyExists,

        /// <summary>
        /// The specified blob already exists.
        /// </summary>
        BlobAlreadyExists,

        /// <summary>
        /// The specified queue already exists.
        /// </summary>
        QueueAlreadyExists,

        /// <summary>
        /// The specified queue is currently being deleted.
        /// </summary>
        QueueBeingDeleted,

        /// <summary>
        /// The specified queue is disabled.
        /// </summary>
        QueueDisabled,

        /// <summary>
        /// The queue must be empty before it can be deleted.
        /// </summary>
        QueueNotEmpty,

        /// <summary>
        /// The pop receipt specified does not match the PopReceipt of the current message. The message has already been
        /// processed.
        /// </summary>
        PopReceiptMismatch,

        /// <summary>
        /// The message specified exceeded the maximum allowed limit.
        /// </summary>
        MessageTooLarge,

        /// <summary>
        /// The request is not formatted properly.
        /// </summary>
        BadRequest,

        /// <summary>
        /// etag precondition i.e etag mismatch.
        /// </summary>
        ConditionFailed,

        /// <summary>
        /// Bad Gateway.
        /// </summary>
        BadGateway,

        /// <summary>
        /// The request was canceled by the user through the ICancellableAsyncResult interface.
        /// </summary>
        UserCanceled
    }
}
