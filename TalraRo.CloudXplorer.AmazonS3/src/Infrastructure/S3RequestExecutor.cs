/*
 * Runs an S3 request against a bucket. When signature version 4 is on and the bucket's region is
 * unknown, it first looks up that region and stores it on the bucket, so later calls skip the
 * lookup. It then builds a client for that region and hands it to the caller's delegate.
 * Afterwards, a 301 for a dot-notation bucket over HTTPS becomes an exception. A 302, 303 or 307
 * is followed once by rerunning the delegate against a client for the redirect host. The last
 * response in hand is returned, even an unresolved redirect.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.S3;
using TalraRo.CloudXplorer.AmazonS3.Properties;
using Amazon.S3.Model;
using System.Net;

namespace TalraRo.CloudXplorer.AmazonS3.Infrastructure
{
    static class S3RequestExecutor
    {
        /// <summary>
        /// request may be invoked twice, each time with a new client, so it should build its
        /// request object inside the delegate rather than capture one.
        /// </summary>
        public static async Task<T> Execute<T>(S3Bucket bucket, Func<AmazonS3Client, Task<T>> request)
            where T : AmazonWebServiceResponse
        {
            // Fetch the bucket's location if we are using signature version 4 and
            // haven't fetched it before
            if (Amazon.AWSConfigsS3.UseSignatureVersion4 && bucket.Location == null)
            {
                // This client has no region yet; it only asks where the bucket lives and is
                // disposed before the real request runs.
                using (var client = S3Storage.CreateClient(bucket.Account))
                {
                    try
                    {
                        var response = await client.GetBucketLocationAsync(
                            new GetBucketLocationRequest
                            {
                                BucketName = bucket.Name
                            }).ConfigureAwait(false);
                        if (response != null)
                        {
                            bucket.Location = (S3Region)response.Location;
                        }
                    }
                    catch (AmazonS3Exception ex)
                    {
                        // A region mismatch can make the location call itself fail this way, and
                        // the XML error body then carries the bucket's region in a Region element.
                        // Any other S3 error is swallowed, leaving Location null so the next call
                        // tries the lookup again.
                        if (ex.StatusCode == System.Net.HttpStatusCode.BadRequest &&
                            "AuthorizationHeaderMalformed".Equals(ex.ErrorCode, StringComparison.Ordinal))
                        {
                            var region = string.IsNullOrEmpty(ex.ResponseBody) ? null : (string)System.Xml.Linq.XElement.Parse(ex.ResponseBody).Element("Region");
                            if (!string.IsNullOrEmpty(region))
                            {
                                bucket.Location = (S3Region)(Amazon.S3.S3Region)region;
                            }
                        }
                    }
                }
            }

            // Execute the request
            T result;
            // Location is either the region learned above or null if the lookup found nothing.
            using (var client = S3Storage.CreateClient(bucket.Account, bucket.Location))
            {
                result = await request(client).ConfigureAwait(false);
            }

            // Check if there was an error
            if (result != null)
            {
                if (result.HttpStatusCode == HttpStatusCode.MovedPermanently)
                {
                    // The bucket might be using virtual hosted (dot notation) while using HTTPS
                    if (bucket.IsInDotNotation && bucket.Account.AccountInfo.UseHttps)
                    {
                        // Can't use SSL, it not supported
                        // Amazon.com: http://docs.amazonwebservices.com/AmazonS3/2006-03-01/dev/VirtualHosting.html
                        throw new AmazonS3Exception(Error.CannotAccessBucketOverSsl);
                    }
                }

                if (result.HttpStatusCode == HttpStatusCode.Found ||
                    result.HttpStatusCode == HttpStatusCode.TemporaryRedirect ||
                    result.HttpStatusCode == HttpStatusCode.SeeOther)
                {
                    // The bucket is wrong region, get looks like the client's region wasn't updated automatically,
                    // try to detect the correct region from the redirect URI
                    if (result.HttpHeaders != null)
                    {
                        var redirectUri = result.HttpHeaders["Location"];
                        if (!string.IsNullOrEmpty(redirectUri))
                        {
                            // If the Location header is not a valid URI, the exception is ignored
                            // and the original redirect response is returned unchanged.
                            try
                            {
                                var uri = new Uri(redirectUri);
                                var authority = uri.Authority;

                                // Remove the beginning part of the hostname
                                var parts = authority.Split('.');
                                // Scans labels from the right for the first one starting with
                                // "s3-". For "bucket.s3-eu-west-1.amazonaws.com" the labels are
                                // bucket, s3-eu-west-1, amazonaws, com, the scan stops at index 1,
                                // and the host becomes "s3-eu-west-1.amazonaws.com" with the
                                // bucket label dropped.
                                var index = parts.Length - 1;
                                for (int i = parts.Length - 1; i >= 0; i--)
                                {
                                    if (parts[i].StartsWith("s3-", StringComparison.Ordinal))
                                    {
                                        break;
                                    }
                                    index--;
                                }

                                // If no label matches, index ends at -1 and the full Location
                                // value is used as the endpoint.
                                if (index >= 0)
                                {
                                    redirectUri = uri.GetLeftPart(UriPartial.Scheme) + string.Join(".", parts.Skip(index));
                                }

                                // Retry with the new redirect URI
                                using (var client = S3Storage.CreateClient(bucket.Account, redirectUri))
                                {
                                    // Only this retry's response is returned; a second redirect is
                                    // not followed.
                                    result = await request(client).ConfigureAwait(false);
                                }
                            }
                            catch (UriFormatException)
                            {

                            }
                        }
                    }
                }
            }

            // Return the result from the service
            return result;
        }
    }
}
