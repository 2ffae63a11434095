using System.IO;

using Amazon.Runtime;
using Amazon.S3;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    /// <summary>
    /// A S3Client using S3HttpWebRequestFactory.
    /// </summary>
    internal class S3Client : AmazonS3Client
    {
        /// <summary>
        /// Create a new S3 specific client.
        /// </summary>
        /// <param name="awsAccessKeyId"></param>
        /// <param name="awsSecretAccessKey"></param>
        /// <param name="clientConfig"></param>
        public S3Client(string awsAccessKeyId, string awsSecretAccessKey, AmazonS3Config clientConfig) : base(awsAccessKeyId, awsSecretAccessKey, clientConfig)
        {
        }

        /// <summary>
        /// Get the factory class for generating S3 specific http requests.
        /// </summary>
        /// <returns>A new S3HttpWebRequestFactory.</returns>
        protected override IHttpRequestFactory<Stream> GetRequestFactory()
        {
            // Replaces the SDK's default request factory, so all requests from this client go
            // through S3HttpRequest.
            return new S3HttpWebRequestFactory();
        }
    }
}
