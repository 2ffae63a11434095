/*
 * Extension helpers that classify and word exceptions raised around AWS SDK calls for display.
 * IsCanceled recognises a cancellation directly, wrapped in an AmazonS3Exception, or reported as a
 * canceled web request. GetExceptionMessage peels wrappers that carry little meaning and returns a
 * message ending in exactly one period.
 */
using System;
using System.Net;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using TalraRo.CloudXplorer.Common;

namespace TalraRo.CloudXplorer.AmazonS3.Helpers
{
    internal static class ExceptionHelper
    {
        public static bool IsCanceled(this Exception e)
        {
            if (e is OperationCanceledException)
            {
                return true;
            }

            if (e is AmazonS3Exception && ((AmazonS3Exception)e).InnerException is OperationCanceledException)
            {
                return true;
            }

            // AmazonS3Exception derives from AmazonServiceException, so an S3 exception that
            // failed the previous test is still checked here for a canceled WebException.
            if (e is AmazonServiceException)
            {
                var webException = ((AmazonServiceException)e).InnerException as WebException;

                if (webException != null && webException.Status == WebExceptionStatus.RequestCanceled)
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
                // Only one level of an AggregateException is unwrapped.
                e = e.InnerException ?? e;
            }

            if (e is AmazonS3Exception)
            {
                // An S3 exception without an AmazonId2 value is taken as carrying no server
                // response, so its inner exception's message is used when there is one.
                if (String.IsNullOrEmpty(((AmazonS3Exception)e).AmazonId2))
                {
                    e = e.InnerException ?? e;
                }
            }
            else if (e is AmazonServiceException)
            {
                e = e.InnerException ?? e;
            }

            // Trailing periods are trimmed and one is added: "Access denied.." becomes "Access
            // denied.". An empty message gives an empty string.
            return String.IsNullOrEmpty(e.Message) ? String.Empty : e.Message.TrimEnd('.') + ".";
        }
    }
}
