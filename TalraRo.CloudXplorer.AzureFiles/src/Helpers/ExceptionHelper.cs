/*
 * Classifies exceptions from storage operations and picks a message to display. IsCanceled counts
 * as cancellation an OperationCanceledException, either thrown directly or wrapped once inside a
 * StorageException. GetExceptionMessage unwraps an AggregateException to its first inner
 * exception. For a storage error it prefers the service's extended error message, then the HTTP
 * status message, then the message of the underlying exception.
 */
using System;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureFiles.Helpers
{
    internal static class ExceptionHelper
    {
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }
            if (e is StorageException && ((StorageException)e).InnerException is OperationCanceledException)
            {
                return true;
            }
            return false;
        }

        public static string GetExceptionMessage(Exception e)
        {
            if (e is AggregateException)
            {
                // For an AggregateException, InnerException is its first inner exception; if there
                // is none, the aggregate itself is kept.
                e = ((AggregateException) e).InnerException ?? e;
            }

            string message = e.Message;
            if (e is StorageException)
            {
                var ex = (StorageException)e;
                // The checks run in a fixed order and the first available source wins; if all
                // three are empty, the StorageException's own Message is kept.
                if (ex.RequestInformation.ExtendedErrorInformation != null)
                {
                    message = ex.RequestInformation.ExtendedErrorInformation.ErrorMessage;
                }
                else if (!string.IsNullOrEmpty(ex.RequestInformation.HttpStatusMessage))
                {
                    message = ex.RequestInformation.HttpStatusMessage;
                }
                else if (ex.RequestInformation.Exception != null)
                {
                    message = ex.RequestInformation.Exception.Message;
                }
            }
            else if (e.InnerException != null)
            {
                // For a non-storage exception only one level of inner exception is used, and its
                // message replaces the outer one.
                message = e.InnerException.Message;
            }
            return message;
        }

        public static bool IsExceptionCritical(Exception e)
        {
            // These exception types usually leave the process unable to continue, so a caller can
            // test this before catching broadly.
            return e is System.Threading.ThreadAbortException || e is StackOverflowException || e is OutOfMemoryException || e is AccessViolationException;
        }
    }
}
