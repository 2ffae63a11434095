using System;

namespace TalraRo.TableXplorer.Common
{
    /// <summary>
    /// Logging facility for the application.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="message">The message.</param>
        void Info(string message);
        /// <summary>
        /// Logs a warning.
        /// </summary>
        /// <param name="message">The message.</param>
        void Warning(string message);
        /// <summary>
        /// Logs an error.
        /// </summary>
        /// <param name="message">The message.</param>
        void Error(string message);
        /// <summary>
        /// Logs an exception.
        /// </summary>
        /// <param name="exception">The error.</param>
        void Exception(Exception exception);
    }
}
