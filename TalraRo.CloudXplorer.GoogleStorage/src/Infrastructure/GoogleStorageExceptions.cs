using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.GoogleStorage.Infrastructure
{
    /// <summary>
    /// http://cloud.google.com/storage/docs/json_api/v1/status-codes
    /// {
    /// "code":400,
    /// "message":"The 'entity.bucket' parameter is required, but was missing.",
    /// "errors":
    /// [
    /// {
    /// "domain":"global",
    /// "reason":"required",
    /// "message":"The 'entity.bucket' parameter is required, but was missing."
    /// }
    /// ]
    /// }
    /// 
    /// The json body always matches the outer structure else nothing is returned.
    /// </summary>
    [Serializable]
	public class ExtendedErrorInfo
	{
		/// <summary>
		/// These are settable only inside this assembly, which fills them from the error body
		/// described above.
		/// </summary>
		public string ErrorCode { get; internal set; }
		public string ErrorMessage { get; internal set; }
		public string ErrorDetails { get; internal set; }
	}

    /// <summary>
    /// Also thrown during sign-in with only the service's error description as message. The
    /// serialization constructor restores only the base Exception state.
    /// </summary>
    [Serializable]
    public class GoogleStorageException : Exception
    {
        public GoogleStorageException()
            : base()
        { }

        public GoogleStorageException(string message)
            : base(message)
        { }

        public GoogleStorageException(string message, Exception inner)
            : base(message, inner)
        { }

        protected GoogleStorageException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        { }

        /// <summary>
        /// HttpStatusCode
        /// </summary>
        public int HttpErrorCode { get; internal set; }

        public string HttpErrorMessage { get; internal set; }

        public ExtendedErrorInfo ErrorInfo { get; internal set; }
    }
}
