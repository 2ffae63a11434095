using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
	/// <summary>
	/// Defines the exception type thrown when errors occur.
	/// </summary>
	[Serializable]
	public class CloudDriveStorageException : Exception
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDriveStorageException"/> class.
		/// </summary>
		public CloudDriveStorageException() : base() { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDriveStorageException"/> class with the specified message.
		/// </summary>
		/// <param name="message">The message associated with the exception.</param>
		public CloudDriveStorageException(string message) : base(message) { }
		
		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDriveStorageException"/> with the specified message and inner exception.
		/// </summary>
		/// <param name="message">The message associated with the exception.</param>
		/// <param name="inner">The underlying exception.</param>
		public CloudDriveStorageException(string message, Exception inner) : base(message, inner) { }

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudDriveStorageException"/> with serialized data.
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		protected CloudDriveStorageException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		/// <summary>
		/// Gets the HTTP status code returned by the storage service.
		/// </summary>
		public int HttpErrorCode { get; internal set; }
		
		/// <summary>
		/// Gets the HTTP error message returned by the storage service.
		/// </summary>
		public string HttpErrorMessage { get; internal set; }
		
		/// <summary>
		/// Gets the extended error information returned by the storage service.
		/// </summary>
		public ExtendedErrorInfo ErrorInfo { get; internal set; }
	}
}
