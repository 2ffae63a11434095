using System;
using System.Collections.Generic;

namespace TalraRo.CloudXplorer.CloudDrive.Infrastructure
{
	/// <summary>
	/// Encapsulates extended error information returned by the storage service.
	/// </summary>
	[Serializable]
	public class ExtendedErrorInfo
	{
		/// <summary>
		/// Gets the error code returned by the storage service.
		/// </summary>
		public string ErrorCode { get; internal set; }
		
		/// <summary>
		/// Gets the error message returned by the storage service.
		/// </summary>
		public string ErrorMessage { get; internal set; }
		
		/// <summary>
		/// Gets the error details returned by the storage service.
		/// </summary>
		public IDictionary<string, object> ErrorData {get; internal set;  }
	}
}
