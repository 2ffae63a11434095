using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.Azure.DataLake.Infrastructure
{
    /// <summary>
    /// The error info of a failed request, read from the service's JSON error body.
    /// </summary>
    [Serializable]
    public class ExtendedErrorInfo
    {
        public string ErrorCode { get; set; }

        public string ErrorMessage { get; set; }
    }

    /// <summary>
    /// A failed Data Lake request: the HTTP status and, where the body held one, the service's error.
    /// </summary>
    [Serializable]
    public class DataLakeStorageException : Exception
    {
        public DataLakeStorageException()
        {
        }

        public DataLakeStorageException(string message) : base(message)
        {
        }

        public DataLakeStorageException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DataLakeStorageException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public int HttpErrorCode { get; set; }

        public string HttpErrorMessage { get; set; }

        public ExtendedErrorInfo ErrorInfo { get; set; }
    }
}
