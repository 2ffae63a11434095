/*
 * Turns the selected buckets or objects into newline-separated URLs for display. With an
 * expiration it asks the AWS SDK for a pre-signed URL per item, creating a client from each item's
 * account and location; without one it takes each item's stored URI and rewrites its scheme. The
 * protocol argument counts as HTTP only when it equals "http" ignoring case; any other value gives
 * HTTPS.
 */
using System;
using System.Linq;
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using GetPreSignedUrlRequest = Amazon.S3.Model.GetPreSignedUrlRequest;
using Protocol = Amazon.S3.Protocol;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
    internal class SignaturesController
    {
        public SignaturesModel Model { get; private set; }

        public SignaturesController(object[] items)
        {
            // The item array goes to the model unchanged; CreateSignatures reads it back from
            // Model on every call.
            Model = new SignaturesModel(items);
        }

        public string CreateSignatures(string protocol, DateTime? expiration)
        {
            var items = Model.Items;
            string result;

            if (expiration.HasValue)
            {
                // Items are treated as buckets only when every one is a bucket; an empty array
                // also passes All and yields an empty string. Otherwise every item is cast to
                // S3Object, so the array must then hold objects only.
                if (items.All(x => x is S3Bucket))
                {
                    result = string.Join(Environment.NewLine,
                        items.Cast<S3Bucket>().Select(x =>
                            S3Storage.CreateClient(x.Account, x.Location).GetPreSignedURL(
                            new GetPreSignedUrlRequest
                            {
                                BucketName = x.Name,
                                Protocol = "http".Equals(protocol, StringComparison.OrdinalIgnoreCase)
                                           ? Protocol.HTTP : Protocol.HTTPS,
                                Expires = expiration.Value
                            })));
                }
                else
                {
                    // VersionId is sent so the signed URL addresses that version of the object,
                    // and Key comes from the object's properties name.
                    result = string.Join(Environment.NewLine,
                        items.Cast<S3Object>().Select(x =>
                            S3Storage.CreateClient(x.Bucket.Account, x.Bucket.Location).GetPreSignedURL(
                            new GetPreSignedUrlRequest
                            {
                                Key = x.Properties.Name,
                                BucketName = x.Bucket.Name,
                                Protocol = "http".Equals(protocol, StringComparison.OrdinalIgnoreCase)
                                           ? Protocol.HTTP : Protocol.HTTPS,
                                Expires = expiration.Value,
                                VersionId = x.Properties.VersionId,
                            })));
                }
            }
            else
            {
                if (items.All(x => x is S3Bucket))
                {
                    result = string.Join(Environment.NewLine,
                        items.Cast<S3Bucket>().Select(x =>
                        {
                            var uri = x.Uri;
                            if ("http".Equals(protocol, StringComparison.OrdinalIgnoreCase))
                            {
                                uri = uri.Replace("https://", "http://");
                            }
                            else
                            {
                                uri = uri.Replace("http://", "https://");
                            }
                            return uri;
                        }));
                }
                else
                {
                    result = string.Join(Environment.NewLine,
                        items.Cast<S3Object>().Select(x =>
                        {
                            var uri = x.Uri;
                            if ("http".Equals(protocol, StringComparison.OrdinalIgnoreCase))
                            {
                                uri = uri.Replace("https://", "http://");
                            }
                            else
                            {
                                uri = uri.Replace("http://", "https://");
                            }
                            return uri;
                        }));
                }
            }

            return result;
        }
    }
}
