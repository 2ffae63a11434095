/*
 * Extension methods that classify and describe exceptions raised by storage calls. IsCanceled
 * counts a cancellation as canceled when it is thrown directly or wrapped one level inside a
 * StorageException. GetExceptionMessage unwraps an AggregateException once, then prefers the
 * storage service's own error text over the exception's generic message.
 */
using System;
using Microsoft.WindowsAzure.Storage;

namespace TalraRo.CloudXplorer.AzureBlobs.Helpers
{
    internal static class ExceptionHelper
    {
        public static bool IsCanceled(this Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }

            // Only one level of wrapping is checked, so a cancellation nested more deeply reports
            // false.
            if (e is StorageException)
            {
                if (((StorageException)e).InnerException is OperationCanceledException)
                {
                    return true;
                }
            }

            return false;
        }

        public static string GetExceptionMessage(this Exception e)
        {
            if (e is AggregateException)
            {
                // Only the first inner exception is used. An AggregateException without one is
                // kept as it is.
                e = e.InnerException ?? e;
            }

            string message = e.Message;
            if (e is StorageException)
            {
                // <Error><Code>InvalidQueryStringValue</Code><Message>The specified query string value is invalid.
                StorageException se = (StorageException)e;
                // The order of preference is the service's extended error message, then the HTTP
                // status text, then the message of the exception recorded with the request. If
                // none is present, the exception's own message is used.
                if (se.RequestInformation.ExtendedErrorInformation != null)
                {
                    message = se.RequestInformation.ExtendedErrorInformation.ErrorMessage;
                }
                else if (!string.IsNullOrEmpty(se.RequestInformation.HttpStatusMessage))
                {
                    message = se.RequestInformation.HttpStatusMessage;
                }
                else if (se.RequestInformation.Exception != null)
                {
                    message = se.RequestInformation.Exception.Message;
                }
            }
            else if (e.InnerException != null)
            {
                // For exceptions other than StorageException, the inner exception's message
                // replaces the outer one when there is an inner exception.
                message = e.InnerException.Message;
            }
            return message;
        }
    }
}
