namespace TalraRo.CloudXplorer.GoogleDrive.Infrastructure
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.Serialization;

    /// <summary>
    /// Represents the error returned from from Google Drive.
    /// </summary>
    [Serializable]
    public class ExtendedErrorInfo
    {
        /// <summary>
        /// Gets the error code.
        /// </summary>
        /// <value>The error code.</value>
        public string ErrorCode { get; internal set; }

        /// <summary>
        /// Gets the error message.
        /// </summary>
        /// <value>The error message.</value>
        public string ErrorMessage { get; internal set; }

        /// <summary>
        /// Gets the error details.
        /// </summary>
        /// <value>The error details.</value>
        public string ErrorDetails { get; internal set; }
    }
    
    /// <summary>
    /// Represents an exception thrown when a Google Drive error occurs.
    /// </summary>
    [Serializable]
    public class GoogleDriveStorageException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveStorageException"/> class.
        /// </summary>
        public GoogleDriveStorageException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveStorageException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public GoogleDriveStorageException(string message) : base(message) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveStorageException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="inner">The inner exception.</param>
        public GoogleDriveStorageException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="GoogleDriveStorageException"/> class.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected GoogleDriveStorageException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// Gets the nature of the error.
        /// </summary>
        /// <value>The HTTP error code.</value>
        public int HttpErrorCode { get; internal set; }

        /// <summary>
        /// Gets the message associated with the error.
        /// </summary>
        /// <value>The error message.</value>
        public string HttpErrorMessage { get; internal set; }

        /// <summary>
        /// Gets the details associated with the error.
        /// </summary>
        /// <value>The error details.</value>
        public ExtendedErrorInfo ErrorInfo { get; internal set; }
    }
}
