/*
 * Helpers that recognise cancelled SimpleDB calls and turn exceptions into display messages.
 */
using System;
using System.Net;
using Amazon.Runtime;
using Amazon.SimpleDB;

namespace TalraRo.TableXplorer.SimpleDB.Helpers
{
    /// <summary>
    /// Contains methods to help with exceptions.
    /// </summary>
    internal static class ExceptionHelper
    {
        /// <summary>
        /// A call counts as cancelled when the exception is an OperationCanceledException, when a
        /// SimpleDB exception wraps one, or when a service exception wraps a WebException with
        /// status RequestCanceled.
        /// </summary>
        public static bool IsCanceled(Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }

            if (e is AmazonSimpleDBException && ((AmazonSimpleDBException)e).InnerException is OperationCanceledException)
            {
                return true;
            }

            if (e is AmazonServiceException)
            {
                var we = ((AmazonServiceException)e).InnerException as WebException;

                if (we != null && we.Status == WebExceptionStatus.RequestCanceled)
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
                e = e.InnerException ?? e;
            }

            // A SimpleDB exception with an error code keeps its own message. One without a code,
            // and any other service exception, is replaced by its inner exception when there is
            // one.
            if (e is AmazonSimpleDBException)
            {
                if (string.IsNullOrEmpty(((AmazonSimpleDBException)e).ErrorCode))
                {
                    e = e.InnerException ?? e;
                }
            }
            else if (e is AmazonServiceException)
            {
                e = e.InnerException ?? e;
            }
            
            if (!string.IsNullOrEmpty(e.Message))
            {
                // Trailing periods are cut and exactly one is added, so "Timed out" and "Timed
                // out.." both become "Timed out.".
                return e.Message.TrimEnd('.') + '.';
            }

            return string.Empty;
        }
    }
}
