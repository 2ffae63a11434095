namespace TalraRo.CloudXplorer.WindowsAzure
{
    /// <summary>
    /// Defines all error codes for the Azure APIs.
    /// </summary>
    public enum AzureErrorCode
    {
        /// <summary>
        /// No error code.
        /// </summary>
        None,

        /// <summary>
        /// The server encountered an internal error.  Please retry the request.
        /// </summary>
        ServiceInternalError,

        /// <summary>
        /// The server could not complete the operation within the specified time.  Please retry the request.
        /// </summary>
        ServiceTimeout,

        /// <summary>
        /// The MD5 value specified in the request did not match with the MD5 value calculated by the server.
        /// </summary>
        ServiceIntegrityCheckFailed,

        /// <summary>
        /// Protocol level error while communicating with the server. E.g. SendTimeout, ConnectFailure, ConnectionReset, etc.   
        /// </summary>
        TransportError,

        /// <summary>
        /// The server response was not recognized by the client.
        /// </summary>
        ServiceBadResponse,

        /// <summary>
        /// The server is currently unable to process the request. Please retry the request.
        /// </summary>
        ServiceBusy,

        /// <summary>
        /// The operation was cancelled.
        /// </summary>
        Canceled,

        /// <summary>
        /// The Azure subscription you're trying to access has been disabled.
        /// </summary>
        SubscriptionDisabled,

        /// <summary>
        /// The management certificate you're trying to use could not be found or is not a valid certificate.
        /// </summary>
        CertificateNotFoundOrInvalid,

        /// <summary>
        /// The specified resource was not found.
        /// </summary>
        ResourceNotFound,

        /// <summary>
        /// The specified account does not exist.
        /// </summary>
        AccountNotFound,

        /// <summary>
        /// The specified container does not exist.
        /// </summary>
        ContainerNotFound,
    
        /// <summary>
        /// The specified blob does not exist.
        /// </summary>
        BlobNotFound,

        /// <summary>
        /// The specified queue does not exist.
        /// </summary>
        QueueNotFound,

        /// <summary>
        /// The specified message does not exist.
        /// </summary>
        MessageNotFound,

        /// <summary>
        /// Authentication of request failed.
        /// </summary>
        AuthenticationFailure,

        /// <summary>
        /// The account being accessed does not have sufficient permissions to execute this operation.
        /// </summary>
        AccessDenied,

        /// <summary>
        /// The resource being hosted already exists.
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
        /// The specified queue is being deleted.
        /// </summary>
        QueueBeingDeleted,

        /// <summary>
        /// The specified queue is disabled.
        /// </summary>
        QueueDisabled,

        /// <summary>
        /// The specified queue is not empty.
        /// </summary>
        QueueNotEmpty,

        /// <summary>
        /// The specified pop receipt does not match.
        /// </summary>
        PopReceiptMismatch,

        /// <summary>
        /// The message is larger than the maximum size allowed.
        /// </summary>
        MessageTooLarge,

        /// <summary>
        /// One of the request inputs is out of range.
        /// </summary>
        BadRequest,

        /// <summary>
        /// The condition specified in the request was not satisfied.
        /// </summary>
        ConditionFailed,

        /// <summary>
        /// The server failed.
        /// </summary>
        BadGateway,

        /// <summary>
        /// The request was canceled by the user.
        /// </summary>
        UserCanceled,
    }
}
