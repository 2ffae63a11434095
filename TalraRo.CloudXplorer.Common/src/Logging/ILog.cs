using System;
using System.Net;

namespace TalraRo.CloudXplorer.Common.Logging
{
	public interface ILog
	{
		void Info(string message);

		void Warning(string message);

		void Error(string message);

		void Exception(Exception exception);

		void LogRequest(WebRequest request);

		void LogResponse(WebResponse response);
	}
}
