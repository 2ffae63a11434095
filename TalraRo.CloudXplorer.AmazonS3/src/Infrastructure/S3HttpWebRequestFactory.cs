using System;
using System.IO;
using Amazon.Runtime;
using TalraRo.CloudXplorer.Common.Logging;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// Factory for S3HttpWebRequests.
    /// </summary>
    internal class S3HttpWebRequestFactory : IHttpRequestFactory<Stream>
    {
        /// <summary>
        /// Create a new S3 specific HttpRequest.
        /// </summary>
        /// <param name="requestUri">The request URI.</param>
        /// <returns>A new S3HttpRequest.</returns>
        public IHttpRequest<Stream> CreateHttpRequest(Uri requestUri)
        {
            // Every request the SDK creates through this factory gets request and response
            // logging.
            return new S3HttpRequest(requestUri);
        }

        /// <summary>
        /// Dispose of resources.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
