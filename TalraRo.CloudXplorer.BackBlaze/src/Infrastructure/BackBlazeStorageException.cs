using System;
using System.Runtime.Serialization;

namespace TalraRo.CloudXplorer.BackBlaze.Infrastructure
{
	/// <summary>
	/// A failed B2 request: the HTTP status and the service's JSON error, when it sent one.
	/// </summary>
	[Serializable]
	public class BackBlazeStorageException : Exception
	{
		public BackBlazeStorageException() : base() { }

		public BackBlazeStorageException(string message) : base(message) { }

		public BackBlazeStorageException(string message, Exception inner) : base(message, inner) { }

		protected BackBlazeStorageException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		public int HttpErrorCode { get; internal set; }

		public string HttpErrorMessage { get; internal set; }

		public ExtendedErrorInfo ErrorInfo { get; internal set; }
	}

	/// <summary>
	/// The service's error body: its code and message (B2 sends no further details).
	/// </summary>
	[Serializable]
	public class ExtendedErrorInfo
	{
		public string ErrorCode { get; internal set; }

		public string ErrorMessage { get; internal set; }

		public string ErrorDetails { get; internal set; }
	}
}
