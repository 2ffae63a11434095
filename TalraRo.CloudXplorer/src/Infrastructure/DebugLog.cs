/*
 * Supplies an ILog implementation whose every method has an empty body, so messages, exceptions,
 * web requests and responses passed to it are dropped without any output.
 */
using System;
using System.ComponentModel.Composition;
using System.Net;

using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer.Infrastructure
{
    /// <summary>
    /// The Export attribute lets MEF supply this class wherever an ILog import is composed.
    /// </summary>
    [Export(typeof(ILog))]
    internal class DebugLog : ILog
    {
        #region Public Methods and Operators

        public void Info(string message)
        {
        }

        public void Warning(string message)
        {
        }

        public void Error(string message)
        {
        }

        public void Exception(Exception exception)
        {
        }

        public void LogRequest(WebRequest request)
        {
        }

        public void LogResponse(WebResponse response)
        {
        }

        #endregion
    }
}
