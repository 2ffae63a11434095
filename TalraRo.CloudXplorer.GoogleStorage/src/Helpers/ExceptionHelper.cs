/*
 * Classifies and formats exceptions from storage operations: IsCanceled recognises cancellation
 * whether it is thrown directly or wrapped in a GoogleStorageException, and GetExceptionMessage
 * picks the most specific text available for display.
 */
using System;
using System.Net;
using TalraRo.CloudXplorer.GoogleStorage.Infrastructure;

namespace TalraRo.CloudXplorer.GoogleStorage.Helpers
{
    /// <summary>
    /// Exception-related helper functions.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Check if exception was caused by OperationCanceledException
        /// </summary>
        /// <param name="e">Top-level exception.</param>
        /// <returns>True if exception was caused by OperationCanceledException.</returns>
        public static bool IsCanceled( this Exception e )
        {
            bool isCanceled = e is OperationCanceledException;

            // A GoogleStorageException counts as canceled when its inner exception is an
            // OperationCanceledException or a WebException with RequestCanceled status; other
            // wrapper types are not inspected.
            isCanceled = isCanceled ||
                         ( e is GoogleStorageException &&
                           ( ( (GoogleStorageException) e ).InnerException is OperationCanceledException ||
                             ( ( (GoogleStorageException) e ).InnerException is WebException &&
                               ( (WebException) ( (GoogleStorageException) e ).InnerException ).Status ==
                               WebExceptionStatus.RequestCanceled ) ) );

            return isCanceled;
        }

        /// <summary>
        /// Gets exception message.
        /// </summary>
        /// <param name="e">Exception.</param>
        /// <returns>Message.</returns>
        public static string GetExceptionMessage(this Exception e)
        {
            // Only one level of AggregateException is unwrapped, and an aggregate with no inner
            // exception is used as is.
            if (e is AggregateException)
                e = e.InnerException ?? e;

            string message = e.Message;
            if (e is GoogleStorageException)
            {
                GoogleStorageException gee = (GoogleStorageException) e;
                if (gee.ErrorInfo != null)
                {
                    // Server-provided details take priority over the server message, and the
                    // exception's own Message is kept when no error info was parsed.
                    message = gee.ErrorInfo.ErrorDetails;
                    if (string.IsNullOrEmpty(message))
                        message = gee.ErrorInfo.ErrorMessage;
                }
            }
            else if (e.InnerException != null)
                message = e.InnerException.Message;

            // Ensures a single trailing period, so "Access denied..." becomes "Access denied." and
            // "Not found" becomes "Not found.".
            if (!string.IsNullOrEmpty(message))
                message = message.TrimEnd('.') + '.';

            return message;
        }
    }
}
